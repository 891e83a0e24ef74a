// Part of the stand-in for the Unity engine: UnityEngine.Analytics prints what it would send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " " + string.Join(", ", eventData.Select(pair => pair.Key + ":" + pair.Value));
            return Send("CustomEvent " + customEventName + data);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return Send("Transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            return Send("SetUserId " + userId);
        }

        /// <summary>
        /// This stub only prints to the console and always returns Ok, where Unity Analytics sends
        /// the event to its service.
        /// </summary>
        static AnalyticsResult Send(string line)
        {
            Console.WriteLine("Analytics " + line);
            return AnalyticsResult.Ok;
        }
    }
}
