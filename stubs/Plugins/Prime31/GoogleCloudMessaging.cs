// Stand-in for Prime31's Google Cloud Messaging push plugin and its OAuthManager: there is no push service here; register only logs, no token or notification ever arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0067

public static class GoogleCloudMessaging
{
	public static void register(string senderId)
	{
		Debug.Log("GoogleCloudMessaging.register(" + senderId + "): no push service here");
	}

	public static void checkForNotifications()
	{
	}
}

public static class GoogleCloudMessagingManager
{
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;
}

namespace Prime31
{
	public class OAuthManager
	{
		public OAuthManager(string consumerKey, string consumerSecret)
		{
		}

		public string generateURL(string httpMethod, string url, Dictionary<string, string> parameters)
		{
			return url;
		}
	}
}
