/*
 * Connects the game to the GameSparks backend and the Facebook SDK, and wraps their requests for
 * friends, messages, lives, leaderboards, avatars and cloud saves. InitManager runs first: it
 * registers the push-message listener and starts the Facebook SDK, whose ready callback picks
 * either a Facebook-linked login or a device login. Both login paths end in ProcessLoginInfo,
 * which applies the server clock, ID number and avatar, may sync the save data by version number,
 * and then calls LoginCompleted. Most other calls are fire-and-forget LogEventRequests keyed by
 * event short codes, and several coroutines wait until the backend is available or authenticated
 * before sending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks;
using Facebook.Unity;
using Newtonsoft.Json;

/// <summary>
/// Has no state of its own beyond the two fields below. Coroutines run on the object returned by
/// Helper.GD(), and player data is read and written through Helper.SV().
/// </summary>
public class GameSparkManager
{

    /// <summary>
    /// Invoked by LoginCompleted at the end of every login attempt, successful or not. It is a
    /// multicast delegate, so handlers such as LoginAndAskFriend can subscribe for one login and
    /// then remove themselves.
    /// </summary>
    public System.Action facebookLoginCompleteAct;
    /// <summary>
    /// Read once in InitManager. When true, ProcessLoginInfo skips all cloud-save version checks
    /// and calls its completion action straight away.
    /// </summary>
    bool isCloseSave;
    

    public void InitManager()
    {

        // The remote flag is cached here, before any login can reach ProcessLoginInfo. Changes to
        // the remote setting after this call are not seen.
        isCloseSave = RemoteSettings.GetBool("svClose");

        // The listener is registered before the SDK init, so messages pushed during login are
        // passed to MessageListener.
        GameSparks.Api.Messages.ScriptMessage.Listener = MessageListener;
        // InitGameSparks runs as the init callback, so the login branch is chosen only once the
        // SDK has finished setting up.
        FB.Init(InitGameSparks);

    }
    

    public void InitGameSparks()
    {

        // With no network, no login is tried and LoginCompleted is called at once, so callers
        // waiting on the login delegate still continue.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {          
            if (FB.IsInitialized)
            {

                FB.ActivateApp();

                // If the SDK is ready and a Facebook session exists, the Facebook-linked login is
                // used. Otherwise a device login is used, unless the isWechatLogin flag is set; in
                // that case nothing is started here and LoginCompleted is not called.
                if (FB.IsLoggedIn)
                { //login fb game spark server                   
                    
                    Helper.GD().StartCoroutine(LogingGameSparkWithFaceBook());
                }
                else
                {
                    if (!Helper.SV().isWechatLogin)
                    {
                        Helper.GD().StartCoroutine(DeviceAuthentication_bttn());
                    }
                }
            }
            else
            {
                // If the SDK did not initialize, the flow falls back to device authentication.
                Helper.GD().StartCoroutine(DeviceAuthentication_bttn());
            }
        }
        else
        {
            LoginCompleted();
        }
    }

    public void DismissMessage(string messageId, System.Action sucessAct = null)
    {
        DismissMessageRequest req = new DismissMessageRequest();

        req.SetMessageId(messageId);

        // The success action runs only when the response has no errors. A failed dismiss gives no
        // signal to the caller.
        req.Send((res)=>{
            if (!res.HasErrors)
            {          
                if(sucessAct != null)
                {
                    sucessAct();
                }            
            }
        });
    }


   void LoginCompleted()
   {
       // The null check is needed because the delegate is empty until a handler subscribes.
       if(facebookLoginCompleteAct != null)
       {
           facebookLoginCompleteAct();
       }
   }

    public void DismissFriend(string messageId, string friendsUserId)
    {


        LogEventRequest req = new LogEventRequest();
        // The response is ignored, so the caller cannot tell whether the server accepted the
        // dismissal.
        req.SetEventKey("DismissFriendRequest")
        .SetEventAttribute("UserId", friendsUserId)
        .SetEventAttribute("MsgId", messageId)
        .Send((res) =>
        {


        });
    }

    public void AcceptFriendRequest(string userId)
    {
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("AcceptFriendRequest")
        .SetEventAttribute("UserId", userId)
        .Send((res) =>
        {

        });
    }

    /// <summary>
    /// Pushed messages are reshaped into the same three keys (data, messageId, summary) that
    /// StartRequestMessageList builds, so AddMessageData always gets one shape.
    /// </summary>
    public void MessageListener(ScriptMessage message)
    {

        Dictionary<string, object> m = new Dictionary<string, object>();
       
        m.Add("data", message.Data.BaseData);
        m.Add("messageId", message.MessageId);
        m.Add("summary", message.Summary);

        Helper.GD().AddMessageData(m);
    }

    public void GetMessageListRequest()
    {
        Helper.GD().StartCoroutine(StartRequestMessageList());
    }

    public IEnumerator StartRequestMessageList()
    {
       
        // The request is held back until the backend reports an authenticated player, because the
        // message list belongs to that player.
        yield return new WaitUntil(() => GS.Authenticated == true);
         
        var request = new ListMessageRequest();
        // The list is replaced before sending, so it is rebuilt from the server reply and not
        // appended to an older copy. If the request fails, the list stays empty.
        Helper.GD().messageList = new List<Dictionary<string, object>>();
        request.Send((res) =>
        {
            if (!res.HasErrors)
            {
                foreach (var response in res.MessageList)
                {
                    Dictionary<string, object> m = new Dictionary<string, object>();
                    // Entries without a data key are skipped. Only entries that have one are cast
                    // to GSData and added.
                    if (response.ContainsKey("data"))
                    {
                        m["data"] = ((GSData)response.BaseData["data"]).BaseData;
                        m["messageId"] = response.BaseData["messageId"];
                        m["summary"] = response.BaseData["summary"];
                        
                        Debug.Log(m["data"]);
                        Debug.Log(m["messageId"]);
                        Debug.Log(m["summary"]);
                        Helper.GD().AddMessageData(m);
                    }
                }
            }
        });
    }


    public void GetFriendsList(System.Action<List<Dictionary<string, object>>> sucessCalbak)
    {
        Helper.GD().StartCoroutine(StartRequestFriendsList(sucessCalbak));
    }

    public IEnumerator StartRequestFriendsList(System.Action<List<Dictionary<string, object>>> sucessCalbak)
    {

        // The friends event needs an authenticated player, so the coroutine waits for one first.
        yield return new WaitUntil(() => GS.Authenticated == true);
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("GetFriendsList")
        .Send((res) =>
        {

            if (!res.HasErrors)
            {
                // The script data is expected to hold friendsList as a list of dictionaries. The
                // loop casts each element, so a non-dictionary element would throw inside the
                // callback.
                List<object> friendsList = res.ScriptData.BaseData["friendsList"] as List<object>;

                List<Dictionary<string, object>> reaultList = new List<Dictionary<string, object>>();
                foreach (Dictionary<string, object> dict in friendsList)
                {
                    reaultList.Add(dict);
                }

                if (sucessCalbak != null)
                {
                    // The callback fires only on a reply without errors. On failure the caller
                    // receives nothing.
                    sucessCalbak(reaultList);
                }

            }
        });
    }
    

    public void GetSuggestFriendsList(System.Action<List<object>> sucessCalbak)
    {
        Helper.GD().StartCoroutine(StartRequestSuggestFriendsList(sucessCalbak));
    }

    public IEnumerator StartRequestSuggestFriendsList(System.Action<List<object>> sucessCalbak)
    {

        yield return new WaitUntil(() => GS.Authenticated == true);
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("GetSuggestFriends")
        .Send((res) =>
        {

            if (!res.HasErrors)
            {
                // The suggest list is passed on as raw objects, unlike the friends list, which is
                // cast element by element.
                List<object> friendsList = res.ScriptData.BaseData["suggestList"] as List<object>;              

                if (sucessCalbak != null)
                {
                    sucessCalbak(friendsList);
                }
            }
        });
    }

    public void UploadSaveDataToGS()
    {
        Debug.Log("UploadSaveDataToGS");
        
        // The whole object from Helper.SV() is serialized to JSON and encrypted with Crypt. The
        // version number is sent next to it as plain data, so the server can compare versions
        // without decrypting.
        string saveDataJson =JsonConvert.SerializeObject(Helper.SV());
        string encryptSaveData = Crypt.Encrypt(saveDataJson);

        LogEventRequest req = new LogEventRequest();
         req.SetEventKey("UpdateSavData")
        .SetEventAttribute("SavData", encryptSaveData)
        .SetEventAttribute("DataVersion", Helper.SV().dataVersion)
        .Send((response) =>
        {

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

    public void FacebookConnect_bttn()
    {
        Debug.Log("Connecting Facebook With GameSparks...");

        // The SDK is initialized on demand, so this entry point also works if InitManager's
        // FB.Init has not completed.
        if (!FB.IsInitialized)
        {
            FB.Init(ConnectFacebookToGameSparks);
        }
        else
        {
            ConnectFacebookToGameSparks();
        }

    }
    
    
    public void ChangeDisplayName(string name)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Skipped when offline; the response is ignored.
            new ChangeUserDetailsRequest().SetDisplayName(name).Send((auth_response) =>
            {

            });
        }
    }

     public void ChangeAvatarID(int avatar)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
             // Send(null) passes no response handler, so the result is never checked.
             new LogEventRequest().SetEventKey("UpdateAvatarID").SetEventAttribute("AvatarID", avatar).Send(null);
        }
    }

    public void AskFacebookFriendLife()
    {

        //game request
         if (FB.IsLoggedIn)
        {
             // When a Facebook session exists, the request dialog opens at once and
             // AppRequestCallback only logs the result.
             FB.AppRequest(
            "i'm out of lives, could you please send me one?",
            null,
            null,
            null,
            null,
            "#@!", "Use \"Search more friends\"", AppRequestCallback);
        }
        else
        {
            // The handler is attached before the connect flow starts, so it runs when
            // LoginCompleted fires at the end of that flow.
            facebookLoginCompleteAct += LoginAndAskFriend;
             FacebookConnect_bttn();
        }
    }

    void LoginAndAskFriend()
    {
        // The handler removes itself first, so it fires only once. It retries the ask only when
        // login really succeeded, which stops a failed login from reopening the connect flow in a
        // loop.
        facebookLoginCompleteAct -= LoginAndAskFriend;

        if (FB.IsLoggedIn)
        {
            AskFacebookFriendLife();
        }
    }

    public void SendLifeToFacebookFriends(List<string> userIDList, System.Action<IAppRequestResult> callbackAct)
    {

        //game request
         FB.AppRequest(
        "Here's a life! Have a great day!",
        userIDList,
        null,
        null,
        null,
        "*&^", "Give a life to your friends! it's free!", result =>
        {
            // The callback is invoked without a null check, so callers must always pass one.
            callbackAct(result);
        });
    }


    public void SendLifeToFriend(string friendId)
    {
        
        LogEventRequest req = new LogEventRequest();
         req.SetEventKey("SendLifeRequest").SetEventAttribute("UserId", friendId)
         .Send((res) =>
         {
         });

    }

    public void ReadAllRequest(System.Action<IGraphResult> callbackAct)
    {

        // The current session's token is appended as a query parameter to the Graph request for
        // the player's app requests. This needs an active Facebook session.
        string access_token = AccessToken.CurrentAccessToken.TokenString;
        FB.API("/me/apprequests" + "?access_token=" + access_token, HttpMethod.GET, (result) =>
        {

            callbackAct(result);
        });
    }

    public void DeleteRequest(string requestID, System.Action<IGraphResult> callbackAct)
    {

        // The request ID alone is the Graph path, and DELETE removes that request. The callback is
        // optional here.
        FB.API("/" + requestID, HttpMethod.DELETE, (result) =>
        {
            if (callbackAct != null)
            {
                callbackAct(result);
            }
            
        });
    }

    void AppRequestCallback(IAppRequestResult result)
    {
        Debug.Log(result.ResultDictionary);
    }

     void AppInviteCallback(IAppInviteResult result)
    {
        // Checks whether the invite result dictionary has a "to" entry and logs it.
        if(result.ResultDictionary.ContainsKey("to"))
        {
            Debug.Log("Had to");
        }
        Debug.Log(result.ResultDictionary);
    }


    public IEnumerator DeviceAuthentication_bttn()
    {
        Debug.Log("DeviceAuthentication_bttn");
        // Waits until the backend connection is available; authentication is not required yet,
        // because this request performs it.
        yield return new WaitUntil(() => GS.Available == true);

        Debug.Log("Attempting Device Authentication...");
        new DeviceAuthenticationRequest().Send((auth_response) =>
        {

            if (!auth_response.HasErrors)
            {
                Debug.Log("device authentication completed");

                // If the stored local name contains Helper.AvatarIDSeparator, it is split into a
                // plain name and an avatar ID. The name is kept locally and the avatar ID is sent
                // to the server when it is not empty; int.Parse throws if that part is not
                // numeric.
                if (Helper.SV().playLocalName.Contains(Helper.AvatarIDSeparator))
                {
                    string localStr = Helper.GD().GetPlayerRealLocalName(Helper.SV().playLocalName);
                    string avatarStr = Helper.GD().GetPlayerRealLocalAvatarID(Helper.SV().playLocalName);

                    Helper.SV().playLocalName = localStr;

                    if (avatarStr.Length > 0)
                    {
                        ChangeAvatarID(int.Parse(avatarStr));
                    }
                }

                // The server-side number is stored before the default-name check below, because
                // the generated name uses it.
                if(auth_response.ScriptData.ContainsKey("IdNumber"))
                {
                    Helper.SV().userIdNumber = (int)auth_response.ScriptData.GetInt("IdNumber");
                }

                // A player still named exactly "Player" gets a unique default. For example, with
                // userIdNumber 42 the name becomes "Player42".
                if(string.Equals(Helper.SV().playLocalName, "Player"))
                {
                    Helper.SV().playLocalName = "Player" + Helper.SV().userIdNumber;
                }

                // The display name is pushed only when the local name differs from the one the
                // server returned, which avoids a redundant update on each login.
                if (!string.Equals(Helper.SV().playLocalName, auth_response.DisplayName))
                {
                    ChangeDisplayName(Helper.SV().playLocalName);
                }
                // isSaveToNet is false here, so a device login never runs the cloud-save version
                // comparison.
                ProcessLoginInfo(auth_response, false, ()=>{
                    
                    LoginCompleted();
                });                

            }
            else
            {               
                // LoginCompleted is called on failure too, so waiting callers are always released.
                LoginCompleted();
                Debug.LogWarning(auth_response.Errors.JSON);  
            }
        });
    }

    /// <summary>
    /// Sends the level number and the star total from Helper.GetPlayerTotalStarsNumber() to the
    /// TotalLV event.
    /// </summary>
    public void UploadTotalLevelLeaderboard(int lvNum, System.Action<LogEventResponse> callbackAct)
    {

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("TotalLV")
        .SetEventAttribute("LVNumber", lvNum)
        .SetEventAttribute("totalStars", Helper.GetPlayerTotalStarsNumber())
        .Send((response) =>
        {

            // The caller's callback runs before the result is logged, and it runs whether or not
            // the response has errors, so the caller must check HasErrors itself.
            if(callbackAct != null)
            {
                callbackAct(response);
            }

            if (!response.HasErrors)
            {
                Debug.Log("Level leaderboard comited");
            }
            else
            {
                Debug.Log("Level leaderboard comited faild");
            }
        });      
    }

    /// <summary>
    /// Sends the score and level to the per-level score event and only logs the outcome.
    /// </summary>
    public void UploadCurrentLevelLeaderboard(int Lv, int score)
    {

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("CurrentLvScoreEvent")
                .SetEventAttribute("Score", score)
                .SetEventAttribute("Level", Lv)
                .Send((response) =>
                 {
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




    /// <summary>
    /// Invokes the action with the response only when an action was given.
    /// </summary>
    void CheckActionAndRun(AuthenticationResponse response, System.Action<AuthenticationResponse> act)
    {
        if (act != null)
        {
            act(response);
        }
    }


    void ConnectFacebookToGameSparks()
    {

        // ActivateApp is called on each connect so the SDK records the app activation.
        FB.ActivateApp();

        if (!FB.IsLoggedIn)
        {
            // Read permissions asked for: public profile, email and the friend list. The friend
            // permission is what the friend and leaderboard calls rely on.
            List<string> permissions = new List<string>();

            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions,
            result =>
            {
                if (FB.IsLoggedIn)
                {
                    // A successful Facebook login clears the WeChat flag, so InitGameSparks takes
                    // the Facebook path on later launches.
                    Helper.SV().isWechatLogin = false;
                    // The first name is fetched before connecting to the backend, so
                    // LogingGameSparkWithFaceBook can compare it with the server display name. If
                    // this query fails, neither the connect coroutine nor LoginCompleted runs.
                    FB.API("/me?fields=first_name", HttpMethod.GET, nameResult =>
                   {
                       if (nameResult.Error == null)
                       {
                           Debug.Log(nameResult.ResultDictionary);
                           Helper.SV().playerFacebookName = nameResult.ResultDictionary["first_name"].ToString();

                           Debug.Log("playerFacebookName : " + Helper.SV().playerFacebookName);
                           
                           Helper.GD().StartCoroutine(LogingGameSparkWithFaceBook());
                       }
                   });
                }
                else
                {
                    // A cancelled or failed login still calls LoginCompleted. With
                    // AskFacebookFriendLife this removes LoginAndAskFriend without retrying.
                    LoginCompleted();
                    Debug.Log("loging failed");
                    Debug.Log(result.Error);              
                }
            });

        }
        else
        {
            Debug.Log("facebook already loging");

            // An existing session skips the permission dialog and goes straight to the backend
            // connect.
            Helper.GD().StartCoroutine(LogingGameSparkWithFaceBook());
        }
    }

    /// <summary>
    /// Applies the server clock, ID number and avatar, then may sync save data, and always ends by
    /// calling completeAct exactly once on each branch.
    /// </summary>
    public void ProcessLoginInfo(AuthenticationResponse response, bool isSaveToNet, System.Action completeAct)
    {
        Helper.SV().userID = response.UserId;

        if(response.ScriptData.ContainsKey("Time"))
        {
            // The server time drives the daily reset in GameServiceTimeWork.
            GameServiceTimeWork((double)response.ScriptData.GetDouble("Time"));
        }

        if(response.ScriptData.ContainsKey("IdNumber"))
        {
            Helper.SV().userIdNumber = (int)response.ScriptData.GetInt("IdNumber");
            
        }

        if(response.ScriptData.ContainsKey("AvatarId"))
        {
            int avatarID = (int)response.ScriptData.GetInt("AvatarId");
            // The local avatar wins: when the server's value differs, the local one is pushed up
            // and the local value is not overwritten.
            if (avatarID != Helper.SV().avatarID)
            {
                ChangeAvatarID(Helper.SV().avatarID);
            }
        }
        else
        {
            // With no avatar on the server, the local one is sent through Helper.GS() so the
            // server gets a value.
            Helper.GS().ChangeAvatarID(Helper.SV().avatarID);
        }

        if (!isCloseSave)
        {
            if (isSaveToNet)
            {
                // The server's version number is compared with the local one, so the higher number
                // decides which side wins. For example, server 3 and local 5 uploads; server 5 and
                // local 3 downloads; equal numbers do nothing.
                int version = (int)response.ScriptData.GetInt("dataVersion");
                Debug.Log("dataVersion : " + version + "Helper.SV().dataVersion : " + Helper.SV().dataVersion);

                if (version < Helper.SV().dataVersion)
                {
                    // completeAct runs right after the upload is sent, without waiting for the
                    // server to confirm it.
                    UploadSaveDataToGS();
                    completeAct();

                }
                else if (version > Helper.SV().dataVersion)
                {
                    
                    // completeAct waits for the download. Time is applied again afterwards because
                    // the downloaded data may replace the object whose day counter was just
                    // updated.
                    SaveDataNetWork( ()=>{

                        if (response.ScriptData.ContainsKey("Time"))
                        {
                            GameServiceTimeWork((double)response.ScriptData.GetDouble("Time"));
                        }
                        
                        completeAct();         

                    });

                }
                else
                {
                    completeAct();        
                }
            }
            else
            {
                completeAct();
            }
        }
        else
        {
            completeAct();     
        }
    }

    IEnumerator LogingGameSparkWithFaceBook()
    {
        // Waits for the backend connection before linking the Facebook token.
        yield return new WaitUntil(() => GS.Available == true);

        // SyncDisplayName copies the Facebook name to the player, and SwitchIfPossible lets the
        // request move to the account already linked to this Facebook user.
        new FacebookConnectRequest()
        .SetAccessToken(AccessToken.CurrentAccessToken.TokenString).SetSyncDisplayName(true).SetSwitchIfPossible(true).Send((response) =>
        {

            if (!response.HasErrors)
            {

                // A stored Facebook first name that is not empty and differs from the server
                // display name replaces it.
                if(!string.Equals(Helper.SV().playerFacebookName, string.Empty) && !string.Equals(Helper.SV().playerFacebookName, response.DisplayName))
                {
                    ChangeDisplayName(Helper.SV().playerFacebookName);
                }
                // The Facebook user ID of the current session is stored locally.
                Helper.SV().localFid = AccessToken.CurrentAccessToken.UserId;                

                // isSaveToNet is true, so Facebook logins run the cloud-save version sync.
                ProcessLoginInfo(response, true, ()=>{                    
                    LoginCompleted();
                });                

            }
            else
            {
                LoginCompleted();
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public void SaveDataNetWork(System.Action completeAct)
    {      
        Debug.Log("SaveDataNetWork");
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("GetSaveData")
        .Send((res) =>
        {
            
            // Only ArgumentNullException is caught. Other exceptions from decrypting or
            // deserializing would escape the callback before completeAct runs.
            try
            {
                if (res.ScriptData != null && res.ScriptData.ContainsKey("SavData"))
                {
                    string decryptedDataString = Crypt.Decrypt(res.ScriptData.GetString("SavData"));
                    GameSaveData saveData = JsonConvert.DeserializeObject<GameSaveData>(decryptedDataString);

                    // The downloaded data replaces the local data only when its version is higher.
                    // It keeps the local localTime, so the day counter is not taken from the
                    // cloud.
                    if (saveData.dataVersion > Helper.GD().GameSaveData.dataVersion)
                    {
                        saveData.localTime = Helper.GD().GameSaveData.localTime;
                        Helper.GD().GameSaveData = saveData;

                        // The uid is stored encrypted in PlayerPrefs, and isJumpToGamePlay is
                        // cleared.
                        PlayerPrefs.SetString("uid5", Crypt.Encrypt(Helper.GD().GameSaveData.uid));
                        Helper.GD().isJumpToGamePlay = false;
                    }
                }
            }
            catch (System.ArgumentNullException e)
            {
                Debug.Log(e.Message);

            }

            // Runs on every path that reaches it, including a reply with errors or without
            // SavData, so ProcessLoginInfo still completes.
            if (completeAct != null)
            {
                completeAct();
            }
        });

    }


    public void GameServiceTimeWork(double serviceTime)
    {

        // The seconds become ticks counted from DateTime's zero value, are converted to local
        // time, and are turned into whole days since that same zero value.
        var t = System.TimeSpan.FromSeconds(serviceTime);
        var d = new System.DateTime(t.Ticks).ToLocalTime();
        uint currentDays = (uint)(d - new System.DateTime()).TotalDays;
        
        // A new day is detected when the day count has moved past the stored one. Ignoring the
        // time-zone shift: stored 100 and a time of 8,753,920 seconds (about 101.3 days) gives
        // currentDays 101, and 101 is at most 101, so the daily state resets.
        if ((Helper.SV().localTime + 1) <= currentDays)
        {
            // 換日了
            Debug.Log("change");
            // Storing the new day stops a second call on the same day from resetting again. The
            // send and receive records for lives, the spin wheel and the share flag are reset once
            // per day.
            Helper.SV().localTime = currentDays;
            Helper.SV().friendLifeSendRecordDic = new Dictionary<string, bool>();
            Helper.SV().friendLifeReceiveRecordDic = new Dictionary<string, bool>();
            Helper.GD().isSpinWheelEnable = true;
            Helper.SV().isSharePlayOnClose = false;

        }
        else
        {
            Debug.Log("no change");
        }

     
    }

    public void GetFacebookAvatarSPByFID(System.Action<Sprite> callbackAct, string fid, bool isRetry = false)
    {
         
        Helper.GD().StartCoroutine(GetFacebookAvatarSPByFIDDelay(callbackAct, fid, isRetry));       
    }

    IEnumerator GetFacebookAvatarSPByFIDDelay(System.Action<Sprite> callbackAct, string fbid, bool isRetry = false)
    {
        // Graph calls need the SDK, so the coroutine waits until it is initialized.
        yield return new WaitUntil(()=>FB.IsInitialized == true);

        Sprite sp = null;
              
        // An empty ID, which GetFacebookAvatarSP passes when logged out, makes the coroutine end
        // without calling the callback.
        if(!string.Equals(fbid, string.Empty))
        {  
            if(Helper.GD().avatarSpCacheDic.ContainsKey(fbid))
            {
                // On a cache hit the callback runs at once and no request is made.
                callbackAct(Helper.GD().avatarSpCacheDic[fbid]);
            }
            else
            {       
                FB.API(fbid + "/picture?width=150&height=150", HttpMethod.GET, result =>
                {
                    if (result.Error == null)
                    {

                        // The 150 by 150 picture becomes a sprite covering the whole texture with
                        // a centred pivot. It is cached after the callback, so later requests for
                        // the same ID are served from the cache.
                        sp = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(.5f, .5f));
                        //图片显示
                        callbackAct(sp);
                        Helper.GD().avatarSpCacheDic[fbid] = sp;
                    }
                    else
                    {
                        Debug.Log(result.Error);

                        // A failed fetch is retried once, passing isRetry true. A second failure
                        // only logs.
                        if (!isRetry)
                        {
                            GetFacebookAvatarSPByFID(callbackAct, fbid, true);
                        }
                    }
                });
            }
        }
    }

    public void GetFacebookAvatarSP(System.Action<Sprite> callbackAct)
    {

        string fid = string.Empty;
        // Without a session the ID stays empty, so no picture is requested.
        if(FB.IsLoggedIn)
        {
           fid = AccessToken.CurrentAccessToken.UserId;
        }

        GetFacebookAvatarSPByFID(callbackAct, fid);      
    }

    public void GetFacebookTotalLeaderboard(System.Action<LeaderboardDataResponse> callbackFunction)
    {

        // Requests the first 20 entries of the social TotalLevel leaderboard; the response is
        // handed over unchecked.
        SocialLeaderboardDataRequest request = new SocialLeaderboardDataRequest().SetLeaderboardShortCode("TotalLevel")
        .SetEntryCount(20);
        request.Send((response) =>
        {
            callbackFunction(response);
        });
    }

    /// <summary>
    /// The server event receives the leaderboard short code and an iteration count. The callback
    /// fires only on a reply without errors that contains leaderboardData.
    /// </summary>
    public void GetAroundValueLeaderboardRequest(string shortCode, int numIteration, System.Action<List<object>> callbackFunction)
    {

        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("AroundValue");
        req.SetEventAttribute("lbShortCode", shortCode);
        req.SetEventAttribute("numIterations", numIteration);

        req.Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log(response.ScriptData);

                if (response.ScriptData != null && response.ScriptData.ContainsKey("leaderboardData"))
                {
                    List<object> leaderboardData = response.ScriptData.BaseData["leaderboardData"] as List<object>;

                    callbackFunction(leaderboardData);

                }
            }
            else
            {
                Debug.Log(response.Errors.BaseData["error"]);
                Debug.Log("GetAroundValueLeaderboardRequest Error");
            }
        });


    }


    public void GetCurrentLevelLeaderboard(int currentLevel, System.Action<List<Dictionary<string, object>>> callbackFunction)
    {

        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("GetCurrentLevelLeaderboard");
        req.SetEventAttribute("currentLevel", currentLevel);

        req.Send((response) =>
        {
            if (!response.HasErrors)
            {
                if (response.ScriptData != null && response.ScriptData.ContainsKey("leaderboardData"))
                {
                    List<object> leaderboardData = response.ScriptData.BaseData["leaderboardData"] as List<object>;

                    List<Dictionary<string, object>> resultList = new List<Dictionary<string, object>>();
                    // Each entry is cast to a dictionary, so the callback gets a typed list. A
                    // reply without leaderboardData gives no callback at all.
                    foreach (Dictionary<string, object> dict in leaderboardData)
                    {
                        resultList.Add(dict);
                    }

                    callbackFunction(resultList);

                }
            }
            else
            {
                Debug.Log(response.Errors.BaseData["message"]);
            }
        });
    }


    public void AddFriendRequst(string uid)
    {

        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("AddFriendsRequest").SetEventAttribute("userId", uid)
        .Send((res) =>
        {   
        });
    }

    public void DeleteFriendRequest(string uid)
    {
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("DeleteFriendRequest").SetEventAttribute("UserId", uid)
        .Send((res) =>
        {

        });
    }

    /// <summary>
    /// The result is cast directly, so a SearchResult value that is not a list throws inside the
    /// callback.
    /// </summary>
    public void SearchUserByIdNumber(int idNumber, System.Action<List<object>> callbak)
    {
        LogEventRequest req = new LogEventRequest();
        req.SetEventKey("SearchFriendRequest");
        req.SetEventAttribute("UserIdNumber", idNumber);

        req.Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log(response.ScriptData);

                if (response.ScriptData != null && response.ScriptData.ContainsKey("SearchResult"))
                {
                    List<object> searchResult = (List<object>)response.ScriptData.BaseData["SearchResult"];

                    callbak(searchResult);

                }
            }
            else
            {
                Debug.Log("GetAroundValueLeaderboardRequest Error");
            }
        });

       
    }


    public void RefreshTimeOnline()
    {
        LogEventRequest req = new LogEventRequest();
        // Asks the server for its current time and runs the same daily-reset check as login, so a
        // day change is detected without logging in again.
        req.SetEventKey("GetTime")
        .Send((res) =>
        {
            if (!res.HasErrors)
            {
                if (res.ScriptData.ContainsKey("Time"))
                {
                    double currentServiceTime = (double)res.ScriptData.GetDouble("Time");
                    GameServiceTimeWork(currentServiceTime);
                }
            }
        });
    }

    public void GetCurrentPlayerLeaderboardInfo(System.Action<LeaderboardsEntriesResponse> callbackFunction)
    {


        // Requests the player's social entries for the TotalLevel board only.
        List<string> leaderboards = new List<string>();
        leaderboards.Add("TotalLevel");
        new LeaderboardsEntriesRequest().SetSocial(true)
                .SetLeaderboards(leaderboards)
                .Send((response) =>
                {
                    callbackFunction(response);
                });
    }

    public void GetAroudMeLeaderBoardRequest(System.Action<GameSparks.Core.GSTypedResponse> callbackFunction)
    {
                string lbShortCode = "TotalLevel";
                // Requests 20 TotalLevel entries around the current player.
                new AroundMeLeaderboardRequest()
                .SetLeaderboardShortCode(lbShortCode)
                .SetEntryCount(20)
                .Send((response) => {
                        callbackFunction(response);
                });

    }

    public void GetCurrentLevelLeaderboard(int levelNum, System.Action<GameSparks.Core.GSTypedResponse> callbackFunction )
    {
   
    }
    
	public void GetFBCurrentLevelLeaderboard(int levelNum, System.Action<LeaderboardDataResponse> callbackFunction)
    {
         // The short code is built from the level number; level 7 gives
         // "CurrentLevelScoreL.Level.7". Without a Facebook session nothing is sent and the
         // callback never runs.
         string shortCode = "CurrentLevelScoreL.Level." + levelNum;
        if (FB.IsLoggedIn)
        {
            new SocialLeaderboardDataRequest()
            .SetLeaderboardShortCode(shortCode)
            .SetEntryCount(5).Send((response) =>
             {
                 callbackFunction(response);
             });
        }
    }

    public void FacebookLogOut()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                // GS.Reset runs right after the Facebook logout, clearing the backend session that
                // was linked to that account.
                FB.LogOut();
                GameSparks.Core.GS.Reset();
            }
        }

    }
}
