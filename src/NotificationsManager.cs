/*
 * Schedules local notifications through a backend created in Awake, which is always the logging
 * BaseNotifications stub. Init passes the platform key to that backend. The overloads that take a
 * time convert an absolute DateTime into a delay from now. Negative delays are rejected with -1,
 * so callers get the same failure id as the stub.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

public class NotificationsManager : Singleton<NotificationsManager> 
{
	[SerializeField] PlatformString Keys;

	BaseNotifications	Notifications;

	void Awake()
	{
				Log.Warning("Couldn't find notifications for current platform: " + Application.platform + ", using stub notifications instead", collectStatistics: true);
				Notifications = new BaseNotifications();

		Init();
	}

	void Init()
	{
		Notifications.Init(Keys.Value);
	}

	public int Add(string title, string text, DateTime time)
	{
		// For example, a time of 10:05 at 10:00 local gives a five-minute delay; a past time gives
		// a negative span and is rejected.
		return Add(title, text, time - DateTime.Now);
	}

	public int Add(string title, string text, TimeSpan after)
	{
		if (after.TotalSeconds >= 0)
			return Notifications.AddNotification(title, text, after);
		else
			Log.Error("Can't schedule notification at past time: " + after, collectStatistics: true);

		return -1;
	}

	public int AddRepeating(string title, string text, DateTime time, TimeSpan timeout)
	{
		return AddRepeating(title, text, time - DateTime.Now, timeout);
	}

	public int AddRepeating(string title, string text, TimeSpan after, TimeSpan timeout)
	{
		// Both spans must be zero or more; a zero delay or zero timeout is accepted.
		if (after.TotalSeconds >= 0
			&& timeout.TotalSeconds >= 0)
			return Notifications.AddRepeatingNotification(title, text, after, timeout);
		else
			Log.Error("Can't schedule repeating notification at this time: " + after + " , repeats: " +timeout, collectStatistics: true);

		return -1;
	}

	public void CancelNotification(int id)
	{
		Notifications.RemoveNotification(id);
	}

	public void CancelAllNotifications()
	{
		Notifications.RemoveAllNotifications();
	}
}
