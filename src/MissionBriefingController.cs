/*
 * Fills the mission briefing screen and holds back the play button until the mission's assets are
 * ready. A ready mission shows play at once. Otherwise Setup subscribes OnDownloadFinished to the
 * download status, and that handler shows play and unsubscribes when the selected mission
 * finishes. Hide also unsubscribes. Reward labels show only what is still to be earned: each
 * star's reward drops to 0 once that star is complete, and the XP bonus drops once it has been
 * awarded. Accpet moves on to airplane selection and requests an interstitial.
 */
using UnityEngine;

public class MissionBriefingController : UIScreen {

  public void Setup(MissionData mission) {
    _selectedMission = mission;
    if (mission.IsReady) {
      // Clearing the selection tells the download status there is nothing to track.
      _downloadStatus.SelectedMission = null;
      _playButton.SetActive(true);
    }
    else {
      _playButton.SetActive(false);
      _downloadStatus.EventMissionIsReady += OnDownloadFinished;
      _downloadStatus.SelectedMission = mission;
    }

    _titleLabel.text = mission.Name;
    _descriptionLabel.text = mission.Summary;
    _star1DescriptionLabel.text = Localization.Get("MissionSelectObjectiveStar1");
    _star2DescriptionLabel.text = Localization.Get("MissionSelectObjectiveStar2");
    _star3DescriptionLabel.text = Localization.Get("MissionSelectObjectiveStar3");
    bool firstTime1 = !mission.Star1IsCompleted;
    bool firstTime2 = !mission.Star2IsCompleted;
    bool firstTime3 = !mission.Star3IsCompleted;
    // The fixed reward is added to star 1. With Star1Reward 100 and FixedReward 50 this shows
    // "150" the first time and "50" after the star is earned.
    _reward1Label.text = string.Format("{0:N0}", (firstTime1 ? mission.Star1Reward : 0) + mission.FixedReward);
    _reward2Label.text = string.Format("{0:N0}", firstTime2 ? mission.Star2Reward : 0);
    _reward3Label.text = string.Format("{0:N0}", firstTime3 ? mission.Star3Reward : 0);
    _star1Check.gameObject.SetActive(mission.Star1IsCompleted);
    _star2Check.gameObject.SetActive(mission.Star2IsCompleted);
    _star3Check.gameObject.SetActive(mission.Star3IsCompleted);
    _texture.mainTexture = mission.Image;


    VideoPlayer videoPlayer = _videoRewardsTab.GetComponent<VideoPlayer>();
    // && binds tighter than ||, so the tab shows whenever a video reward is available, or when the
    // player can show a video and the rating prompt key is nonzero.
    bool showVideoRewardsTab = videoPlayer.canShow() && PlayerPrefs.GetInt("AppRaterAskedForRating") != 0 || App.User.VideoRewardAvailable;
    _videoRewardsTab.SetActive(showVideoRewardsTab);

    bool firstTimeXp = !mission.xpAwarded;
    // With XpReward 20 and FixedXpReward 5 this gives 25 before the XP is awarded and 5 after. A
    // total of 0 hides the label.
    int xpReward = firstTimeXp ? mission.XpReward + mission.FixedXpReward : mission.FixedXpReward;
    if (xpReward > 0) {
      _xpReward.gameObject.SetActive(true);
      _xpReward.text = "+" + xpReward + " XP";
    }
    else {
      _xpReward.gameObject.SetActive(false);
    }

  }

  public override void Hide() {
    // Unsubscribing keeps a download that finishes after the screen is hidden from enabling its
    // play button. Removing a handler that was never added does nothing.
    _downloadStatus.EventMissionIsReady -= OnDownloadFinished;
    base.Hide();
  }

  private void OnDownloadFinished(MissionData mission) {
    if (mission == _selectedMission) {
      _playButton.SetActive(true);
      _downloadStatus.EventMissionIsReady -= OnDownloadFinished;
    }
    else {
      // Other missions finishing leave the handler subscribed, so it still waits for the selected
      // one.
      Debug.Log("[AssetsDownload] Downloaded mission is not the currently selected one");
    }
  }

  public void Accpet() {
    App.GotoAirplaneSelect();
    AMenu.mInstance.showInterstitial(1, 0);
  }

  [SerializeField] private UILabel _titleLabel;
  [SerializeField] private UILabel _descriptionLabel;
  [SerializeField] private UILabel _star1DescriptionLabel;
  [SerializeField] private UILabel _star2DescriptionLabel;
  [SerializeField] private UILabel _star3DescriptionLabel;
  [SerializeField] private UILabel _reward1Label;
  [SerializeField] private UILabel _reward2Label;
  [SerializeField] private UILabel _reward3Label;
  [SerializeField] private UISprite _star1Check;
  [SerializeField] private UISprite _star2Check;
  [SerializeField] private UISprite _star3Check;
  [SerializeField] private UITexture _texture;
  [SerializeField] private GameObject _videoRewardsTab;
  [SerializeField] private UILabel _xpReward;
  [SerializeField] private MissionDownloadStatus _downloadStatus;
  [SerializeField] private GameObject _playButton;

  private MissionData _selectedMission;
}
