/*
 * Mirrors a native touch-screen keyboard into an NGUI label, capping the text at maximumLength and
 * appending a blinking underscore cursor while typing. ShowKeyboard only sets a flag, and the next
 * Update opens the keyboard. After that, every Update copies and truncates the keyboard text and
 * toggles the cursor on a timer. When the keyboard reports done, HandleKeyboardDone closes it and
 * removes a trailing cursor.
 */
using UnityEngine;

public class WidgetBRIBEVELPickFuKeyboard : MonoBehaviour
{
	[SerializeField]
	private int maximumLength = 100;
	[SerializeField]
	private UILabel labelText;
	[SerializeField]
	private float timeToShowUnderscoreInText = 0.5f;

	private bool _canOpenKeyboard;
	private string _chosenText = string.Empty;
	private bool _hasAValidText;
	private bool _isKeyboardOpen;
	private bool _isShowingUnderscore;
	private TouchScreenKeyboard _keyboard;
	private bool _showUnderscore;
	private float _time;

	public void HandleKeyboardDone()
	{
		this._canOpenKeyboard = false;
		this._isKeyboardOpen = false;
		this._keyboard.active = false;
		if ( this._isShowingUnderscore && this.labelText.text.Length > 0 )
		{
			// Drops the underscore added while typing, so the label ends with only the chosen
			// text.
			this.labelText.text = this.labelText.text.Remove( this.labelText.text.Length - 1 );
		}
	}

	public void ShowKeyboard()
	{
		if ( !this._isKeyboardOpen )
		{
			// Hides the platform's own input field above the keyboard, so the label is the visible
			// text.
			TouchScreenKeyboard.hideInput = true;
			this._canOpenKeyboard = true;
		}
	}

	private void CheckIfNameIsValid()
	{
		this._hasAValidText = this._chosenText.Length > 0;
	}

	private void HandleKeyboard()
	{
		if ( this._isKeyboardOpen )
		{
			if ( this._keyboard.done )
			{
				this.HandleKeyboardDone();
			}
			else
			{
				//Manage number of characters in text label
				this._chosenText = this._keyboard.text;
				// Example: with maximumLength 5, keyboard text "abcdefg" becomes "abcde", and the
				// next check writes it back so the keyboard cannot hold more either.
				this._chosenText = this._chosenText.Substring( 0, Mathf.Min( this._chosenText.Length, this.maximumLength ) );

				if ( this._keyboard.text.Length > this.maximumLength )
				{
					this._keyboard.text = this._chosenText;
				}
				this.labelText.text = this._chosenText;

				//Manage underscore visibility in text label
				this._isShowingUnderscore = false;
				// The cursor appears only in the "on" half of the blink and only while there is
				// room, so a full-length text never shows one.
				if ( this._showUnderscore && this._chosenText.Length < this.maximumLength )
				{
					this.labelText.text += "_";
					this._isShowingUnderscore = true;
				}
			}

			this._time += Time.deltaTime;
			// With the default 0.5, the flag flips about every half second.
			if ( this._time > this.timeToShowUnderscoreInText )
			{
				this._showUnderscore = !this._showUnderscore;
				this._time = 0;
			}
		}
		else if ( this._canOpenKeyboard )
		{
			this._isKeyboardOpen = false;
			{
				// Opening with _chosenText lets the player continue the previous entry.
				this._keyboard = TouchScreenKeyboard.Open( this._chosenText, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty );
			}
			this._isKeyboardOpen = true;
		}
	}

	private void OnEnable()
	{
		this.labelText.text = string.Empty;
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.HandleKeyboard();
	}
}
