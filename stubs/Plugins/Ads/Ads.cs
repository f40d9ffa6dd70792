// Stand-in for the ads SDK (namespaces Ads and BRIBEVEL): no video, interstitial or survey is ever available; a video request calls back with false (not watched).
using System;
using UnityEngine;

namespace Ads
{
	public class Control : MonoBehaviour
	{
		public bool CanShowIncentivizedVideo { get { return false; } }
		public bool IsVideoEnabled { get { return false; } }
		public float VideoBonusPercentage { get { return 0f; } }
		public int nMissionsIntervalForVideo { get { return 0; } }

		public bool HasAvailableIncentivizedVideos()
		{
			return false;
		}

		public Video GetFirstIncentivizedVideoToShow()
		{
			return null;
		}

		public void ShowIncentivizedVideo(Action<bool> onFinished)
		{
			Debug.Log("Ads: no incentivized video available");
			if (onFinished != null)
			{
				onFinished(false);
			}
		}

		public void ShowInterstitial(string placement)
		{
			Debug.Log("Ads: no interstitial available (" + placement + ")");
		}
	}

	public class Video : MonoBehaviour
	{
	}

	public class BRIBEVELPickFu : Video
	{
		[SerializeField]
		private bool _closeButtonVisible = true;
		[SerializeField]
		private int _minAnswerLengthToBeValid = 0;
		[SerializeField]
		private float _timeSimulatingProcessingAnswer = 0f;

		public bool CloseButtonVisible { get { return _closeButtonVisible; } }
		public int MinAnswerLengthToBeValid { get { return _minAnswerLengthToBeValid; } }
		public float TimeSimulatingProcessingAnswer { get { return _timeSimulatingProcessingAnswer; } }

		[Serializable]
		public class BRIBEVELPickFuConfigSurvey
		{
			public int id;
			public string question;
			public string id_a;
			public string id_b;
			public string local_a;
			public string local_b;
			public Texture remote_a_texture;
			public Texture remote_b_texture;
			public float ab_chance;
			public bool has_custom_background;
			public float custom_background_r;
			public float custom_background_g;
			public float custom_background_b;
			public float custom_background_a;
		}
	}
}

namespace BRIBEVEL
{
	internal static class NamespaceAnchor
	{
	}
}
