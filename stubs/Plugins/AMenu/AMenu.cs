// Stand-in for the AMenu ad and pay-dialog layer: banners, interstitials, videos and pay dialogs are only logged; no dialog ever unlocks anything. hide_something_ctr is a plain static field (false: the pay-dialog flow, paid features stay gated).
using UnityEngine;

public class AMenu
{
	public enum BANNER
	{
		REDBAR
	}

	public enum BANNER_PEAK
	{
		REDBAR
	}

	public static readonly AMenu mInstance = new AMenu();
	public static bool hide_something_ctr;
	public static bool debugRaycast;

	public static void LogString(string message)
	{
		Debug.Log(message);
	}

	public void showBanner(int kind, int peak)
	{
		Debug.Log("AMenu.showBanner(" + kind + ", " + peak + ")");
	}

	public void showBanner(BANNER kind, BANNER_PEAK peak)
	{
		Debug.Log("AMenu.showBanner(" + kind + ", " + peak + ")");
	}

	public void hideBanner()
	{
		Debug.Log("AMenu.hideBanner()");
	}

	public void showInterstitial(int a, int b)
	{
		Debug.Log("AMenu.showInterstitial(" + a + ", " + b + ")");
	}

	public void showVideo(int a, int b)
	{
		Debug.Log("AMenu.showVideo(" + a + ", " + b + ")");
	}

	public void showIAPDialog(string message)
	{
		Debug.Log("AMenu.showIAPDialog: " + message);
	}

	public void showDialogPay(string productKey)
	{
		Debug.Log("AMenu.showDialogPay(" + productKey + "): no payment here");
	}
}
