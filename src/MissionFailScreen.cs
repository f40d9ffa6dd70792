/*
 * Shows the mission-failed screen with the retry price, the cause text and either the retry or the
 * no-retry group, and opens an airplane offer whose purchase restarts the mission. Show subscribes
 * RestartMission to the offer and Hide removes it, so each Show needs a matching Hide.
 */
using UnityEngine;
using System;

public class MissionFailScreen : UIScreen
{
    [SerializeField]
    private UILabel _retryPriceLabel;

    [SerializeField]
    private UIButton _retryButton;

    [SerializeField]
    private UILabel _causeLabel;

    [SerializeField]
    private AirplaneOffer _offerScreen;

    [SerializeField]
    private GameObject _retryGroup;
    [SerializeField]
    private GameObject _noRetryGroup;

    public Action EventContinue;
    public Action EventRestartMission;
    public Action EventRetryMission;

    public void Show(int restartPrice, bool retry, string cause)
    {
        if (_retryPriceLabel != null) _retryPriceLabel.text = restartPrice.ToString();

        // The two groups are switched only when a retry button is assigned.
        if (_retryButton != null)
        {
            _retryGroup.gameObject.SetActive(retry);
            _noRetryGroup.gameObject.SetActive(!retry);
        }
       
        _causeLabel.text = cause;

		base.Show();

		_offerScreen.ShowOffer();

        // Subscribes after ShowOffer, so a purchase leads to RestartMission and its
        // EventRestartMission.
        _offerScreen.EventBought += RestartMission;
    }

    public override void Hide()
    {
		_offerScreen.EventBought -= RestartMission;

		base.Hide();
    }

    public void Continue()
    {
        if (EventContinue != null)
            EventContinue();
    }

    public void RestartMission()
    {
        if (EventRestartMission != null)
            EventRestartMission();
		
		AMenu.mInstance.showVideo(2, 0);
    }

    public void RetryMission()
    {
        if (EventRetryMission != null)
            EventRetryMission();
		
		AMenu.mInstance.showVideo(2, 0);
    }

    private void Awake()
    {
        UIKeyBinding keyBinding = gameObject.AddComponent<UIKeyBinding>();
        if (keyBinding != null)
            keyBinding.keyCode = KeyCode.Escape;
    }

    /// <summary>
    /// Escape, bound in Awake, and a click on this object both go to Continue.
    /// </summary>
    void OnClick()
    {
        Continue();
    }
}
