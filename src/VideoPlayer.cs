/*
 * Drives an incentivized-video offer: a button that plays a rewarded video, a label with the bonus
 * percentage, and a mission counter kept in PlayerPrefs under _kCounter that decides when the
 * offer appears. Play and Show reset the counter to App.Ads.nMissionsIntervalForVideo. canShow and
 * Show consume App.User.HasCompletedMission to count it down, one step per completed mission. The
 * video callback sets App.User.VideoRewardAvailable and shows the check mark.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour {
  private const string _kCounter = "kVideoCounter";
  private ManagerIconVideoOrSurvey _managerIconVideoOrSurvey;
  [SerializeField] private GameObject _playButton;
  [SerializeField] private UILabel _percentageLabel;
  [SerializeField] private UISprite _spriteIconSurvey;
  [SerializeField] private UISprite _spriteIconVideoAd;
  [SerializeField] private UITweener _whiteBoxTween;
  [SerializeField] private UISprite _checkMark;
  private int _videoCounter;

  private void OnEnable() {
    if (_managerIconVideoOrSurvey == null) {
      _managerIconVideoOrSurvey = new ManagerIconVideoOrSurvey(_spriteIconSurvey, _spriteIconVideoAd);
    }
    // Reads 0 when nothing was saved, so the offer is due on first use.
    _videoCounter = PlayerPrefs.GetInt(_kCounter);
    // Example: a bonus of 0.25 gives "+25%".
    _percentageLabel.text = "+" + Mathf.RoundToInt((App.Ads.VideoBonusPercentage * 100f)).ToString() + "%";
    if (App.User.VideoRewardAvailable) {
      SetState(false);
      _checkMark.alpha = 1f;
    }else {
      SetState(true);
      _whiteBoxTween.ResetToBeginning();
      _whiteBoxTween.PlayForward();
      _checkMark.alpha = 0f;
    }
  }

  public void Play() {
    _videoCounter = App.Ads.nMissionsIntervalForVideo;
    SaveVideoCounter();
    // The button stays disabled until OnEnable runs again.
    App.Ads.ShowIncentivizedVideo((bool hasWatched) => {videoHasFinished(hasWatched);});
    SetState(false);
  }

  private void SetState(bool state) {
    _playButton.GetComponent<UIButton>().enabled = state;
    _playButton.GetComponent<UISprite>().alpha = state ? 1f : 0f;
    // Enabled draws child labels black; disabled draws them white.
    float shade = state ? 0f : 1f;
    Color col = new Color(shade, shade, shade);
    foreach(UILabel label in gameObject.GetComponentsInChildren<UILabel>()) {
      label.color = col;
    }
  }

  public bool canShow() {
    bool show = false;
    if (App.Ads.IsVideoEnabled && isAvailable()) {
      _managerIconVideoOrSurvey.UpdateIconAndCheckForSurvey();
      // With an interval of 3, three calls each after a completed mission take the counter 3, 2,
      // 1, 0, and the next call returns true.
      if (_videoCounter <= 0) {
        show = true;
      } else if (App.User.HasCompletedMission) {
        App.User.HasCompletedMission = false;
        _videoCounter--;
        SaveVideoCounter();
      }
    }
    return show;
  }

  public void Show() {
    if (isAvailable()) {
      if (_videoCounter <= 0) {
        gameObject.SetActive(true);
        _videoCounter = App.Ads.nMissionsIntervalForVideo;
        SaveVideoCounter();
      } else if (App.User.HasCompletedMission) {
        App.User.HasCompletedMission = false;
        _videoCounter--;
        SaveVideoCounter();
      }
    }
  }

  private void SaveVideoCounter() {
    PlayerPrefs.SetInt(_kCounter, _videoCounter);
    PlayerPrefs.Save();
  }

  public bool isAvailable() {
    return App.Ads.CanShowIncentivizedVideo && App.Ads.HasAvailableIncentivizedVideos();
  }

  private void videoHasFinished(bool hasWatched) {
    _managerIconVideoOrSurvey.HandleVideoAdFinished();
    if (hasWatched) {
      App.User.VideoRewardAvailable = true;
      _checkMark.alpha = 1f;
    }
  }
}
