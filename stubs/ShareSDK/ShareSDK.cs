// Stands in for ShareSDK for Unity (cn.sharesdk.unity3d). There is no WeChat here: authorising, user info
// and sharing answer their handler with ResponseState.Fail a little later (as WeChat answers), never Success.
using System;
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Begin, Success, Fail, Cancel }

    public enum PlatformType { WeChat, WeChatMoments }

    public class ContentType
    {
        public const int Webpage = 4;
    }

    public class ShareContent
    {
        public readonly Hashtable fields = new Hashtable();
        public void SetTitle(string title) { fields["title"] = title; }
        public void SetComment(string comment) { fields["comment"] = comment; }
        public void SetImagePath(string path) { fields["imagePath"] = path; }
        public void SetUrl(string url) { fields["url"] = url; }
        public void SetShareType(int type) { fields["type"] = type; }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);

        public EventHandler authHandler;
        public EventHandler showUserHandler;
        public EventHandler shareHandler;
        int lastReqID;

        public void Authorize(PlatformType type) { Fail(() => authHandler, type, "authorize"); }

        /// <summary>
        /// Always a new empty table here, even after Authorize, whereas ShareSDK returns the
        /// authorisation data it holds for the platform.
        /// </summary>
        public Hashtable GetAuthInfo(PlatformType type) { return new Hashtable(); }

        public void GetUserInfo(PlatformType type) { Fail(() => showUserHandler, type, "user info"); }

        public void ShareContent(PlatformType type, ShareContent content)
        {
            Fail(() => shareHandler, type, "share \"" + content.fields["title"] + "\" " + content.fields["url"]);
        }

        /// <summary>
        /// Does nothing here, while ShareSDK removes the platform's authorisation.
        /// </summary>
        public void CancelAuthorize(PlatformType type) { }

        void Fail(Func<EventHandler> handler, PlatformType type, string what)
        {
            StartCoroutine(FailLater(++lastReqID, handler, type, what));
        }

        IEnumerator FailLater(int reqID, Func<EventHandler> handler, PlatformType type, string what)
        {
            yield return new WaitForSecondsRealtime(0.5f);
            Debug.Log("ShareSDK " + type + " " + what + ": not available here");
            EventHandler h = handler();
            if (h != null)
                h(reqID, ResponseState.Fail, type, new Hashtable { { "error_code", -1 }, { "error_msg", "not available here" } });
        }
    }
}
