// Stand-in for Prime31's GoogleIABManager: the static billing events; like the plugin's native callbacks, answers arrive on the next frame through a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0067

public class GoogleIABManager : MonoBehaviour
{
	/// <summary>
	/// Nothing here raises billingSupportedEvent or any of the succeeded events, unlike Prime31's
	/// manager, which raises them when billing answers.
	/// </summary>
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	private static GoogleIABManager _instance;
	private readonly List<Action> _pending = new List<Action>();

	internal static void BillingNotSupported(string error)
	{
		Later(() => { if (billingNotSupportedEvent != null) billingNotSupportedEvent(error); });
	}

	internal static void QueryInventoryFailed(string error)
	{
		Later(() => { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); });
	}

	internal static void PurchaseFailed(string error, int response)
	{
		Later(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); });
	}

	internal static void ConsumePurchaseFailed(string error)
	{
		Later(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); });
	}

	private static void Later(Action answer)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<GoogleIABManager>();
		}
		_instance._pending.Add(answer);
	}

	private void Update()
	{
		Action[] answers = _pending.ToArray();
		_pending.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}
}
