// Stand-ins for the three analytics plugins: Unity Analytics (UnityEngine.Analytics), Firebase
// Analytics (Firebase.Analytics) and GameAnalytics (GameAnalyticsSDK). Each event is recorded in
// UnityStandIn.Engine.Records and printed as one line; nothing is sent anywhere.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityStandIn;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Engine.Record("Unity Analytics", customEventName + data);
            // Always Ok here; Unity's Analytics.CustomEvent can return other results, such as when
            // analytics is disabled or the event has too many parameters.
            return AnalyticsResult.Ok;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;

        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, double parameterValue) { text = parameterName + "=" + parameterValue.ToString(CultureInfo.InvariantCulture); }
    }

    public static class FirebaseAnalytics
    {
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string ParameterItemName = "item_name";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";
        public const string ParameterValue = "value";

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Engine.Record("Firebase", name + " {" + string.Join(", ", parameters.Select(p => p.text)) + "}");
        }
    }
}

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2,
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3,
    }

    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { Engine.Record("GameAnalytics", "design " + eventName); }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Engine.Record("GameAnalytics", "design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Engine.Record("GameAnalytics", "resource " + flowType + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency + " " + itemType + "/" + itemId);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Engine.Record("GameAnalytics", "business " + amount + " " + currency + " " + itemType + "/" + itemId + " cart " + cartType);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Engine.Record("GameAnalytics", "progression " + progressionStatus + " " + progression01);
        }
    }
}
