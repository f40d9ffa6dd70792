using UnityEngine;
using Framework;

// Sits on the App object: registers the platform's analytics logger and opens a session at launch and at every new App session.
public class AnalyticsManager : MonoBehaviour
{
	[SerializeField] string _apiKey;

	IAnalyticsLogger _logger;

	void Awake()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			_logger = new TopazAndroidAnalyticsLogger();
			Analytics.AddLogger(_logger);
		}
	}

	// After every Awake, so that App knows whether this is the first session.
	void Start()
	{
		StartSession();

		App.SessionStarted += StartSession;
	}

	void OnDestroy()
	{
		if (Singleton<App>.IsValid)
		{
			App.SessionStarted -= StartSession;
		}

		if (_logger != null && Singleton<Analytics>.IsValid)
		{
			Analytics.RemoveLogger(_logger);
		}
	}

	void StartSession()
	{
		Analytics.StartSession(_apiKey, App.IsFirstSession);
	}
}
