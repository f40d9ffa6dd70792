/*
 * Manager component holding two inspector-assigned mission data references and a screenshot field.
 */
using UnityEngine;

public class AutoPlay : Framework.Manager<AutoPlay>
{
    [SerializeField] MissionData _mission2Data;
    [SerializeField] MissionData _mission3Data;

    TestDroidScreenshot _screenshot;
}
