/*
 * Chooses the icon for the next incentivized video, either survey or plain video, in one of two
 * layouts: one sprite whose sprite name is swapped, or two sprites toggled on and off.
 * UpdateIconAndCheckForSurvey does its work once and then does nothing until HandleVideoAdFinished
 * clears _hasSetupIcon, so it can be called repeatedly. When the chosen ad is the survey type, it
 * also increments a stored impression counter and logs an analytics event with the stored cancel,
 * impression, submission and tap counts.
 */
using System.Collections.Generic;
using UnityEngine;

using BRIBEVEL;

public class ManagerIconVideoOrSurvey {
  private enum Mode {
    MODE_SINGLE_ICON,
    MODE_TWO_ICONS
  }

  /// <summary>
  /// Two-icon layout; the single-sprite fields stay null and are never read in this mode.
  /// </summary>
  public ManagerIconVideoOrSurvey(
      UISprite spriteIconSurvey,
      UISprite spriteIconVideoAd) {
    _spriteIconSurvey = spriteIconSurvey;
    _spriteIconVideoAd = spriteIconVideoAd;
    _mode = Mode.MODE_TWO_ICONS;
  }

  /// <summary>
  /// Single-sprite layout; the two sprite names default to the video and survey icons.
  /// </summary>
  public ManagerIconVideoOrSurvey(
      UISprite spriteIcon,
      string iconNameVideo = "IcoVideoAd",
      string iconNameSurvey = "IcoSurvey") {
    _iconNameSurvey = iconNameSurvey;
    _iconNameVideo = iconNameVideo;
    _spriteIcon = spriteIcon;
    _mode = Mode.MODE_SINGLE_ICON;
  }

  public void HandleVideoAdFinished() {
    _hasSetupIcon = false;
  }

  public void UpdateIconAndCheckForSurvey() {
    if (!_hasSetupIcon) {
      Ads.Video incentivizedAdToBeShown = App.Ads.GetFirstIncentivizedVideoToShow();
      // With no ad available, _hasSetupIcon stays false, so the next call tries again.
      if (incentivizedAdToBeShown) {
        _hasSetupIcon = true;
        // The survey case is found by comparing the runtime type name as a string, so a renamed
        // class falls into the video branch.
        if (incentivizedAdToBeShown.GetType().Name == "BRIBEVELPickFu") {
          if (_mode == Mode.MODE_SINGLE_ICON) {
            _spriteIcon.spriteName = _iconNameSurvey;
            _spriteIcon.MakePixelPerfect();
          }
          else if (_mode == Mode.MODE_TWO_ICONS) {
            NGUITools.SetActive(_spriteIconSurvey.gameObject, true);
            NGUITools.SetActive(_spriteIconVideoAd.gameObject, false);
          }

          // A missing key reads as 0, so the first impression is stored as 1.
          int impressions = PlayerPrefs.GetInt("keyBRIBEVELPickFuImpressions");
          impressions = impressions + 1;
          PlayerPrefs.SetInt("keyBRIBEVELPickFuImpressions", impressions);
          PlayerPrefs.Save();

          // Only the impression count changes here; the other three counts are sent as stored.
          Dictionary<string, string> properties = new Dictionary<string, string>();
          properties.Add("previousCancels", PlayerPrefs.GetInt("keyBRIBEVELPickFuCancels").ToString());
          properties.Add("previousImpressions", impressions.ToString());
          properties.Add("previousSubmissions", PlayerPrefs.GetInt("keyBRIBEVELPickFuSubmissions").ToString());
          properties.Add("previousTaps", PlayerPrefs.GetInt("keyBRIBEVELPickFuTaps").ToString());
          Analytics.LogEvent("TFGPF_Impression", properties);
        }
        else {
          if (_mode == Mode.MODE_SINGLE_ICON) {
            _spriteIcon.spriteName = _iconNameVideo;
            _spriteIcon.MakePixelPerfect();
          }
          else if (_mode == Mode.MODE_TWO_ICONS) {
            NGUITools.SetActive(_spriteIconSurvey.gameObject, false);
            NGUITools.SetActive(_spriteIconVideoAd.gameObject, true);
          }
        }
      }
    }
  }

  private bool _hasSetupIcon;
  private string _iconNameVideo;
  private string _iconNameSurvey;
  private Mode _mode;
  private UISprite _spriteIcon;
  private UISprite _spriteIconSurvey;
  private UISprite _spriteIconVideoAd;
}
