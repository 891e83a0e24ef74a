using System;
using UnityEngine;

public class BaseNotifications
{
	public virtual	void	Init(string key)
	{
		Log.Write("Init notifications called: " + key, collectStatistics: true);
	}

	public virtual	int	AddNotification(string title, string text, TimeSpan delay)
	{
		Log.Write("Notification '" + title + "' scheduled after: " + delay, collectStatistics: true);
		return -1;
	}

	/// <summary>
	/// The timeout argument is not logged here.
	/// </summary>
	public virtual	int	AddRepeatingNotification(string title, string text, TimeSpan delay, TimeSpan timeout)
	{
		Log.Write("Notification '" + title + "' scheduled after: " + delay, collectStatistics: true);
		return -1;
	}

	public virtual	void	RemoveNotification(int id)
	{
		Log.Write("Notification with id: " + id + " removed", collectStatistics: true);
	}

	public virtual	void	RemoveAllNotifications()
	{
		Log.Write("All notifications removed", collectStatistics: true);
	}
}
