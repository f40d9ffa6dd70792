using System.Collections.Generic;

// An analytics back-end: Analytics hands every session change and event to the registered loggers.
public interface IAnalyticsLogger
{
	void StartSession(string apiKey, bool isFirstSession);
	void PauseSession();
	void ResumeSession();
	void EndSession();

	void LogEvent(string eventId, bool timed = false);
	void LogEvent(string eventId, Dictionary<string, object> parameters, bool timed = false);

	void PurchaseItemWithValue(string itemId, string value, string currencyCode);
}
