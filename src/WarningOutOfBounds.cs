/*
 * Fills the countdown label with the value given to SetCountDownValue, using the localized
 * "HudOutOfBoundsTime" format loaded in Awake.
 */
using UnityEngine;

public class WarningOutOfBounds : UIScreen
{
	[SerializeField]
	private UILabel _countDown;

	string _countDownFormat;

	private void Awake()
	{
		_countDownFormat = Localization.Get("HudOutOfBoundsTime");
	}

	public void SetCountDownValue(int value)
	{
		_countDown.text = string.Format(_countDownFormat, value);
	}
}
