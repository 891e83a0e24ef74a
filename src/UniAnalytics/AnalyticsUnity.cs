/*
 * Forwards events, purchases and the user id to the static Unity Analytics API. Any result other
 * than Ok is logged with the event name. Init ignores the key.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace UniAnalytics
{
	public class AnalyticsUnity : BaseAnalytics
	{
		public override void Init(string key)
		{
		}

		public override void SendEvent(string eventName, Dictionary<string, object> parameters = null)
		{
			var result = UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
			CheckResult(result, eventName);
		}

		public override void SendPurchase(string productID, float price, string reciept = null, string signature = null)
		{
			// The float price is converted to decimal, and the currency is fixed to USD.
			var result = UnityEngine.Analytics.Analytics.Transaction(productID, (decimal)price, "USD", reciept, signature);
			CheckResult(result, productID);
		}

		public override void SetUserID(string id)
		{
			var result = UnityEngine.Analytics.Analytics.SetUserId(id);
			CheckResult(result, "UserID");
		}

		void	CheckResult(AnalyticsResult result, string eventName)
		{
			if (result != AnalyticsResult.Ok)
				Log.Error("UnityAnalytics, cant send event " + eventName + ": " + result, collectStatistics: true);
		}
	}	
}
