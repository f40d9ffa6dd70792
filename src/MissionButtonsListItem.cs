/*
 * One region row on mission select. Setup fills the title, wires as many mission buttons as
 * _buttons holds (skipping the free-flight mission), shows the lock overlay with its requirement
 * text, and shows the free-flight time and lock state. MissionSelected stores the region and level
 * as the user's selection. While the first-region tutorial is unfinished, only mission 1-1
 * launches directly; otherwise it opens the briefing screen. FreeFlightSelected checks the same
 * tutorial gate and the star gate before raising EventFreeFlightSelected.
 */
using System;
using UnityEngine;

public class MissionButtonsListItem : MonoBehaviour {

  public Action<MissionData> EventFreeFlightSelected;

  public void Setup(RegionData region) {

    _region = region;
    _title.text = region.Title;

    int idx = 0;
    foreach (MissionData mission in region.Levels) {
      // Levels beyond the number of buttons are dropped, and buttons left over keep whatever they
      // showed before.
      if (mission != region.FreeFlight.Mission && idx < _buttons.Length) {
        _buttons[idx].SetInfo(mission);
        _buttons[idx].EventMissionSelected += MissionSelected;
        ++idx;
      }
    }

    if (_lockedGroup != null) {
      _lockedGroup.SetActive(!region.IsUnlocked);

      // A required level takes precedence over a star count in the lock text.
      if (region.LevelRequiredToUnlock != null) {
        _starsNeededlabel.text = string.Format(Localization.Get("MissionSelectLevelLockRequirement"), region.LevelRequiredToUnlock.Region.Title);
      }
      else {
        _starsNeededlabel.text = string.Format(Localization.Get("MissionSelectStarsLockRequirement"), region.StarsNeeded.ToString());
      }
    }

    if (_freeFlightLockedGroup != null) {

      System.TimeSpan time = TimeSpan.FromSeconds(App.User.TotalFlightTime);
      // Hours come from TotalHours, so days are not split off: 90000 s shows 25 hours 0 minutes,
      // and 5400 s shows 1 hour 30 minutes.
      _freeFlightFlightTimeLabel.text = string.Format(Localization.Get("MissionSelectFreeFlightTotalTime"), (int)time.TotalHours, time.Minutes);

      // This overlay appears only on unlocked regions; locked regions are already covered by
      // _lockedGroup.
      _freeFlightLockedGroup.SetActive(App.User.TotalStars() < _region.FreeFlight.StarsNeeded && region.IsUnlocked);
      _freeFlightStarsNeededLabel.text = _region.FreeFlight.StarsNeeded.ToString();
    }
  }

  public void MissionSelected(MissionData missionData) {

    // Buttons in locked regions do nothing.
    if (!missionData.Region.IsUnlocked) {
      return;
    }

    App.User.Regions.Selected = missionData.Region;
    App.User.Regions.SelectedLevel = missionData;

    // During the first-region tutorial only mission 1-1 responds, and other missions do nothing.
    if (App.User.Regions.Top.Number == 1 && !TipSystemManager.IsTipDone("LandMission")) {

      // Region 1, level 1 gives 10 × 1 + 1 = 11. This only works while level numbers stay below
      // 10.
      int currentLevel = 10 * App.User.Regions.Selected.Number + App.User.Regions.SelectedLevel.Number;
      if (currentLevel == 11) {
        TipSystemManager.Hide("LandMission");
        MusicContainer.StopMusic();
        // The tutorial flight uses the mission's first listed airplane and skips the briefing.
        App.User.SelectedAirplane = missionData.MissionAirplanes[0];
        App.PlayLevel(App.User.Regions.SelectedLevel);
      }
    }
    else {
      MissionBriefingController missionBriefingScreen = this.GetComponentInParent<ScreenController>().GetScreen<MissionBriefingController>();
      // The screen is shown before Setup fills it.
      missionBriefingScreen.Show();
      missionBriefingScreen.Setup(missionData);

      TipSystemManager.Hide("StartMission");
      TipSystemManager.Hide("FirstSpecialMission");
    }
  }

  public void FreeFlightSelected() {

    // Free flight is blocked while the region-1 tutorial tip is not done.
    if (App.User.Regions.Selected.Number == 1 && !TipSystemManager.IsTipDone("LandMission")) {
      return;
    }

    // The same star threshold that drives the free-flight lock overlay in Setup.
    if (!_region.IsUnlocked || App.User.TotalStars() < _region.FreeFlight.StarsNeeded) {
      return;
    }

    if (EventFreeFlightSelected != null)
      EventFreeFlightSelected(_region.FreeFlight.Mission);
  }

  public void ShowUnlockFeedback() {
    _unlockFeedback.SetActive(true);
  }

  public void HideUnlockFeedback() {
    _unlockFeedback.SetActive(false);
  }

  [SerializeField] private UILabel _title;
  [SerializeField] private MissionButton[] _buttons;

  [SerializeField] private GameObject _lockedGroup;
  [SerializeField] private GameObject _unlockFeedback;
  [SerializeField] private UILabel _starsNeededlabel;

  [SerializeField] private UILabel _freeFlightStarsNeededLabel;
  [SerializeField] private UILabel _freeFlightFlightTimeLabel;
  [SerializeField] private GameObject _freeFlightLockedGroup;

  private RegionData _region;
}
