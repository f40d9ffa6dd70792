// Stand-in for the local-notification plugin: nothing is shown; scheduled notifications are kept in Scheduled until cancelled, so tests can see them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameNotificationServices
{
	public static readonly List<GameNotification> Scheduled = new List<GameNotification>();

	public static void RegisterForNotifications()
	{
		Debug.Log("GameNotificationServices: local notifications are not shown here");
	}

	public static void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
	}

	public static void ClearLocalNotifications()
	{
	}

	public static void ScheduleLocalNotification(GameNotification notification)
	{
		Scheduled.Add(notification);
	}

	public class GameNotification
	{
		public readonly int id;
		public readonly int kindId;
		public DateTime fireUTCDate;
		public int badgeCount;
		public string alertBody;

		public GameNotification(int id, int kindId)
		{
			this.id = id;
			this.kindId = kindId;
		}
	}
}
