// Stand-in for the Facebook SDK for Unity (FB, FBResult, FacebookDelegate, HttpMethod): Init completes at once, never logged in; every other call with a callback calls it at once with an FBResult whose Error says Facebook is not available.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public enum HttpMethod
	{
		GET
	}

	public class FBResult
	{
		public FBResult(string text, string error)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
		public Texture2D Texture { get { return null; } }
	}

	public static class FB
	{
		private const string NotAvailable = "Facebook not available";

		public static bool IsLoggedIn { get { return false; } }
		public static string UserId { get { return string.Empty; } }

		public static void Init(InitDelegate onInitComplete)
		{
			onInitComplete();
		}

		public static void Login(string scope, FacebookDelegate callback)
		{
			Answer(callback);
		}

		public static void Logout()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
		{
			Answer(callback);
		}

		public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
		{
			Answer(callback);
		}

		private static void Answer(FacebookDelegate callback)
		{
			if (callback != null)
			{
				callback(new FBResult(string.Empty, NotAvailable));
			}
		}
	}
}
