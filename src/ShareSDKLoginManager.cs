/*
 * Signs a player in with WeChat through ShareSDK and then into GameSparks, using the WeChat open
 * ID as the GameSparks user name; it also downloads avatars and shares posts to WeChat Moments.
 * WechatAuth starts the chain. The authorization result stores the open ID, and WechatLogin then
 * registers (first time) or authenticates. A first successful login fetches the WeChat profile to
 * set the display name and avatar URL. The isWechatLogin and wechatOpenId values on Helper.SV()
 * carry state between these steps. LoginCompleted fires wechatLoginCompleteAct to report that the
 * flow has ended.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using System.Text;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using System.IO;
using GameSparks.Api.Responses;

public class ShareSDKLoginManager
{
    /// <summary>
    /// Cached ShareSDK component, filled on first use by ssdk().
    /// </summary>
    private ShareSDK _ssdk;

    /// <summary>
    /// Invoked by LoginCompleted; when null, nothing is notified.
    /// </summary>
    public Action wechatLoginCompleteAct;

    public const string ICON_IMG_URL = "https://mmbiz.qlogo.cn/mmbiz_png/xUpRALmrZEPP3FwkG5NSxwY3f0MuAtyozlB2xgib4nMz44BFCJksXBaQS860YHUK06sgJdErhX7gkWVl1bQHKtQ/0?wx_fmt=png";

    public void Init()
    {
        // When offline the flow ends at once so listeners are not left waiting. When online, only
        // a player already flagged as WeChat-logged-in is logged back in, and otherwise no
        // callback fires from here.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if(Helper.SV().isWechatLogin)
            {
                WechatLogin();
            }
        }
        else
        {
            LoginCompleted();
        }
        
    }

    public void WechatAuth()
    {
        // The handler is set before Authorize so this request's result reaches AuthResultHandler.
        ssdk().authHandler = new ShareSDK.EventHandler(AuthResultHandler);
        ssdk().Authorize(PlatformType.WeChat);
    }

    public void WechatLogin()
    {
        // A player not yet flagged as logged in is registered first; the registration callback
        // then continues into the same login coroutine.
        if (!Helper.SV().isWechatLogin)
        {
            Helper.GD().StartCoroutine(RegistrateGameSparkWithWechat(Helper.SV().wechatOpenId));
        }
        else
        {
            Helper.GD().StartCoroutine(LogingGameSparkWithWechat(Helper.SV().wechatOpenId));
        }
    }

    public void LoginCompleted()
    {
        if(wechatLoginCompleteAct != null)
        {
            wechatLoginCompleteAct();
        }
    }

    /// <summary>
    /// On success the WeChat user ID becomes the stored open ID and login continues; fail and
    /// cancel end the flow through LoginCompleted.
    /// </summary>
    private void AuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            Debug.Log("authorize success !");

            Hashtable userInfo = ssdk().GetAuthInfo(PlatformType.WeChat);
            string openId = string.Empty;
            openId = userInfo["userID"].ToString();
            Helper.SV().wechatOpenId = openId;
            WechatLogin();
        }
        else if (state == ResponseState.Fail)
        {
            LoginCompleted();
            Debug.Log("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            LoginCompleted();
            Debug.Log("cancel !");
        }
    }

    /// <summary>
    /// Runs only after a first GameSparks login. Success stores the nickname and avatar URL, marks
    /// the player as WeChat-logged-in, logs Facebook out and renames the player. Every outcome ends
    /// with LoginCompleted.
    /// </summary>
    private void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            string headimgurl = result["headimgurl"].ToString();
            UploadWechatImgURL(headimgurl);
            string wechatName = result["nickname"].ToString();
            Helper.SV().isWechatLogin = true;
            Helper.GS().FacebookLogOut();
            Helper.SV().wechatName = wechatName;
            Helper.SV().wechatImgURL = headimgurl;
            Helper.GS().ChangeDisplayName(wechatName);
        }
        else if (state == ResponseState.Fail)
        {
            Debug.Log("fail! error code = " + result["error_code"] + "; error msg = " + result["error_msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            Debug.Log("cancel !");
        }

        LoginCompleted();
    }

    /// <summary>
    /// Looks up the ShareSDK component on Helper.GD()'s GameObject on first use and reuses it
    /// afterward.
    /// </summary>
    public ShareSDK ssdk()
    {
        if (_ssdk == null)
        {
            _ssdk = Helper.GD().gameObject.GetComponent<ShareSDK>();
        }
        return _ssdk;
    }

    /// <summary>
    /// Sends the avatar URL as attribute wechatImg of event UpdateWechatImg; the result is only
    /// logged.
    /// </summary>
    public void UploadWechatImgURL(string wechatImgURL)
    {
        new LogEventRequest().SetEventKey("UpdateWechatImg").SetEventAttribute("wechatImg", wechatImgURL).Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Player Saved To GameSparks...");
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
            }
        });
    }

    IEnumerator RegistrateGameSparkWithWechat(string openId)
    {
        // Both GameSparks coroutines wait for GS.Available before building their request.
        yield return new WaitUntil(() => GS.Available == true);
        RegistrationRequest request = new RegistrationRequest();
        request.SetPassword("YOUR_ACCOUNT_PASSWORD");
        request.SetUserName(openId);
        request.SetDisplayName("wechat player");
        // The response is not checked: on success or error the login coroutine runs next, using
        // the stored open ID rather than the openId parameter.
        request.Send((response) => { Helper.GD().StartCoroutine(LogingGameSparkWithWechat(Helper.SV().wechatOpenId)); });
    }

    IEnumerator LogingGameSparkWithWechat(string openId)
    {
        yield return new WaitUntil(() => GS.Available == true);
        AuthenticationRequest request = new AuthenticationRequest();
        request.SetPassword("YOUR_ACCOUNT_PASSWORD");
        request.SetUserName(openId);
        request.Send((response) => {
            if (!response.HasErrors)
            {
                
                    Helper.GS().ProcessLoginInfo(response, true, () => {
                        // isWechatLogin is still false here only on the first login, so only then
                        // is the leaderboard uploaded and the WeChat profile requested. In that
                        // case LoginCompleted is left to OnGetUserInfoResultHandler.
                        if (!Helper.SV().isWechatLogin)
                        {
                          
                                Helper.GS().UploadTotalLevelLeaderboard(Helper.GetPlayerLevelProgress(), null);
                                ssdk().showUserHandler = new ShareSDK.EventHandler(OnGetUserInfoResultHandler);
                                ssdk().GetUserInfo(PlatformType.WeChat);
                            
                        }
                        else
                        {
                            LoginCompleted();
                        }
                    });
                
            }
            else
            {
                // Any authentication error logs the message and ends the flow.
                Debug.Log(response.Errors.BaseData["message"]);
                LoginCompleted();
            }
        });
    }

    public void GetWechatAvatarSP(Action<Sprite> callbackAct, string url)
    {
        Helper.GD().StartCoroutine(DownloadWechatImg(callbackAct, url));
    }

    IEnumerator DownloadWechatImg(Action<Sprite> callbackAct, string url)
    {
        if (url.Contains("http"))
        {
            url = url.Replace("http:", "https:");
            WWW www = new WWW(url);
            yield return www;
            if (www.texture != null)
            {
                // The sprite covers the whole texture, with its pivot at the centre.
                Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                callbackAct(sprite);
            }
        }
    }

    /// <summary>
    /// Builds a webpage share whose title includes the app name and the player's userIdNumber, then
    /// posts it to WeChat Moments; callbak receives true only on a successful share.
    /// </summary>
    public void ShareCoinShopWechatMoment(Action<bool> callbak)
    {
        var content = new ShareContent();
        string textStr = "我正在玩【" + Helper.GetAppName() + "】" + ",ID号是: " + Helper.SV().userIdNumber + ",快来成为我的好友,一起闯关吧!";
        content.SetTitle(textStr);
        content.SetComment(string.Empty);
       
        // The share icon PNG is written from shareIconSp once and reused on later shares while the
        // file exists.
        if (!System.IO.File.Exists(Helper.GetShareIconPath()))
        {
            byte[] bytes = Helper.GD().shareIconSp.texture.EncodeToPNG();
            File.WriteAllBytes(Helper.GetShareIconPath(), bytes);
        }

        content.SetImagePath(Helper.GetShareIconPath());
        // The link comes from the RemoteSettings key shareURL, falling back to the given default.
        string url = RemoteSettings.GetString("shareURL", "http://game.example/ball.html");
        content.SetUrl(url);
        content.SetShareType(ContentType.Webpage);

        // Only one callback is kept in shareCallBak, so starting a second share before the first
        // result arrives replaces the first callback.
        ssdk().shareHandler += new ShareSDK.EventHandler(ShareResultHandler);
        shareCallBak = callbak;
        ssdk().ShareContent(PlatformType.WeChatMoments, content);
    }

    /// <summary>
    /// Same flow as ShareCoinShopWechatMoment, with a title naming the level number and score.
    /// </summary>
    public void ShareLevelCompleteWechatMoment(Action<bool> callbak, int levelNum, int score)
    {
        var content = new ShareContent();
        string textStr = "第" + levelNum + "关顺利通过!拿到了" + score + "分，快来挑战我！";
        content.SetTitle(textStr);
        content.SetComment(string.Empty);

        if (!System.IO.File.Exists(Helper.GetShareIconPath()))
        {
            byte[] bytes = Helper.GD().shareIconSp.texture.EncodeToPNG();
            File.WriteAllBytes(Helper.GetShareIconPath(), bytes);
        }

        content.SetImagePath(Helper.GetShareIconPath());
        string url = RemoteSettings.GetString("shareURL", "http://game.example/ball.html");
        content.SetUrl(url);
        content.SetShareType(ContentType.Webpage);

        ssdk().shareHandler += new ShareSDK.EventHandler(ShareResultHandler);
        shareCallBak = callbak;
        ssdk().ShareContent(PlatformType.WeChatMoments, content);
    }

    private void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // Delegates compare by target and method, so this new instance removes the one added
        // before sharing; each share attempt therefore yields one handler call.
        ssdk().shareHandler -= new ShareSDK.EventHandler(ShareResultHandler);
        bool isSuccess = false;
        if (state == ResponseState.Success)
        {
            isSuccess = true;
        }

        // Cleared after the call so a later stray result cannot invoke it again.
        if (shareCallBak != null)
        {
            shareCallBak(isSuccess);
            shareCallBak = null;
        }
    }

    /// <summary>
    /// Pending share callback, set just before ShareContent and consumed by ShareResultHandler.
    /// </summary>
    public Action<bool> shareCallBak;

    /// <summary>
    /// Clearing the flag makes the next WechatLogin register again before logging in.
    /// </summary>
    public void WechatLogOut()
    {
        Helper.SV().isWechatLogin = false;
        ssdk().CancelAuthorize(PlatformType.WeChat);
    }
}
