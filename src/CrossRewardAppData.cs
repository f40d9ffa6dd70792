using UnityEngine;

// The app that the cross-reward plugin advertises.
public class CrossRewardAppData : ScriptableObject
{
}
