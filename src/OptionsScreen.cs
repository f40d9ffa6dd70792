/*
 * Settings screen. It keeps the audio and music toggles in step with App's settings, shows the
 * build version, and switches between arcade and simulation controls, saving each change at once.
 * It also logs in to or out of Google Play Games through Unity's Social API. Back and
 * restore-purchases presses are only forwarded through the public Action fields to whoever
 * subscribed to them.
 */
using System;
using UnityEngine;

public class OptionsScreen : UIScreen 
{
    public Action EventBackPressed;
    public Action EventRestorePurchasesPressed;

    [SerializeField]
    private UIToggle _audioToggle; 
    [SerializeField]
    private UIToggle _musicToggle;
    [SerializeField]
    private UISprite _musicDisabledSprite;
    [SerializeField]
    private UILabel _version;

    [SerializeField]
    private GameObject _controlArcadeOn;
    [SerializeField]
    private GameObject _controlArcadeOff;
    [SerializeField]
    private GameObject _controlSimulationOn;
    [SerializeField]
    private GameObject _controlSimulationOff;

    [SerializeField]
    private GameObject _googlePlayButton;
    [SerializeField]
    private UILabel _googlePlayLabel;
    [SerializeField]
    private GameObject _googlePlayLogged;

    private TopBarController _topBar;

    private void Awake()
    {
        _topBar = FindObjectOfType<TopBarController>();
        // The control indicators are set once, from the saved preference. Later changes come
        // through SetControlArcade and SetControlSimulation.
        SetControlType(App.User.ControlTypeArcade);


        // The Google Play button and its sibling named "Button" start hidden. UpdateUI still keeps
        // the button's label and logged-in marker current.
        _googlePlayButton.SetActive(false);
        _googlePlayButton.transform.parent.Find("Button").gameObject.SetActive(false);
    } 

    private void OnEnable()
    {
        // Set UI toggles according to the settings
        _audioToggle.value = App.AudioEnabled;
        _musicToggle.value = App.MusicEnabled;
        // When audio is off, this overrides the value just set: music shows unchecked and the
        // toggle is disabled.
        UpdateMusicToggle();

        if(App.IsValid && App.BuildInfo != null)
        {
            // Shows the version as "V" followed by AppVersion, with BuildNumber in parentheses,
            // for example V1.2(34).
            _version.text = string.Format("V{0}({1})", App.BuildInfo.AppVersion, App.BuildInfo.BuildNumber);
        }

        _topBar.RegisterBack(BackPressed );
        UpdateUI();

    }


    private void OnDisable()
    {
        _topBar.UnregisterBack(BackPressed);
    }

    private void UpdateUI()
    {
        if(UnityEngine.Social.localUser.authenticated)
        {
            _googlePlayLabel.text = "LOG OUT";
            _googlePlayLogged.SetActive(true);

        }
        else
        {
            _googlePlayLabel.text = "LOG IN";
            _googlePlayLogged.SetActive(false);
        }

    }

    /// <summary>
    /// While the connect callback is pending, the button is disabled so it cannot be pressed twice.
    /// The callback re-enables it whatever the result and refreshes the label. Signing out happens
    /// only when the active Social platform is a PlayGamesPlatform.
    /// </summary>
    public void SocialButtonPress()
    {
        if (!UnityEngine.Social.localUser.authenticated)
        {
            _googlePlayButton.GetComponent<UIButton>().isEnabled = false;
            App.SocialConnect(delegate(bool result) {
                _googlePlayButton.GetComponent<UIButton>().isEnabled = true;
                UpdateUI();
            });
        }
        else
        {
            GooglePlayGames.PlayGamesPlatform platform = UnityEngine.Social.Active as GooglePlayGames.PlayGamesPlatform;
            if (platform != null)
            {
                platform.SignOut();
            }
            UpdateUI();
        }
    }

    /// <summary>
    /// Each On/Off pair is mutually exclusive. Arcade shows ArcadeOn and SimulationOff, and
    /// simulation shows the opposite pair.
    /// </summary>
    private void SetControlType(bool arcade)
    {
        _controlArcadeOn.SetActive(arcade);
        _controlArcadeOff.SetActive(!arcade);
        _controlSimulationOn.SetActive(!arcade);
        _controlSimulationOff.SetActive(arcade);
    }

    public void SetControlArcade()
    {
        SetControlType(true);
        App.User.ControlTypeArcade = true;
        App.SaveGame();
    }

    public void SetControlSimulation()
    {
        SetControlType(false);
        App.User.ControlTypeArcade = false;
        App.SaveGame();
    }

    private void UpdateMusicToggle()
    {
        // The music toggle depends on master audio. It can be changed only while audio is on, and
        // it reads as off whenever audio is off.
        _musicToggle.enabled = App.AudioEnabled;
        _musicToggle.value = App.MusicEnabled && App.AudioEnabled;
        _musicDisabledSprite.gameObject.SetActive(!App.AudioEnabled);
    }

    public void BackPressed()
    {
        if(EventBackPressed != null)
        {
            EventBackPressed();
        }
    }

    public void RestorePurchasesPressed()
    {
        if(EventRestorePurchasesPressed != null)
        {
            EventRestorePurchasesPressed();
        }
    }

    public void AudioPressed()
    {
        // UIToggle.current is the toggle whose change fired this call, so this must be wired as
        // the audio toggle's change handler.
        App.AudioEnabled = UIToggle.current.value;
        UpdateMusicToggle();
    }

    public void MusicPressed()
    {
        App.MusicEnabled = UIToggle.current.value;
    }
}
