// Unity engine stand-in: Unity Analytics (UnityEngine.Cloud.Analytics). Nothing is sent: each call logs one line with its values.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult { Ok = 0, NotInitialized = 1 }

	public static class UnityAnalytics
	{
		static string appId;

		static UnityAnalytics() { Engine.WorldReset += () => appId = null; }

		static string Value(object v)
		{
			return v == null ? "null" : v is string s ? "\"" + s + "\"" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		static AnalyticsResult Post(string line)
		{
			if (appId == null) { Debug.Log("UnityAnalytics (not started): " + line); return AnalyticsResult.NotInitialized; }
			Debug.Log("UnityAnalytics: " + line);
			return AnalyticsResult.Ok;
		}

		/// <summary>
		/// Only records the app id and logs it, unlike Unity Analytics, whose StartSDK starts a
		/// session with the analytics service.
		/// </summary>
		public static AnalyticsResult StartSDK(string appId)
		{
			UnityAnalytics.appId = appId;
			Debug.Log("UnityAnalytics: StartSDK appId=" + Value(appId));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			StringBuilder sb = new StringBuilder("CustomEvent ").Append(customEventName).Append(" {");
			if (eventData != null)
			{
				bool first = true;
				foreach (KeyValuePair<string, object> p in eventData)
				{
					sb.Append(first ? "" : ", ").Append(p.Key).Append('=').Append(Value(p.Value));
					first = false;
				}
			}
			return Post(sb.Append('}').ToString());
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			return Post("Transaction productId=" + Value(productId) + " amount=" + Value(amount) + " currency=" + Value(currency)
				+ " receipt=" + Value(receiptPurchaseData) + " signature=" + Value(signature));
		}
	}
}
