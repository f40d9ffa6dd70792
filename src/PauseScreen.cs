/*
 * Pause menu. It shows the coin balance, kept current through the user's soft-currency event, and
 * switches the control type, saving each change. It forwards calibrate, exit, restart and
 * pause-toggle presses to subscribers through public Actions. Show(bool) picks the free-flight or
 * the mission button group before the base Show runs.
 */
using System;
using UnityEngine;

public class PauseScreen : UIScreen 
{

    [SerializeField]
    private UILabel _coinsLabel;

    [SerializeField]
    private GameObject _controlArcadeOn;
    [SerializeField]
    private GameObject _controlArcadeOff;
    [SerializeField]
    private GameObject _controlSimulationOn;
    [SerializeField]
    private GameObject _controlSimulationOff;

    [SerializeField]
    private GameObject _calibrateFeedback;

    [SerializeField]
    private GameObject _freeflightGroup;
    [SerializeField]
    private GameObject _missionsGroup;


    public Action EventCalibrate;      
    public Action EventExitMission;   
    public Action EventRestartMission;
    public Action EventTogglePause;

	public Action EventSetControlArcade;
	public Action EventSetControlSimulation ;



    public void Show(bool freeflight)
    {
        _freeflightGroup.SetActive(freeflight);
        _missionsGroup.SetActive(!freeflight);
        base.Show();
    }

    private void Awake()
    {
        // The subscription lives from Awake to OnDestroy, so the coin label keeps updating while
        // the menu is hidden.
        UpdateValues();
        SetControlType(App.User.ControlTypeArcade);
        App.User.EventSoftCurrencyChanged += SoftCurrencyChanged;
    }

    private void OnDestroy()
    {
        // App.User can be gone by teardown, so unsubscribing is skipped then.
        if (App.User != null)
        {
            App.User.EventSoftCurrencyChanged -= SoftCurrencyChanged;
        }
    }

    private void OnEnable()
    {
        _calibrateFeedback.SetActive(false);
    }

    /// <summary>
    /// Both arguments are ignored; the label rereads the current balance.
    /// </summary>
    private void SoftCurrencyChanged(int total, int added)
    {
        UpdateValues();
    }

    private void UpdateValues()
    {
        _coinsLabel.text = string.Format("{0:N0}", App.User.SoftCurrency);
    }

    private void SetControlType(bool arcade)
    {
        _controlArcadeOn.SetActive(arcade);
        _controlArcadeOff.SetActive(!arcade);
        _controlSimulationOn.SetActive(!arcade);
        _controlSimulationOff.SetActive(arcade);
    }

    /// <summary>
    /// ContextMenu lets these be triggered from the inspector as well as by buttons.
    /// </summary>
    [ContextMenu("Arcade Control")]
    public void SetControlArcade()
    {
        SetControlType(true);
        // The event fires before the preference is stored, so subscribers still see the old
        // ControlTypeArcade value.
        if(EventSetControlArcade != null)
        {
            EventSetControlArcade();
        }
        App.User.ControlTypeArcade = true;
        App.SaveGame();
    }

    [ContextMenu("Simulation Control")]
    public void SetControlSimulation()
    {
        SetControlType(false);
        if(EventSetControlSimulation != null)
        {
            EventSetControlSimulation();
        }
        App.User.ControlTypeArcade = false;
        App.SaveGame();
    }

    public void Calibrate()
    {
        // Turning it off and then on again means a repeated press re-triggers whatever the object
        // does when enabled, even while it is still visible.
        _calibrateFeedback.SetActive(false);
        _calibrateFeedback.SetActive(true);
        if(EventCalibrate != null)
        {
            EventCalibrate();
        }
    }

    public void ExitMission()
    {
        if(EventExitMission != null)
        {
            EventExitMission();
        }
    }

    public void RestartMission()
    {
        if(EventRestartMission != null)
        {
            EventRestartMission();
        }
    }

    public void TogglePause()
    {
        if(EventTogglePause != null)
        {
            EventTogglePause();
        }
    }
}
