using UnityEngine;

public class WarningMaxAltitude : UIScreen
{
	[SerializeField]
	private UILabel _countDown;
	
	string text;

	private void Awake()
	{
		text = Localization.Get("HudOutOfBoundsTime");
	}

	public void SetCountDownValue(int value)
	{
		_countDown.text = string.Format(text, value);
	}
}
