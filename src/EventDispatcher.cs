/*
 * Keeps one combined delegate per string key in a static dictionary shared by every caller.
 * AddEventListener merges a typed Action<T> into the key's delegate, RemoveEventListener takes it
 * out again, and TriggerEvent calls each listener on the key one by one with the single argument
 * it is given.
 */
using System;
using System.Collections.Generic;

// Named events: listeners are registered under a key and called when the key is triggered.
public static class EventDispatcher
{
    public const string kPauseGame = "kPauseGame";
    public const string kInitSetting = "kInitSetting";
    public const string kResumeGame = "kResumeGame";
    public const string kSetMainUiNoti = "kSetMainUiNoti";
    public const string S2C_Friend_Gifts_Requests = "S2C_Friend_Gifts_Requests";

    private static Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddEventListener<T>(string key, Action<T> listener)
    {
        Delegate d;
        listeners.TryGetValue(key, out d);
        // When the key is new, d is null and Combine returns the listener alone; combining an
        // Action<T> with a different T under the same key throws, because Combine needs matching
        // delegate types.
        listeners[key] = Delegate.Combine(d, listener);
    }

    public static void RemoveEventListener<T>(string key, Action<T> listener)
    {
        Delegate d;
        if (listeners.TryGetValue(key, out d))
        {
            listeners[key] = Delegate.Remove(d, listener);
        }
    }

    public static void TriggerEvent(string key, object arg = null)
    {
        Delegate d;
        if (listeners.TryGetValue(key, out d) && d != null)
        {
            foreach (Delegate listener in d.GetInvocationList())
            {
                // DynamicInvoke passes arg as the listener's T, so arg must convert to that T; an
                // exception thrown by a listener comes out wrapped in a TargetInvocationException
                // and stops the listeners after it.
                listener.DynamicInvoke(new object[] { arg });
            }
        }
    }
}
