/*
 * Implements IAnalyticsLogger for Android. The working parts are two converters from an
 * object-valued dictionary: one builds a Java HashMap of strings through JNI, and the other builds
 * a string dictionary. IsSmart always reports false, and EndTimedEvent throws
 * NotSupportedException.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopazAndroidAnalyticsLogger : IAnalyticsLogger
{
	static AndroidJavaObject _topazClient = null;
	static IAnalyticsLogger _forwardLogger = null;
	
	private static void startAnalyticsSession(string apiKey, bool isFirstSession) {
	}
	
	private static void pauseAnalyticsSession() {
	}
	
	private static void resumeAnalyticsSession() {
	}
	
	private static bool isAnalyticsSmart() {
		return false;
	}
	
	private static void endAnalyticsSession() {
	}
	
	private static void sendAnalyticsEvent(string eventType, string[] keys, string[] values, int listSize) {
	}
	
	private static void setUserAttributes(string[] keys, string[] values, int listSize)
	{
	}

	private static void purchaseItemWithValue(string itemId, float value, string currencyCode) {
	}

	public void StartSession(string apiKey, bool isFirstSession)
	{
	}
	
	public void PauseSession()
	{
	}
	
	public void ResumeSession()
	{
	}
	
	public void EndSession()
	{
	}
	
	public void LogEvent(string eventId, bool timed = false)
	{
	}
	
	private AndroidJavaObject HashMapFromDictionary(Dictionary<string, object> parameters)
	{
		// Convert to HashMap and iterate trough dict to get AndroidJavaObjects and add them to HashMap
		AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");

		// Looks up HashMap.put by its JNI signature once, so the loop can call it directly on the
		// raw map object for each entry.
		System.IntPtr put = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
		
		// The argument array is reused for every put call.
		object[] args = new object[2];
		
		foreach(KeyValuePair<string, object> e in parameters)
		{
			// Entries with an empty key or an empty value string are skipped; a null value throws
			// at ToString.
			if (!string.IsNullOrEmpty(e.Key) && !string.IsNullOrEmpty(e.Value.ToString()))
			{
				// The using blocks release the C# wrappers after each put, and the Java map keeps
				// its own references to the strings.
				using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", e.Key))
				{
					using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", e.Value.ToString()))
					{
						args[0] = k;
						args[1] = v;
						
						AndroidJNI.CallObjectMethod(map.GetRawObject(), put, AndroidJNIHelper.CreateJNIArgArray(args));
					}
				}
			}
		}
		
		// The returned map is an AndroidJavaObject that the caller owns.
		return map;
	}
	
	public void LogEvent(string eventId, Dictionary<string, object> parameters, bool timed = false)
	{
	}
	
	public void EndTimedEvent(string eventId)
	{
		throw new System.NotSupportedException();
	}

	private Dictionary<string, string> ConvertDictionary(Dictionary<string, object> dictionary) {
		// Values become their ToString text, and a null value throws; keys come from a dictionary,
		// so Add meets no duplicates.
		Dictionary<string, string> finalDict = new Dictionary<string, string>(dictionary.Count);
		foreach(KeyValuePair<string, object> p in dictionary) {
			finalDict.Add(p.Key, p.Value.ToString());
		}
		return finalDict;
	}

	public bool IsSmart
	{
		get { return false; }
	}
	
	public void SetUserAttributes(Dictionary<string, object> attributes)
	{
	}

	public void PurchaseItemWithValue(string itemId, string value, string currencyCode)
	{
	}
}
