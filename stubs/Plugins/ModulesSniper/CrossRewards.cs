// Stand-in for the ModulesSniper cross-promotion rewards SDK: no reward is ever pending or collected; advertising an app is only logged. AdvertiseApp takes the game's CrossRewardAppData as object (that class lives in the game assembly).
using UnityEngine;

namespace ModulesSniper.CrossRewards
{
	public interface ICrossRewardAdvertiser
	{
	}

	public static class CrossRewardAdvertiserFactory
	{
		public static ICrossRewardAdvertiser Create()
		{
			return new NoAdvertiser();
		}

		private class NoAdvertiser : ICrossRewardAdvertiser
		{
		}
	}

	public class CrossRewardAdvertiserInteractor
	{
		public CrossRewardAdvertiserInteractor(ICrossRewardAdvertiser advertiser)
		{
		}

		public bool HasPendingReward()
		{
			return false;
		}

		public bool TryCollect()
		{
			return false;
		}

		public void AdvertiseApp(object app)
		{
			Debug.Log("CrossRewards: advertising " + app + " is not available here");
		}
	}
}
