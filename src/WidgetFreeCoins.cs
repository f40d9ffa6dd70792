/*
 * Sets up a home-menu button and handles pending cross-promotion rewards. Start writes the button
 * labels, hides the button's icon, and hides the button when PlayerPrefs marks
 * "unlock.all.aircraft" as 1. PopupChooseMethod opens the purchase dialog for that key. On start,
 * and whenever the app regains focus or resumes, a pending CrossRewards reward opens an info popup
 * after one second, and its button runs CollectReward.
 */
using Prime31;
using UnityEngine;
using System.Collections;
using System;

public class WidgetFreeCoins : MonoBehaviour
{
	[SerializeField]
	private UILabel labelButtonCoins;

	[SerializeField]
	private UILabel labelButtonFree;

	[SerializeField]
	private UIButton buttonFreeCoins;

	private void Start()
	{ 
		if (AMenu.hide_something_ctr) {		
			labelButtonCoins.text = Localization.Get("ButtonFreeCoinsCoins");
			labelButtonFree.text = Localization.Get("ButtonFreeCoinsFree");
		}
		if (PlayerPrefs.GetInt ("unlock.all.aircraft", 0) == 1) {
			Visible = false;	
		}
		// These texts replace whatever the branch above set.
		labelButtonCoins.text = "全部飞机";
		labelButtonFree.text = "20元解锁";
		labelButtonCoins.transform.parent.Find("SpriteIcon").gameObject.SetActive(false);
		// Both labels shift 35 units left after the icon beside them is hidden.
		labelButtonCoins.transform.localPosition += new Vector3(-35f, 0f);
		labelButtonFree.transform.localPosition += new Vector3(-35f, 0f);
		PopupShowRewards();
	}
	
	private void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			PopupShowRewards();
		}
	}
	
	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			PopupShowRewards();
		}
	}

	public bool Visible {
		set {
			NGUITools.SetActive(buttonFreeCoins.gameObject, value);
		}
	}
	
	public void PopupChooseMethod()
	{
		AMenu.LogString("PopupChooseMethod");
		if (AMenu.hide_something_ctr) {
			Analytics.LogFreeCoinsTap("Home");
			GameObject.FindObjectOfType<ScreenController>().GetScreen<FreeCoinsPopUp>().Show();
		}
		AMenu.mInstance.showDialogPay("unlock.all.aircraft");
	}

	private void PopupShowRewards()
	{
		if (CrossRewards.plugin.HasPendingReward())
		{
			StartCoroutine(DoPopupShowRewardsDelayed());
		}
	}
	
	private IEnumerator DoPopupShowRewardsDelayed()
	{
		yield return new WaitForSeconds(1f);
		
		InfoPopupScreen popup = GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		popup.Show();
		string reward = string.Format(Localization.Get("PopupFreeCoinsSuccessMessage"), 5000);
		popup.Setup(Localization.Get("PopupFreeCoinsSuccessTitle"), reward, Localization.Get("PopupButtonOK"));
		// CollectReward removes this handler, so a later press of that popup's button does not run
		// it again.
		popup.EventButtonPressed += CollectReward;
	}
	
	private void CollectReward()
	{
		if (CrossRewards.plugin.TryCollect())
		{
			DateTime now = AppDateTime.UtcNow;
			// The next reward date is midnight of the following day: a collection at 15:30 on the
			// 3rd sets 00:00 on the 4th.
			DateTime today = new DateTime(now.Year, now.Month, now.Day);
			CrossRewards.NextDateCrossRewardIsAvailable = today.AddDays(1);
			App.User.SoftCurrency += 5000;
			Analytics.LogCompleteCrossRewards();
		}
		GameObject.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>().EventButtonPressed -= CollectReward;
	}
}
