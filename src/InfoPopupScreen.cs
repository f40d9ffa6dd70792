/*
 * Shows a message with either one centred button or a left and right pair. Each of the two Setup
 * overloads writes the title and description and switches which buttons are active. The button
 * handlers notify EventButtonPressed or EventCancelPressed and then hide the screen, while OnClick
 * hides it without notifying anyone. The static properties give callers localized button captions.
 */
using UnityEngine;

public class InfoPopupScreen : UIScreen
{
    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private UILabel _description;

    [SerializeField]
    private GameObject _buttonMiddle;

    [SerializeField]
    private GameObject _buttonLeft;

    [SerializeField]
    private GameObject _buttonRight;

    [SerializeField]
    private UILabel _middleButtonLabel;

    [SerializeField]
    private UILabel _leftButtonLabel;

    [SerializeField]
    private UILabel _rightButtonLabel;

    public System.Action EventButtonPressed;

    public System.Action EventCancelPressed;

    /// <summary>
    /// Each property queries Localization on every access, so it returns the caption for the
    /// current language rather than a cached value.
    /// </summary>
    public static string PopupButtonOK
    {
        get { return Localization.Get("PopupButtonOK");}
    }

    public static string PopupButtonCancel
    {
        get { return Localization.Get("PopupButtonCancel");}
    }

    public static string PopupButtonYes
    {
        get { return Localization.Get("PopupButtonYes");}
    }

    public static string PopupButtonQuit
    {
        get { return Localization.Get("PopupButtonQuit");}
    }

    public static string PopupButtonReturn
    {
        get { return Localization.Get("PopupButtonReturn");}
    }

    public static string PopupButtonNo
    {
        get { return Localization.Get("PopupButtonNo");}
    }
      
    public static string PopupButtonGetIt
    {
        get { return Localization.Get("PopupButtonGetIt");}
    }

    public static string PopupButtonGetCoins
    {
        get { return Localization.Get("PopupButtonGetCoins");}
    }

    public static string PopupButtonGotIt
    {
        get { return Localization.Get("PopupButtonGotIt");}
    }

    public static string PopupButtonStay
    {
        get { return Localization.Get("PopupButtonStay");}
    }

    public static string PopupButtonLeave
    {
        get { return Localization.Get("PopupButtonLeave");}
    }

    public static string PopupButtonBuy
    {
        get { return Localization.Get("PopupButtonBuy");}
    }

    public void Setup(string title, string description, string buttonText = null)
    {
        // A null caption falls back to the localized OK text.
        if (buttonText == null) buttonText = PopupButtonOK;
        
        _title.text = title;
        _description.text = description;

        // Only the middle button is shown; left and right are hidden so a popup reused after the
        // two-button overload does not keep them.
        _buttonMiddle.SetActive(true);
        _buttonLeft.SetActive(false);
        _buttonRight.SetActive(false);

        _middleButtonLabel.text = buttonText;
    }

    public void Setup(string title, string description, string leftButtonText, string rightButtonText)
    {
        _title.text = title;
        _description.text = description;

        // The pair replaces the middle button, the reverse of the one-button overload.
        _buttonMiddle.SetActive(false);
        _buttonLeft.SetActive(true);
        _buttonRight.SetActive(true);

        _leftButtonLabel.text = leftButtonText;
        _rightButtonLabel.text = rightButtonText;
    }

    /// <summary>
    /// Hides without raising either event, so listeners are not told about this close.
    /// </summary>
    private void OnClick()
    {
        Hide();
    }

    public void ButtonPressed()
    {
        // The listener runs before Hide, while the popup is still shown.
        if (EventButtonPressed != null)
        {
            EventButtonPressed();
        }

        Hide();
    }

    public void CancelPressed()
    {
        if (EventCancelPressed != null)
        {
            EventCancelPressed();
        }

        Hide();
    }
}
