/*
 * Popup of coin pack cards that hides after any card reports a purchase, and raises EventCancelled
 * before hiding when the player closes it.
 */
using UnityEngine;

public class CoinsPopUp : UIScreen
{
	[SerializeField] private UILabel _title = null;
	[SerializeField] private CoinPackCard[] coinItems = null;

	public System.Action EventCancelled;

    private void Awake()
    {
        _title.text = Localization.Get("PopupTitleMoreCoins");
    }

	void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable keeps one handler per card however
		// often the popup opens.
		foreach (CoinPackCard  coinPackCard in coinItems)
		{
			coinPackCard.EventBoughtItem += BoughtPack;
		}
	}

	void OnDisable()
	{
		foreach (CoinPackCard coinPackCard in coinItems)
		{
			coinPackCard.EventBoughtItem -= BoughtPack;
		}
	}

	public void BoughtPack()
	{
		Hide();
	}
	
	void OnClick()
	{
		CloseButtonPressed();
	}
	public void CloseButtonPressed()
	{
		if(EventCancelled != null)
		{
			EventCancelled();
		}
		Hide();	
	}
}
