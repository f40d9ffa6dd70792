// Stand-in for the Google Play Games plugin's PlayGamesPlatform: there is no Play Games service here, so it is the engine stand-in's signed-out platform (Local: never signed in, reports fail) and SignOut does nothing.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public void SignOut()
		{
		}
	}
}
