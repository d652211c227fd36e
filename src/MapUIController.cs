/*
 * Runs the level-map screen's UI. Once the global game data exists, it subscribes to events for
 * lives, coins, messages, logins, level reach and selection, and panel-show commands, then
 * refreshes labels and opens panels as those events fire. Start launches InitDelay, which wires
 * the handlers, applies device-specific layout and starts two coroutines; both wait for the level
 * map before scrolling to the current level and placing friend avatars. OnDisable removes each
 * handler InitDelay adds. Map clicks are switched off while a popup or auto-walk is in progress
 * and switched back on afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using Ricimi;
using System.Collections;
using System.Collections.Generic;


public class MapUIController : MonoBehaviour
{
    public LevelSelectedPopup levelSelectedPopup;
    public Text lifeTx;
    public Text lifeTimeTx;
    public MessagePanel msgPanel;
    public GameObject msgBtn;
    public BallonAvatarCell avatarCell;
    public LevelsMap levelsMap;
    public GameObject buyLivesPanel;
    public Text coinTx;
    public BoosterShop boosterShop;
    public BuyCoinShopPanel buyCoinShopPanel;
    /// <summary>
    /// Set to true only at the end of InitDelay, after every subscription and layout change has
    /// been made.
    /// </summary>
    public bool isInit =false;
    public GameObject spinLockPanel;
    public GameObject spinPanel;
    public Text totalStarTx;
    public GameObject mapContent;
    public ScrollRect mapScrollRect;
    public PlayerGuildeScript playerGuildPanel;
    public GameObject ipadItemScale;
    public GameObject ipadItemScale2;
    public GameObject TopPanel;
    public GameObject iphonexCover;
    public Font youyuanFont;
    public Font defaultFont;
    public AdPanel adPanel;
    public MyFriendsPanel myfriednsPanel;
    public MessageNoticePanel messageNoticePanel;
    public DialogMessagePanel dialogMessagePanel;
    public FriendAvatar friendAvatarPrefab;
    public GameObject friendsAvatarContainer;

    //new game ad
    public GameObject newGamePromoteIcon;
    public GameObject newGamePromotePanel;

    void Start()
    {
        StartCoroutine(InitDelay());
    }
    /// <summary>
    /// Polls each frame until Helper.GD() returns an object. Handlers are attached only after that,
    /// so changes raised earlier are not seen here.
    /// </summary>
    IEnumerator InitDelay()//等gamedata初始化完毕
    {
        yield return new WaitUntil(() => Helper.GD() != null);
        Helper.GD().PlayBGMOpen();
        Helper.GD().lifeNumChangeAct += LifeNumChangeHandler;
        Helper.GD().saveDataChangeAct += LifeNumChangeHandler;
        // Called once so the life labels show the current value instead of waiting for the first
        // change event.
        LifeNumChangeHandler();
        LevelsMap.LevelReached += LevelReached;
        LevelsMap.LevelSelected += SelectedLevel;
        Helper.GS().facebookLoginCompleteAct += FacebookLoginAction;
        Helper.SM().wechatLoginCompleteAct += WechatLoginAction;

        avatarCell.RefreshAvatarSp();

        //sm初始化完后显示角色
        StartCoroutine(CharacterMoveWork());

        //coin
        coinTx.text = Helper.SV().coinNum.ToString();
        RefreshMessageBtnNumberLab();
        Helper.GD().coinNumChangeAct += CoinNumChange;
        Helper.GD().showBuyBoosterPanelCommand += ShowBuyBoosterPanelHander;
        Helper.GD().showBuyCoinPanelCommand += ShowBuyCoinShopPanelHander;
        Helper.GD().showPlayGuideCommand += ShowPlayerGuildPanelHandler;
        Helper.GD().setLevelMapClickEnableAct += SetLevelsMapIsClickEnabled;
        Helper.GD().showMessageNoticePanelCommand += ShowMessageNotcicePanelHandler;
        Helper.GD().messageDataChangeAct += MessageDataChangeHandler;

        //ipad适配
        if (Helper.GD().deviceType == DeviceType.Ipad)
        {
            ipadItemScale.transform.localScale = new Vector3(0.75f, 0.75f);
            ipadItemScale2.transform.localScale = new Vector3(0.85f, 0.85f);
            // A value below 0.5 makes the CanvasScaler weight width more than height on iPad.
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0.38f;
        }

        //new game ad
        var isOpenAd = RemoteSettings.GetBool("IsOpenAD", true);//开关广告
        // RemoteSettings falls back to true when the key is absent. The icon shows only if the
        // flag is on and the player has not pressed Get, which sets isClickAd in
        // NewGameGetBtnClick.
        if (isOpenAd && Helper.SV().isClickAd == false)//如果点击过就不显示图标
        {
            newGamePromoteIcon.SetActive(true);
        }
        else
        {
            newGamePromoteIcon.SetActive(false);
        }

        //iphoneX适配
        if (Helper.GD().deviceType == DeviceType.IphoneX)
        {
            TopPanel.transform.localPosition = new Vector3(0, 1136, 0);
            iphonexCover.SetActive(true);
        }

        //dialog message panel
        Helper.GD().currentDialogMessagePanel = dialogMessagePanel;

        //friends avatar
        StartCoroutine(InitFriendsAvatar());

        //clipboard inviter
        ClipBoardAddFriendWork();
        isInit = true;
    }

    /// <summary>
    /// Opens the friends panel when the game data flag for adding a friend from the clipboard is
    /// set.
    /// </summary>
    public void ClipBoardAddFriendWork()
    {
        if (Helper.GD().isAddFriendFromClipBoard)
        {
            myfriednsPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits for the map, then fetches the friends list and places at most one avatar per level.
    /// For example, friends at levels 3, 8, 8 and 12 give avatars at 8 (first entry only) and 12,
    /// if the map has those levels. Level 3 is skipped because it is 5 or lower.
    /// </summary>
    IEnumerator InitFriendsAvatar()
    {//等待关卡地图初始化完毕
        yield return new WaitUntil(LevelsMap.IsInitComplete);

        // Keys record the levels that already hold an avatar; the bool values are never read.
        var friendDataRec = new Dictionary<int, bool>();
        Helper.GS().GetFriendsList((friendsList) =>
        {
            foreach (var fData in friendsList)
            {
                // The level field must parse as an integer, or int.Parse throws inside the
                // callback.
                var fLevelNum = int.Parse(Helper.CheckAndGetStr("level", fData));
                if (fLevelNum > 5 && friendDataRec.ContainsKey(fLevelNum) == false)//第五关之前和关卡没解锁不显示
                {
                    // Levels the map cannot return (null) get no avatar.
                    var mapLevel = levelsMap.GetLevel(fLevelNum);
                    if (mapLevel != null)
                    {
                        var userId = Helper.CheckAndGetStr("userId", fData);
                        // Skips the entry that belongs to the current player.
                        if (string.Equals(userId, Helper.SV().userID) == false)
                        {
                            var friendAv = Instantiate(friendAvatarPrefab, friendsAvatarContainer.transform);
                            var avatarID = Helper.CheckAndGetStr("AvatarId", fData);
                            // An empty AvatarId becomes "0" so the int.Parse below gets a number.
                            avatarID = avatarID.Length == 0 ? "0" : avatarID;
                            friendAv.transform.position = mapLevel.transform.position;
                            Helper.AvatarProcess(friendAv.avatarImg, fData, int.Parse(avatarID));
                            friendAv.gameObject.SetActive(true);
                            // The level is marked only after an avatar is placed, so a skipped own
                            // entry does not block a friend on the same level.
                            friendDataRec[fLevelNum] = true;
                        }
                    }
                }
            }
        });
    }
    public void SetLevelsMapIsClickEnabled(bool isEnable)
    {
        levelsMap.IsClickEnabled = isEnable;
    }
    void ShowPlayerGuildPanelHandler(PlayerGuideType gType)
    {
        playerGuildPanel.guideType = gType;
        playerGuildPanel.gameObject.SetActive(true);
    }
    void ShowMessageNotcicePanelHandler(string msg)
    {
        messageNoticePanel.messageTx.text = msg;
        messageNoticePanel.gameObject.SetActive(true);
    }

    void ShowBuyBoosterPanelHander(BoosterType bType)
    {
        boosterShop.bType = bType;
        boosterShop.gameObject.SetActive(true);
    }
    void ShowBuyCoinShopPanelHander()
    {
        buyCoinShopPanel.gameObject.SetActive(true);
    }

    void CoinNumChange()
    {
        coinTx.text = Helper.GD().GetCoinNum().ToString();
    }

    /// <summary>
    /// After the map is ready, scrolls to the current level. If isMapCharacterWalk is set, it locks
    /// clicks and vertical scrolling and clears the flag so the walk happens once. One second later
    /// it walks to SelectedLevelNum + 1, so finishing level 7 walks to level 8. LevelReached turns
    /// clicks and scrolling back on.
    /// </summary>
    IEnumerator CharacterMoveWork()
    {//等待关卡地图初始化完毕
        yield return new WaitUntil(LevelsMap.IsInitComplete);
        MoveMapContentToRightPosition();
        if (Helper.GD().isMapCharacterWalk)
        {//选关结束，过关后人物自动行走
            levelsMap.IsClickEnabled = false;
            mapScrollRect.vertical = false;

            Helper.GD().isMapCharacterWalk = false;
            System.Action act = new System.Action(() => {
                LevelsMap.GoToLevel(Helper.GD().SelectedLevelNum + 1);//选关结束继续选择下一关
            });
            Helper.GD().DoActionWithDelay(1.0f, act);
        }
    }
    private void FacebookLoginAction()
    {
        if (FB.IsLoggedIn)
        {
            avatarCell.RefreshAvatarSp();
        }
    }

    private void WechatLoginAction()
    {
        if (Helper.SV().isWechatLogin)
        {
            avatarCell.RefreshAvatarSp();
        }
    }

    void MessageDataChangeHandler()
    {
        RefreshMessageBtnNumberLab();
    }

    /// <summary>
    /// Shows the button with the message count on its child named "Text" and hides it when the list
    /// is null or empty.
    /// </summary>
    void RefreshMessageBtnNumberLab()
    {
        if (Helper.GD().messageList != null && Helper.GD().messageList.Count > 0)
        {
            msgBtn.SetActive(true);
            msgBtn.transform.Find("Text").GetComponent<Text>().text = Helper.GD().messageList.Count.ToString();
        }
        else
        {
            msgBtn.SetActive(false);
        }
    }
    /// <summary>
    /// At or above MAX_LIFE_NUM, it shows the localized "Full" and switches to youyuanFont for
    /// Simplified Chinese. Below the maximum it only restores defaultFont and leaves the text to
    /// Update's countdown.
    /// </summary>
    void LifeNumChangeHandler()
    {
        lifeTx.text = Helper.SV().lifeNum.ToString();

        if (Helper.SV().lifeNum >= GameData.MAX_LIFE_NUM)
        {
            var fullStr = (I2.Loc.LocalizedString)"Full";

            if (String.Equals(I2.Loc.LocalizationManager.CurrentLanguage, "Chinese (Simplified)"))
            {
                lifeTimeTx.font = youyuanFont;
            }

            lifeTimeTx.text = fullStr;
        }
        else
        {
            lifeTimeTx.font = defaultFont;
        }
    }
    void OnDisable()
    {
        LevelsMap.LevelReached -= LevelReached;
        LevelsMap.LevelSelected -= SelectedLevel;
        Helper.GD().lifeNumChangeAct -= LifeNumChangeHandler;
        Helper.GD().saveDataChangeAct -= LifeNumChangeHandler;
        Helper.GS().facebookLoginCompleteAct -= FacebookLoginAction;
        Helper.SM().wechatLoginCompleteAct -= WechatLoginAction;
        Helper.GD().setLevelMapClickEnableAct -= SetLevelsMapIsClickEnabled;
        Helper.GD().coinNumChangeAct -= CoinNumChange;
        Helper.GD().showMessageNoticePanelCommand -= ShowMessageNotcicePanelHandler;
        Helper.GD().showBuyBoosterPanelCommand -= ShowBuyBoosterPanelHander;
        Helper.GD().showBuyCoinPanelCommand -= ShowBuyCoinShopPanelHander;
        Helper.GD().showPlayGuideCommand -= ShowPlayerGuildPanelHandler;
        Helper.GD().messageDataChangeAct -= MessageDataChangeHandler;
    }

    /// <summary>
    /// While the refill countdown runs, it shows the remaining seconds as mm:ss. The elapsed time
    /// is truncated to whole seconds, so 125 seconds left gives "02:05". The label is written only
    /// when the string changes.
    /// </summary>
    void Update()
    {
        if (Helper.GD().isLiveTimeCountDown)
        {
            var leftTime = GameData.LIFE_REFILL_TIME - (int)Helper.SV().liveCountDownTime;
            var leftTimeStr = (leftTime / 60).ToString().PadLeft(2, '0') + ":" + (leftTime % 60).ToString().PadLeft(2, '0');
            if (string.Equals(leftTimeStr, lifeTimeTx.text) == false)
            {
                lifeTimeTx.text = leftTimeStr;
            }
        }
    }

    /// <summary>
    /// Turns map clicks and scrolling back on after the locks set in CharacterMoveWork. If the
    /// next-level button started the walk, then after 0.3 s it clears that flag and opens the popup
    /// for the reached level. Clicks stay off until the popup's disableCallBak restores them.
    /// </summary>
    void LevelReached(object sender, LevelReachedEventArgs e)
    {
        levelsMap.IsClickEnabled = true;
        mapScrollRect.vertical = true;
        Debug.Log("map reach" + e.Number);
        if (Helper.GD().isNextBtnClick)//如果是点击了下一关按钮
        {
            //0.3秒自动弹出对应关卡
            System.Action act = new System.Action(() => { Helper.GD().isNextBtnClick = false; levelSelectedPopup.selectedLevelNum = e.Number; levelSelectedPopup.disableCallBak = () => { levelsMap.IsClickEnabled = true; }; levelsMap.IsClickEnabled = false; levelSelectedPopup.gameObject.SetActive(true); Helper.GD().audioSourcePlayer.PlayWithName("BubbleButton"); });
            Helper.GD().DoActionWithDelay(0.3f, act);
        }
    }

    /// <summary>
    /// Scrolls the map content so the target level sits at y = -1256 in the content parent's space.
    /// The target is lastUnlockedNumber while SelectedLevelNum holds the default, otherwise the
    /// selected level. GetLevel must return a level here.
    /// </summary>
    void MoveMapContentToRightPosition()
    {
        int caculateLevelNum = 0;//要自动定位到的关卡编号
        if (Helper.GD().SelectedLevelNum == Helper.DEFAULT_LEVEL_SELECTED_NUM)
        {
            caculateLevelNum = levelsMap.lastUnlockedNumber;
        }
        else
        {
            caculateLevelNum = Helper.GD().SelectedLevelNum;
        }
        var transLocaP =
        mapContent.transform.parent.InverseTransformPoint(levelsMap.GetLevel(caculateLevelNum).transform.position);//关卡地图在Mask中的局部坐标位置y
        // For example, a level at local y -800 gives moveOffY -456, so content at -3000 moves to
        // -3456.
        var moveOffY = -1256 - transLocaP.y;//将该如这点移动的距离
        var mapContentTargetPosY = mapContent.GetComponent<RectTransform>().localPosition.y + moveOffY;

        // The content's y is capped at -2200. Content at -1500 with the same offset would give
        // -1956 and is pulled down to -2200.
        if (mapContentTargetPosY > -2200)
        {
            mapContentTargetPosY = -2200;
        }
        mapContent.transform.localPosition = new Vector3(0, mapContentTargetPosY, 0);
    }
    /// <summary>
    /// Plays the button sound, then opens the buy-lives panel when lives are zero or fewer.
    /// Otherwise it opens the level popup with map clicks off until the popup closes.
    /// </summary>
    void SelectedLevel(object sender, LevelReachedEventArgs e)
    {
        Helper.GD().audioSourcePlayer.PlayWithName("BubbleButton");
        if (Helper.GD().LifeNum <= 0)
        {
            buyLivesPanel.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("map selected" + e.Number);
            levelSelectedPopup.selectedLevelNum = e.Number;
            levelSelectedPopup.disableCallBak = () => { levelsMap.IsClickEnabled = true; };
            levelsMap.IsClickEnabled = false;
            levelSelectedPopup.gameObject.SetActive(true);
        }
    }

    //for test
    public void TestBtnClick()
    {
        // Removes one life and adds one of each of three booster types, reading and writing each
        // count through the game data.
        Helper.GD().LifeNum--;

        //add three booster
        var bType = BoosterType.BoosterType_BlockFallSlow;
        Helper.GD().SetBoosterNumByType(bType, Helper.GD().GetBoosterNumByType(bType) + 1);

        bType = BoosterType.BoosterType_KeepPanel;
        Helper.GD().SetBoosterNumByType(bType, Helper.GD().GetBoosterNumByType(bType) + 1);

        bType = BoosterType.BoosterType_MagicCandy;
        Helper.GD().SetBoosterNumByType(bType, Helper.GD().GetBoosterNumByType(bType) + 1);


    }
    public void TestBtnClickPlus()
    {
        Helper.GD().LifeNum++;
    }
    public void QuitBtnClick()
    {
        // Loads the "Start" scene with a 0.5 s fade through black.
        Transition.LoadLevel("Start", 0.5f, Color.black);
    }
    public void CloseMapSelect()
    {
        levelsMap.IsClickEnabled = false;
    }
    public void ResetMapSelcet()
    {
        levelsMap.IsClickEnabled = true;
    }
    /// <summary>
    /// A negative booster count means locked and only logs. Zero opens the shop for that booster
    /// type. A positive count toggles the button's checked state.
    /// </summary>
    public void BoosterBtnClick(LevelBoosterBtn bBtn)
    {
        var bType = bBtn.bType;
        var num = Helper.GD().GetBoosterNumByType(bType);
        if (num < 0)
        {
            Debug.Log("lock");//需要解锁
        }
        else if (num == 0)//没有道具就弹出道具商店
        {
            boosterShop.bType = bType;
            boosterShop.gameObject.SetActive(true);
        }
        else {
            bBtn.IsCheck = !bBtn.IsCheck;
        }
    }
    //spin
    public void SpinBtnClick()
    {
        //check spin close
        var spinClose = RemoteSettings.GetBool("spinClose");
        // The flag defaults to false, so the spin UI opens unless it is remotely closed. The star
        // label is filled either way. The spin panel opens at 60 or more stars, so 45 stars shows
        // the lock panel instead.
        if (!spinClose)
        {
            var curStarNum = Helper.GD().GetCurrentGetedStarNum();
            var totalNum = Helper.GD().GetTotalLevelStarNum();
            totalStarTx.text = curStarNum + "/" + totalNum;
            if (curStarNum >= 60)
            {
                spinPanel.SetActive(true);
                spinLockPanel.SetActive(false);

            }
            else
            {
                spinLockPanel.SetActive(true);
                spinPanel.SetActive(false);
            }
        }
    }

    //my friends button
    public void MyFriendBtnClick()
    {
        myfriednsPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the icon while the promotion panel is open.
    /// </summary>
    public void NewGamePromoteIconClick()
    {
        newGamePromotePanel.SetActive(true);
        newGamePromoteIcon.SetActive(false);
    }

    public void NewGameGetBtnClick()
    {
        // InitDelay hides the promotion icon whenever this flag is set.
        Helper.SV().isClickAd = true;
        var url = "market://details?id=com.example.newgame";
        Application.OpenURL(url);
    }
}
