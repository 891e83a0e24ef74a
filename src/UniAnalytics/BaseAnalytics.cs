/*
 * Abstract base whose methods do nothing by default, so a backend overrides only what its service
 * supports. AnalyticsManager calls Init, SendEvent and SendPurchase on it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UniAnalytics
{
	public abstract class BaseAnalytics
	{
		public virtual	void	Init(string key){}

		public virtual void SendEvent(string eventName, Dictionary<string, object> parameters = null){}

		public virtual void SendPurchase(string productID, float price, string reciept = null, string signature = null){}

		public virtual void SetUserID(string id){}
	}
}
