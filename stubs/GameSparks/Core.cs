// Stands in for the GameSparks SDK core (GS, GSData, typed requests/responses): requests are queued and
// answered on a later frame by LocalServer, driven by a hidden DontDestroyOnLoad MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace GameSparks
{
    public interface IGameSparksTimer
    {
        void Initialize(int interval, Action callback);
        void Trigger();
        void Stop();
    }
}

namespace GameSparks.Core
{
    public static class GS
    {
        static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
        static GSDriver driver;

        static GS() { Engine.Resetting += () => LocalServer.Reset(); }

        /// <summary>
        /// Always true, and no connection is ever made. The SDK's Available is true only while it
        /// is connected to the service.
        /// </summary>
        public static bool Available => true;

        public static bool Authenticated => LocalServer.LoggedIn;

        // Drops the session and every pending answer.
        public static void Reset()
        {
            queue.Clear();
            LocalServer.LogOut();
        }

        // Made on first use, and again after Engine.Reset (which also ends the session: LocalServer.Reset).
        static void CheckDriver()
        {
            if (driver != null) return;
            var go = new GameObject("GameSparks");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<GSDriver>();
        }

        internal static void Later(int frames, Action act)
        {
            CheckDriver();
            queue.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, act));
        }

        internal static void Tick()
        {
            for (int i = 0; i < queue.Count;)
            {
                if (queue[i].Key > Time.frameCount) { i++; continue; }
                var act = queue[i].Value;
                queue.RemoveAt(i);
                act();
            }
        }
    }

    class GSDriver : MonoBehaviour
    {
        void Update() { GS.Tick(); }
    }

    public class GSData
    {
        public GSData() { }

        // Nested dictionaries become GSData; list items stay as they are.
        public GSData(IDictionary<string, object> data)
        {
            foreach (var kv in data)
                BaseData[kv.Key] = kv.Value is IDictionary<string, object> d ? new GSData(d) : kv.Value;
        }

        public IDictionary<string, object> BaseData { get; } = new Dictionary<string, object>();
        public string JSON => JsonConvert.SerializeObject(Raw(this));
        public bool ContainsKey(string name) => BaseData.ContainsKey(name);
        object Get(string name) => BaseData.TryGetValue(name, out var v) ? v : null;
        public string GetString(string name) => Get(name) as string;
        public double? GetDouble(string name) => Get(name) as double?;
        public GSData GetGSData(string name) => Get(name) as GSData;
        public int? GetInt(string name) => (int?)GetLong(name);

        public long? GetLong(string name)
        {
            var v = Get(name);
            if (v is double d) return (long)d;
            return v is long || v is int ? Convert.ToInt64(v) : (long?)null;
        }

        public override string ToString() => JSON;

        static object Raw(object o) => o is GSData g ? g.BaseData.ToDictionary(kv => kv.Key, kv => Raw(kv.Value)) : o;
    }

    public class GSRequestData : GSData
    {
        public GSRequestData AddString(string name, string value) { BaseData[name] = value; return this; }
        public GSRequestData AddNumber(string name, long value) { BaseData[name] = value; return this; }
        public GSRequestData AddBoolean(string name, bool value) { BaseData[name] = value; return this; }
        public GSRequestData AddStringList(string name, List<string> value) { BaseData[name] = value; return this; }
    }

    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<T> items;
        public GSEnumerable(IEnumerable<T> items) { this.items = items.ToList(); }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GSTypedResponse
    {
        protected GSData response;
        internal void Init(GSData data) { response = data; }
        public bool HasErrors => response.ContainsKey("error");
        public GSData Errors => response.GetGSData("error");
        public GSData ScriptData => response.GetGSData("scriptData");
        public IDictionary<string, object> JSONData => response.BaseData;
    }

    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse, new()
    {
        protected readonly GSRequestData data = new GSRequestData();
        protected string eventKey;

        protected TRequest Set(Action<GSRequestData> set) { set(data); return (TRequest)this; }

        // The answer comes on the next frame; callback may be null.
        public void Send(Action<TResponse> callback)
        {
            string type = GetType().Name, key = eventKey;
            GS.Later(1, () =>
            {
                var r = new TResponse();
                r.Init(new GSData(LocalServer.Handle(type, key, data)));
                if (callback != null) callback(r);
            });
        }
    }
}
