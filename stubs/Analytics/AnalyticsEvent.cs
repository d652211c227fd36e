// Stands in for Unity Analytics' standard events (UnityEngine.Analytics.Experimental.AnalyticsEvent):
// each event is only written to the log.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        /// <summary>
        /// Unity's standard-event methods return an AnalyticsResult; these return nothing, so
        /// callers here get no send result.
        /// </summary>
        public static void LevelStart(int levelIndex) { Log("level_start", null, "level_index", levelIndex); }
        public static void LevelComplete(int levelIndex) { Log("level_complete", null, "level_index", levelIndex); }
        public static void LevelFail(int levelIndex) { Log("level_fail", null, "level_index", levelIndex); }

        public static void StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null)
        {
            Log("store_opened", eventData, "type", storeType);
        }

        public static void ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId,
            float balance, string itemType = null)
        {
            Log("item_acquired", null, "currency_type", currencyType, "transaction_context", transactionContext,
                "amount", amount, "item_id", itemId, "balance", balance, "item_type", itemType);
        }

        public static void Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Log(customEventName, eventData);
        }

        static void Log(string name, IDictionary<string, object> eventData, params object[] pairs)
        {
            var sb = new StringBuilder("AnalyticsEvent " + name);
            for (int i = 0; i + 1 < pairs.Length; i += 2) sb.Append(' ').Append(pairs[i]).Append('=').Append(pairs[i + 1]);
            if (eventData != null)
                foreach (var kv in eventData) sb.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
            Debug.Log(sb.ToString());
        }
    }
}
