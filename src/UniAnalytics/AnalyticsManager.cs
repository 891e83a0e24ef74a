/*
 * Keeps itself across scene loads and builds one analytics backend per configured entry. When A/B
 * testing is on and an ABTesting instance exists, each entry's key is chosen by the A/B value.
 * Events and purchases are then sent to every created backend. Only the Unity type creates a
 * backend; entries with no keys or other types are logged and skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

using UniAnalytics;

namespace UniAnalytics
{
	public class AnalyticsManager : Singleton<AnalyticsManager> 
	{
		[SerializeField] AnalyticsParameters Parameters = new AnalyticsParameters();
		[SerializeField] bool UseABTesting;

		[SerializeField] StartupMode InitTime = StartupMode.Awake;

		List<BaseAnalytics> Analytics = new List<BaseAnalytics>();

		void Awake()
		{
			// Keeps this GameObject alive across scene loads, so the created backends stay in use.
			DontDestroyOnLoad(gameObject);

			if (InitTime == StartupMode.Awake)
				Init();
		}

		void Start()
		{
			if (InitTime == StartupMode.Start)
				Init();
		}

		public void Init()
		{
			// A non-empty list serves as the initialised flag, so if no backend was created, Init
			// can run again.
			if (Analytics.Count > 0)
			{
				Log.Error("Analytics manager were already initialized!", collectStatistics: true);
				return;
			}

			// Without A/B testing, key 0 picks the first key of each entry.
			int abKey = 0;
			
			if (UseABTesting == true && Singleton<ABTesting>.Exists() == true)
			{
				abKey = Singleton<ABTesting>.Instance.Value;
				Log.Write("Using A/B analytics, key: " + abKey, collectStatistics: true);
			}

			foreach(var used in Parameters.UsedAnalytics)
			{
				if (used.Keys.Length == 0)
				{
					Log.Error("No keys found for " + used.Type + ", abourting", collectStatistics: true);
					continue;
				}

				// For example, an A/B value of 2 with only two keys is out of range, so the first
				// key is used instead.
				var key = abKey;
				if (key >= used.Keys.Length)
				{
					Log.Error("Can't get " + key + " key for " + used.Type + ", choosing first key", collectStatistics: true);
					key = 0;
				}

				BaseAnalytics	analyticsSystem = null;
				switch(used.Type)
				{
					case AnalyticsParameters.AnalyticsType.Unity:
						analyticsSystem = new AnalyticsUnity();
						break;
					default:
						Log.Error("Unsupported analytics type: " + used.Type, collectStatistics: true);
						break;
				}
				if (analyticsSystem != null)
				{
					// The backend is added before its Init call, so it is listed even if that call
					// fails partway.
					Analytics.Add(analyticsSystem);
					analyticsSystem.Init(used.Keys[key].Value);
				}
				else
					Log.Error("Can't find analytics for " + used.Type, collectStatistics: true);
			}
		}

		/// <summary>
		/// Before Init, the list is empty and this does nothing.
		/// </summary>
		public void SendEvent(string eventName, Dictionary<string, object> parameters = null)
		{
			foreach(var analytics in Analytics)
			{
				analytics.SendEvent(eventName, parameters);
			}
		}

		public void SendPurchase(string productID, float price, string reciept = null, string signature = null)
		{
			foreach(var analytics in Analytics)
			{
				analytics.SendPurchase(productID, price, reciept, signature);
			}
		}

		/// <summary>
		/// For example, {a:1, b:2} becomes "a:1, b:2"; a null dictionary gives "".
		/// </summary>
		string DictToString(Dictionary<string, object> dict)
		{
			if (dict == null)
				return "";


			var	builder = new System.Text.StringBuilder();
			foreach(var pair in dict)
			{
				builder.Append(pair.Key)
					.Append(":")
					.Append(pair.Value)
					.Append(", ");
			}

			var	str = builder.ToString();
			str = str.TrimEnd(new char[]{',', ' '});
			return str;

		}



		[System.Serializable] class AnalyticsParameters
		{
			public AnalyticsMethod[] UsedAnalytics = new AnalyticsMethod[0];

			public enum AnalyticsType
			{
				Flurry,
				Unity
			}

			[System.Serializable] public class AnalyticsMethod
			{
				public AnalyticsType Type = AnalyticsType.Unity;

				/// <summary>
				/// Indexed by the A/B value, with one key per test group.
				/// </summary>
				public PlatformString[] Keys;
			}

		}
	}
}
