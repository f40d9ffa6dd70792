/*
 * Log takes alternating keys and values, drops pairs whose value is null, and sends the
 * parameterless form of LogEvent when nothing is left. The _sessionOpen and _sessionPaused flags
 * keep calls to loggers paired: EndSession follows only an opened session, and pause and resume
 * alternate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;

// The game's analytics events: each call becomes a named event with its parameters and goes to every registered logger.
// Sessions are opened by AnalyticsManager and paused, resumed and ended here with the application.
public class Analytics : AutoCreateSingleton<Analytics>
{
	public enum FacebookLoginFailReason
	{
		Error,
		Cancelled,
		PermissionDenied
	}

	/// <summary>
	/// AddLogger refuses duplicates, so each logger hears each call once.
	/// </summary>
	readonly List<IAnalyticsLogger> _loggers = new List<IAnalyticsLogger>();
	bool _sessionOpen;
	bool _sessionPaused;

	#region Loggers and sessions

	public static void AddLogger(IAnalyticsLogger logger)
	{
		// AddLogger reads the auto-creating Instance, while RemoveLogger reads
		// Singleton<Analytics>.Instance, which bypasses this class's Create.
		Analytics analytics = Instance;
		if (analytics != null && logger != null && !analytics._loggers.Contains(logger))
		{
			analytics._loggers.Add(logger);
		}
	}

	public static void RemoveLogger(IAnalyticsLogger logger)
	{
		Analytics analytics = Singleton<Analytics>.Instance;
		if (analytics != null)
		{
			analytics._loggers.Remove(logger);
		}
	}

	// Ends the open session, if any, and starts a new one.
	public static void StartSession(string apiKey, bool isFirstSession)
	{
		Analytics analytics = Instance;
		if (analytics == null)
		{
			return;
		}

		// Loggers receive EndSession for the old session before StartSession for the new one, and
		// the new session starts unpaused.
		analytics.EndOpenSession();
		analytics.ForEachLogger(logger => logger.StartSession(apiKey, isFirstSession));
		analytics._sessionOpen = true;
		analytics._sessionPaused = false;
	}

	void EndOpenSession()
	{
		if (_sessionOpen)
		{
			ForEachLogger(logger => logger.EndSession());
			_sessionOpen = false;
		}
	}

	void OnApplicationPause(bool paused)
	{
		// Nothing goes out with no open session, and a repeated pause or resume state is ignored.
		if (!_sessionOpen || paused == _sessionPaused)
		{
			return;
		}

		_sessionPaused = paused;

		if (paused)
		{
			ForEachLogger(logger => logger.PauseSession());
		}
		else
		{
			ForEachLogger(logger => logger.ResumeSession());
		}
	}

	protected override void OnApplicationQuit()
	{
		// The session is ended before the base class handles quitting.
		EndOpenSession();

		base.OnApplicationQuit();
	}

	void ForEachLogger(Action<IAnalyticsLogger> call)
	{
		// Looping over a copy lets a logger add or remove loggers during the call without the List
		// throwing.
		foreach (IAnalyticsLogger logger in _loggers.ToArray())
		{
			call(logger);
		}
	}

	static void Log(string eventId, params object[] keysAndValues)
	{
		Analytics analytics = Instance;
		if (analytics == null)
		{
			return;
		}

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// A trailing key without a value is ignored: Log("X", "A", 1, "B") sends only A=1. Each
		// key is cast to string.
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			// A null value drops its pair, so StartLevel(null) sends StartLevel with no
			// parameters.
			if (keysAndValues[i + 1] != null)
			{
				parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
			}
		}

		if (parameters.Count == 0)
		{
			analytics.ForEachLogger(logger => logger.LogEvent(eventId, false));
		}
		else
		{
			analytics.ForEachLogger(logger => logger.LogEvent(eventId, parameters, false));
		}
	}

	static string NameOf(UnityEngine.Object asset)
	{
		return asset != null ? asset.name : null;
	}

	static object NumberOf(FreeFlightObjective objective)
	{
		// Boxing lets null stand for a missing objective, which Log then drops.
		return objective != null ? (object)objective.Number : null;
	}

	#endregion

	#region Generic

	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		// The dictionary is flattened into key/value pairs; a null dictionary sends the event
		// bare, and null values are dropped by Log.
		List<object> keysAndValues = new List<object>();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				keysAndValues.Add(pair.Key);
				keysAndValues.Add(pair.Value);
			}
		}

		Log(eventName, keysAndValues.ToArray());
	}

	public static void BootTimeInvalidated() { Log("BootTimeInvalidated"); }

	#endregion

	#region Levels

	public static void StartLevel(LevelData level) { Log("StartLevel", "Level", NameOf(level)); }
	/// <summary>
	/// WinLevel with 3 stars and 0 retries sends Level, Stars=3 and Retries=0; zero is kept, since
	/// only null is dropped.
	/// </summary>
	public static void WinLevel(LevelData level, int stars, int retries) { Log("WinLevel", "Level", NameOf(level), "Stars", stars, "Retries", retries); }
	public static void FailLevel(LevelData level) { Log("FailLevel", "Level", NameOf(level)); }
	/// <summary>
	/// The checkpoint Id is boxed so a null checkpoint leaves out the Checkpoint parameter.
	/// </summary>
	public static void RetryLevel(LevelData level, CheckpointTrigger checkpoint) { Log("RetryLevel", "Level", NameOf(level), "Checkpoint", checkpoint != null ? (object)checkpoint.Id : null); }
	public static void ObjectiveCompleted(LevelData level, int objectiveNumber) { Log("ObjectiveCompleted", "Level", NameOf(level), "Objective", objectiveNumber); }

	#endregion

	#region Free flight

	public static void StartFreeFlight(float time, int totalLoons) { Log("StartFreeFlight", "Time", time, "TotalLoons", totalLoons); }
	public static void ExitFreeFlight() { Log("ExitFreeFlight"); }
	public static void CrashedFreeFlight() { Log("CrashedFreeFlight"); }
	public static void RespawnAirplaneFreeFlight(FreeFlightObjective objective) { Log("RespawnAirplaneFreeFlight", "Mission", NumberOf(objective)); }
	public static void StarMissionFreeFlight(FreeFlightObjective objective) { Log("StarMissionFreeFlight", "Mission", NumberOf(objective)); }
	public static void CompleteMissionFreeFlight(FreeFlightObjective objective, float time) { Log("CompleteMissionFreeFlight", "Mission", NumberOf(objective), "Time", time); }
	public static void AirportLandFreeFlight(MissionSpot spot) { Log("AirportLandFreeFlight", "Spot", spot != null ? spot.SpotName : null); }

	#endregion

	#region Economy

	public static void CurrencyVariation(string source, StoreItem item, int amount) { Log("CurrencyVariation", "Source", source, "Item", NameOf(item), "Amount", amount); }
	public static void PurchaseItem(StoreItem item) { Log("PurchaseItem", "Item", NameOf(item)); }
	public static void PurchaseMissionFailOffer(StoreItem item) { Log("PurchaseMissionFailOffer", "Item", NameOf(item)); }
	public static void OneTimeOfferDisplayed(StoreItem item) { Log("OneTimeOfferDisplayed", "Item", NameOf(item)); }
	public static void PurchaseOneTimeOffer(StoreItem item) { Log("PurchaseOneTimeOffer", "Item", NameOf(item)); }
	public static void PurchaseIapStart(Iap.Id id) { Log("PurchaseIapStart", "Product", id != null ? id.Name : null); }
	public static void PurchaseIapFailed(Iap.Id id, Iap.BuyResult result) { Log("PurchaseIapFailed", "Product", id != null ? id.Name : null, "Result", result.ToString()); }

	public static void PurchaseIapSucceeded(Iap.Id id, Iap.ProductInfo info)
	{
		Log("PurchaseIapSucceeded", "Product", id != null ? id.Name : null, "ProductId", info != null ? info.ProductId : null, "Price", info != null ? info.Price : null, "Currency", info != null ? info.CurrencyCode : null);

		Analytics analytics = Instance;
		if (analytics != null && info != null)
		{
			// Besides the event, each logger also records the purchase with its price and
			// currency, but only when product info is present.
			analytics.ForEachLogger(logger => logger.PurchaseItemWithValue(info.ProductId, info.Price, info.CurrencyCode));
		}
	}

	#endregion

	#region Free coins and cross promotion

	public static void LogFreeCoinsTap(string where) { Log("FreeCoinsTap", "Where", where); }
	public static void LogWatchedVideoAd() { Log("WatchedVideoAd"); }
	public static void LogAskCrossRewards() { Log("AskCrossRewards"); }
	public static void LogCompleteCrossRewards() { Log("CompleteCrossRewards"); }
	public static void CrossPromoDisplay(CrossPromo.Campaign campaign) { Log("CrossPromoDisplay", "Campaign", campaign != null ? campaign.id : null); }
	public static void CrossPromoDismiss(CrossPromo.Campaign campaign) { Log("CrossPromoDismiss", "Campaign", campaign != null ? campaign.id : null); }
	public static void CrossPromoAccept(CrossPromo.Campaign campaign) { Log("CrossPromoAccept", "Campaign", campaign != null ? campaign.id : null); }

	#endregion

	#region Rating

	public static void ShowReviewPopup() { Log("ShowReviewPopup"); }
	public static void LikeGameYesSelected() { Log("LikeGameYesSelected"); }
	public static void LikeGameNoSelected() { Log("LikeGameNoSelected"); }
	public static void ReviewAppSelected() { Log("ReviewAppSelected"); }
	public static void CancelReviewSelected() { Log("CancelReviewSelected"); }

	#endregion

	#region Facebook

	public static void FacebookLoginStart() { Log("FacebookLoginStart"); }
	public static void FacebookLoginSucceeded() { Log("FacebookLoginSucceeded"); }
	/// <summary>
	/// The reason goes out as its enum name, such as "Cancelled".
	/// </summary>
	public static void FacebookLoginFailed(FacebookLoginFailReason reason) { Log("FacebookLoginFailed", "Reason", reason.ToString()); }
	public static void FacebookInviteFriendsStart(int count) { Log("FacebookInviteFriendsStart", "Count", count); }
	public static void FacebookInvitedFriends(int count) { Log("FacebookInvitedFriends", "Count", count); }
	public static void FacebookInviteFriendsCancelled() { Log("FacebookInviteFriendsCancelled"); }

	#endregion

	#region Notifications

	public static void RemoteNotificationsAccepted() { Log("RemoteNotificationsAccepted"); }
	public static void RemoteNotificationsRegistrationError(string error) { Log("RemoteNotificationsRegistrationError", "Error", error); }

	#endregion
}
