/*
 * Button that opens the free-flight mission once the player has enough stars. It also shows the
 * star requirement and the balloon count. For example, with 30 stars needed and 25 earned, it
 * stays locked.
 */
using System;
using UnityEngine;

public class FreeflightButton : MonoBehaviour
{
[SerializeField] private UILabel _starsNeededlabel;
[SerializeField] private UILabel _ballonCountlabel;
[SerializeField] private GameObject _lockedGroup;

public Action<MissionData> EventSelected;

[SerializeField] private MissionData _freeFlightMission;

public void Setup(int starsNeeded)
{
_starsNeededlabel.text = starsNeeded.ToString();

_lockedGroup.SetActive(App.User.TotalStars() < starsNeeded);

int balloonsCollected = App.User.TotalLoons;
_ballonCountlabel.text = balloonsCollected.ToString();
}

public void OnClick()
{
// Clicks are ignored while the locked group is visible, or when nothing is subscribed.
if (!_lockedGroup.activeInHierarchy && EventSelected != null)
{
EventSelected(_freeFlightMission);
}
}
}
