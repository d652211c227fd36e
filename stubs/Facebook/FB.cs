// Stands in for the Facebook SDK for Unity (Facebook.Unity). It initialises, nobody is ever logged in,
// and every login, graph call or app request answers its callback with the error "not available here".
// Init and login answer a little later, as the SDK does.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            // onHideUnity is never called here, while the SDK invokes it when Unity is hidden or
            // shown behind Facebook screens.
            Later.Run(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
        }

        public static void ActivateApp() { }

        public static void LogOut() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("FB login: not available here");
            Later.Run(() => { if (callback != null) callback(new Result()); });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB graph " + method + " " + query + ": not available here");
            // The callback runs before API returns. The SDK answers only after the graph request
            // finishes, so the order of code around this call can differ.
            if (callback != null) callback(new Result());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("FB app request \"" + message + "\": not available here");
            if (callback != null) callback(new Result());
        }

        class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
        {
            public string Error { get { return "not available here"; } }
            public bool Cancelled { get { return false; } }
            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
            public Texture2D Texture { get { return null; } }
        }
    }
}
