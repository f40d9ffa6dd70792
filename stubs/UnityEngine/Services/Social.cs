// Stand-in for Unity's Social API: the default platform (Local, which plugins' platforms build on) never authenticates (callbacks get false) and shows no UI; a plugin may set Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	public class Local : ISocialPlatform
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			/// <summary>
			/// This always reports false in this stub, while Unity's Local platform marks its user
			/// authenticated and calls back with true.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		readonly LocalUser _localUser = new LocalUser();

		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public void ShowAchievementsUI()
		{
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform _active;

		public static ISocialPlatform Active
		{
			get { return _active ?? (_active = new Local()); }
			set { _active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}
