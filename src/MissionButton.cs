/*
 * One mission entry in a region's list. SetInfo stores the mission and fills its image, title,
 * remaining reward and star tint, then highlights it if it is the user's selected level. OnClick
 * raises EventMissionSelected with the stored mission, so SetInfo must run first.
 */
using System;
using UnityEngine;

public class MissionButton : MonoBehaviour {

  [SerializeField] private UIWidget _buttonBG;
  [SerializeField] private UITexture _image;
  [SerializeField] private UISprite _star1;
  [SerializeField] private UISprite _star2;
  [SerializeField] private UISprite _star3;
  [SerializeField] private UILabel _title;
  [SerializeField] private UILabel _reward;

  public MissionData MissionData { get; private set; }

  public Action<MissionData> EventMissionSelected;

  public void SetInfo(MissionData missionData) {

    this.MissionData = missionData;

    // Earned stars are tinted white and the rest black. Any count outside 1 to 3, such as 0,
    // blackens all three.
    switch (missionData.NumberOfStars) {
      case 1:
        _star1.color = Color.white;
        _star2.color = Color.black;
        _star3.color = Color.black;
        break;
      case 2:
        _star1.color = Color.white;
        _star2.color = Color.white;
        _star3.color = Color.black;
        break;
      case 3:
        _star1.color = Color.white;
        _star2.color = Color.white;
        _star3.color = Color.white;
        break;
      default:
        _star1.color = Color.black;
        _star2.color = Color.black;
        _star3.color = Color.black;
        break;
    }

    _image.mainTexture = missionData.Image;
    _title.text = missionData.Name;
    // N0 adds digit grouping for the current culture, so 12500 shows as "+12,500" under an English
    // culture.
    _reward.text = "+" + string.Format("{0:N0}", missionData.RemaningReward);

    Selected(App.User.Regions.SelectedLevel.UniqueId == missionData.UniqueId);

  }

  public void Selected(bool selected) {
    // Unselected buttons are white and the selected one gets a green tint.
    _buttonBG.color = !selected ? Color.white : new Color(155f / 255f, 1f, 86f / 255f); // 9BFF56
  }

  protected virtual void OnClick() {
    if (EventMissionSelected != null)
      EventMissionSelected(this.MissionData);
  }

}
