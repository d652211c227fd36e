// The "Map" scene: the map canvas with MapUIController, the level map and every panel the map opens.
// The canvas is scaled 0.01, so its positions are pixels and a world unit is 100 px, as the camera sees it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the whole map scene onto one MapUIController. Each reference the controller needs is
    /// assigned from the objects made here, and Kit.Fill(ui) runs only at the end, after all of
    /// those assignments.
    /// </summary>
    static void BuildMap()
    {
        Camera();
        var canvas = Canvas("MapCanvas");
        canvas.localScale = Vector3.one * 0.01f;
        // The controller sits on the canvas object itself, so every panel parented to the canvas
        // is a child of the controller's own object.
        var ui = canvas.gameObject.AddComponent<MapUIController>();

        // The scrolling map: MapContent inside a mask, the level buttons, the balloon and friends' avatars.
        ui.mapScrollRect = Kit.Add<ScrollRect>("MapScrollRect", canvas);
        // MapContent is nested in Mask, which is nested in the ScrollRect. The cast on the next
        // line assumes Kit.Ui gives the object a RectTransform, because ScrollRect.content only
        // accepts one.
        ui.mapContent = Kit.Ui("MapContent", Kit.Ui("Mask", ui.mapScrollRect.transform).transform);
        ui.mapScrollRect.content = (RectTransform)ui.mapContent.transform;
        var map = ui.levelsMap = Kit.Add<LevelsMap>("LevelsMap", ui.mapContent.transform);
        // LevelsMap uses its own transform as its content, so anything it spawns from
        // mapLevelPrefab lands under LevelsMap, inside MapContent, and scrolls with the map.
        map.content = map.transform;
        // The level template has a number, three star markers (starArr indices 0..2 are named
        // Star1..Star3) and a lock label, and its click goes to LevelBtnClick. GetComponent hands
        // the map the MapLevel component rather than the GameObject.
        map.mapLevelPrefab = Kit.Prefab("MapLevel", go =>
        {
            var ml = go.AddComponent<MapLevel>();
            ml.numberTx = Kit.Text("numberTx", go.transform);
            ml.starArr = new GameObject[3];
            for (int i = 0; i < 3; i++) ml.starArr[i] = Kit.Text("Star" + (i + 1), go.transform, "*").gameObject;
            ml.lockIcon = Kit.Text("lockIcon", go.transform, "locked").gameObject;
            Kit.Wire(go, ml, "LevelBtnClick");
        }).GetComponent<MapLevel>();
        // The balloon cell is a child of LevelsMap rather than MapContent.
        ui.avatarCell = Kit.Add<BallonAvatarCell>("BallonAvatarCell", map.transform);
        ui.avatarCell.avatarImg = Kit.Image("avatarImg", ui.avatarCell.transform);
        // The same transform is also given to the map as its character, so the balloon cell and
        // the map's character are one object.
        map.character = ui.avatarCell.transform;
        ui.friendsAvatarContainer = Kit.Ui("friendsAvatarContainer", ui.mapContent.transform);
        // The friend avatar template only needs its avatar image wired. Instances of it are meant
        // for friendsAvatarContainer, which sits under MapContent so it scrolls with the map.
        ui.friendAvatarPrefab = Kit.Prefab("FriendAvatar", go => go.AddComponent<FriendAvatar>().avatarImg = Kit.Image("avatarImg", go.transform)).GetComponent<FriendAvatar>();

        // Panels first, so the top bar's buttons can open them.
        ui.levelSelectedPopup = LevelPopup(canvas);
        var lives = BuyLives(canvas);
        ui.buyLivesPanel = lives.gameObject;
        // BuyLives already makes this button hide the panel and its dim. In the map scene it also
        // calls ResetMapSelcet on the controller, so one click does all three.
        lives.transform.Find("LivesCloseBtn").GetComponent<Button>().onClick.AddPersistentListener(ui, "ResetMapSelcet");
        ui.buyCoinShopPanel = CoinShop(canvas);
        ui.boosterShop = BoosterShopPanel(canvas);
        ui.msgPanel = MapInboxPanel(canvas, ui);
        var askLife = MapAskLifePanel(canvas);
        ui.myfriednsPanel = MapFriendsPanel(canvas);
        // The popup transform is passed in so each guide page can find KeepPanelBtn,
        // MagicCandyBtn, BlockFallSlowBtn and PlayBtn among the popup's children.
        ui.playerGuildPanel = MapGuidePanel(canvas, ui.levelSelectedPopup.transform);

        // Top bar: lives with the timer, coins, inbox, the player's avatar with the level ranking.
        var top = ui.TopPanel = Kit.Ui("TopPanel", canvas);
        // Each top-bar button does two things on one click: it activates its panel and calls
        // CloseMapSelect on the controller.
        var lifeBtn = Kit.Button("LifeBtn", top.transform, ui.buyLivesPanel, "SetActive", true);
        lifeBtn.onClick.AddPersistentListener(ui, "CloseMapSelect");
        ui.lifeTx = Kit.Text("lifeTx", lifeBtn.transform);
        ui.lifeTimeTx = Kit.Text("lifeTimeTx", lifeBtn.transform);
        var coinBtn = Kit.Button("CoinBtn", top.transform, ui.buyCoinShopPanel.gameObject, "SetActive", true);
        coinBtn.onClick.AddPersistentListener(ui, "CloseMapSelect");
        ui.coinTx = Kit.Text("coinTx", coinBtn.transform);
        var msgBtn = Kit.Button("msgBtn", top.transform, ui.msgPanel.gameObject, "SetActive", true);
        msgBtn.onClick.AddPersistentListener(ui, "CloseMapSelect");
        // The inbox button's label is a plain "Text" child with no field behind it. The controller
        // keeps the button's GameObject in msgBtn instead.
        Kit.Text("Text", msgBtn.transform);
        ui.msgBtn = msgBtn.gameObject;
        var avatar = Kit.Add<TopLeftAvatarCell>("TopLeftAvatarCell", top.transform);
        avatar.avatarImg = Kit.Image("avatarImg", avatar.transform);
        Kit.Wire(avatar.gameObject, avatar, "AvatarBtnClick");
        // The ranking panel is parented to the canvas, not to the avatar. Its close button still
        // calls back into this avatar's AvatarCloseBtnClick.
        avatar.totalLevelRankPanel = MapRankList(canvas, avatar).gameObject;
        // Passing false creates the cover inactive.
        ui.iphonexCover = Kit.Ui("iphonexCover", canvas, false);

        // Spin wheel, and the panel shown below 60 stars.
        ui.spinLockPanel = Kit.Ui("SpinLockPanel", canvas, false);
        Kit.Text("lockTx", ui.spinLockPanel.transform, "Collect 60 stars to unlock the wheel");
        // totalStarTx is a child of the lock panel, so it can only be seen while that panel is
        // open.
        ui.totalStarTx = Kit.Text("totalStarTx", ui.spinLockPanel.transform);
        Kit.Button("SpinLockCloseBtn", ui.spinLockPanel.transform, ui.spinLockPanel, "SetActive", false);
        ui.spinPanel = MapSpinPanel(canvas);

        // Star rewards: a StarRankPanel on the reward panel opens and closes it.
        var stars = Kit.Add<StarRewardPanel>("StarRewardPanel", canvas, false);
        // StarRankPanel is added to the reward panel's own object, and starRankPanel points back
        // at that object. The open and close buttons therefore act on the reward panel itself.
        var starRank = stars.gameObject.AddComponent<StarRankPanel>();
        starRank.starRankPanel = stars.gameObject;
        stars.totalStarTx = Kit.Text("starRewardTotalTx", stars.transform);
        // Each tuple is (stars needed, booster, amount). For example, item 1 unlocks at 10 stars
        // and gives 1 Hammer, and item 4 unlocks at 60 stars and gives 2 RandomBoom. The ids
        // passed to MapStarReward run from 1 to 4.
        var rewards = new[] { (10, BoosterType.BoosterType_Hammer, 1), (20, BoosterType.BoosterType_Switch, 1), (40, BoosterType.BoosterType_MoreGroup, 2), (60, BoosterType.BoosterType_RandomBoom, 2) };
        for (int i = 0; i < rewards.Length; i++) MapStarReward(stars, i + 1, rewards[i].Item1, rewards[i].Item2, rewards[i].Item3);
        Kit.Button("StarRewardCloseBtn", stars.transform, starRank, "CloseStarRankPanelBtnClick");

        // Bottom bar.
        var bottom = Kit.Ui("BottomPanel", canvas);
        Kit.Button("SpinBtn", bottom.transform, ui, "SpinBtnClick");
        Kit.Button("StarBtn", bottom.transform, starRank, "OpenStarRankPanelBtnClick");
        Kit.Button("MyFriendBtn", bottom.transform, ui, "MyFriendBtnClick");
        // SendLivesBtn only activates the ask-life panel's GameObject. Unlike the top bar, it does
        // not call CloseMapSelect.
        Kit.Button("SendLivesBtn", bottom.transform, askLife, "SetActive", true);
        Kit.Button("TestBtn", bottom.transform, ui, "TestBtnClick");
        Kit.Button("TestBtnPlus", bottom.transform, ui, "TestBtnClickPlus");
        // The top and bottom bars are the two objects the controller receives as its ipadItemScale
        // targets.
        ui.ipadItemScale = top;
        ui.ipadItemScale2 = bottom;
        // OptionPanel is built on this canvas, and its first menu button (index 0) gets
        // QuitBtnClick on the map controller.
        Kit.Wire(OptionPanel(canvas).optionMenuBtnArr[0], ui, "QuitBtnClick");

        // Promotions: the new-game icon and its panel, which is the AdPanel.
        ui.adPanel = Kit.Add<AdPanel>("NewGamePromotePanel", canvas, false);
        // One object does two jobs here: the AdPanel component and newGamePromotePanel both refer
        // to it.
        ui.newGamePromotePanel = ui.adPanel.gameObject;
        Kit.Button("NewGameGetBtn", ui.adPanel.transform, ui, "NewGameGetBtnClick");
        Kit.Button("PlayNowBtn", ui.adPanel.transform, ui.adPanel, "PlayNowBtnClick");
        Kit.Button("NewGameCloseBtn", ui.adPanel.transform, ui.adPanel, "CloseBtnClick");
        // The promote icon sits directly on the canvas, outside the top and bottom bars.
        ui.newGamePromoteIcon = Kit.Button("NewGamePromoteIcon", canvas, ui, "NewGamePromoteIconClick").gameObject;

        // Dialogs over everything.
        ui.dialogMessagePanel = Kit.Add<DialogMessagePanel>("DialogMessagePanel", canvas, false);
        var d = ui.dialogMessagePanel;
        d.HeadlineTx = Kit.Text("HeadlineTx", d.transform);
        d.contentTx = Kit.Text("contentTx", d.transform);
        d.yesBtn = Kit.Button("YesBtn", d.transform, d, "YesBtnClick").gameObject;
        d.noBtn = Kit.Button("NoBtn", d.transform, d, "NoBtnClick").gameObject;
        Kit.Button("DialogCloseBtn", d.transform, d, "CloseBtnClick");
        ui.messageNoticePanel = Kit.Add<MessageNoticePanel>("MessageNoticePanel", canvas, false);
        // Besides being inactive, the notice panel starts at scale zero, so activating it alone
        // leaves it invisible until its scale is raised.
        ui.messageNoticePanel.transform.localScale = Vector3.zero;
        ui.messageNoticePanel.messageTx = Kit.Text("messageTx", ui.messageNoticePanel.transform);
        // Kit.Fill comes after every field of the controller has been set by hand.
        Kit.Fill(ui);
    }

    /// <summary>
    /// Builds the inactive spin panel and returns its GameObject, not the wheel component.
    /// </summary>
    static GameObject MapSpinPanel(Transform canvas)
    {
        var panel = Kit.Ui("SpinPanel", canvas, false);
        var t = panel.transform;
        // The wheel component lives on a "SpinWheel" child. Its fields, however, point at objects
        // built as its siblings under the panel, not under the wheel itself.
        var w = Kit.Add<SpinWheelScript>("SpinWheel", t);
        // EaseInOut(0, 0, 1, 1) runs from value 0 at time 0 to value 1 at time 1, starting and
        // ending slowly.
        w.AnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        w.Bg = Kit.Ui("Bg", t, false);
        w.spinWheelTx = Kit.Text("spinWheelTx", t, "Daily spin");
        w.tipTx = Kit.Text("tipTx", t);
        // The button is created without a target. The next line then registers SpinBtnClick and
        // passes the button's own GameObject as its argument.
        var spin = Kit.Button("SpinWheelBtn", t, null, null);
        spin.onClick.AddPersistentListener(w, "SpinBtnClick", spin.gameObject);
        w.spinBtn = spin.gameObject;
        w.prizeItem = Kit.Ui("prizeItem", t, false);
        w.prizeName = Kit.Text("prizeName", w.prizeItem.transform);
        w.prizeImage = Kit.Image("prizeImage", w.prizeItem.transform);
        w.claimPrizeBtn = Kit.Button("ClaimPrizeBtn", t, w, "ClaimPrizeBtnClick").gameObject;
        // The claim button stays hidden until something activates it.
        w.claimPrizeBtn.SetActive(false);
        // Closing only deactivates the panel. No callback reaches the map controller.
        w.closeBtn = Kit.Button("SpinCloseBtn", t, panel, "SetActive", false).gameObject;
        w.starEffect = Kit.Ui("starEffect", t, false);
        Kit.Fill(w);
        return panel;
    }

    /// <summary>
    /// Builds one reward row under the panel, with id used both as the item's 1-based itemID and as
    /// the suffix of its child names. For example, id 2 gives StarRewardItem2, itemAmoutTx2 and
    /// GetBtn2.
    /// </summary>
    static void MapStarReward(StarRewardPanel panel, int id, int stars, BoosterType type, int amount)
    {
        var it = Kit.Add<StarRewardItem>("StarRewardItem" + id, panel.transform);
        it.itemID = id;
        it.starAmout = stars;
        it.itemBoosterType = type;
        it.itemAmout = amount;
        it.rewardPanel = panel;
        it.itemImg = Kit.Image("itemImg", it.transform);
        it.itemAmoutTx = Kit.Text("itemAmoutTx" + id, it.transform);
        it.starAmoutTx = Kit.Text("starAmoutTx" + id, it.transform);
        // The get button is a Ricimi AnimatedButton. An Animator and an Image are added to the
        // same object after the click listener is registered.
        var btn = Kit.Add<Ricimi.AnimatedButton>("GetBtn" + id, it.transform);
        btn.onClick.AddPersistentListener(it, "GetBtnClick");
        btn.gameObject.AddComponent<Animator>();
        it.getButton = btn.gameObject;
        it.getButtonImg = btn.gameObject.AddComponent<Image>();
        it.getButtonImg.sprite = Kit.Sprite("getButton");
        // The lock sprite is only stored in getButtonLockSp. The button's Image starts with the
        // "getButton" sprite.
        it.getButtonLockSp = Kit.Sprite("getButtonLockSp");
        it.getButtonTx = Kit.Text("getButtonTx" + id, btn.transform);
        it.getButtonTx.gameObject.AddComponent<Outline>();
        // Grey is the colour kept for the button text's disabled state.
        it.buttonTxDisableColor = Color.gray;
    }

    // The total-level ranking the top-left avatar opens.
    static RankPanel MapRankList(Transform canvas, TopLeftAvatarCell avatar)
    {
        // The ranking panel is created inactive on the canvas.
        var p = Kit.Add<RankPanel>("TotalLevelRankPanel", canvas, false);
        p.rankContainer = Kit.Ui("rankContainer", p.transform);
        p.rankCellPrefab = Kit.Prefab("RankCell", go =>
        {
            var c = go.AddComponent<RankCell>();
            // Each rank cell gets the four badge objects from MapBadges before Kit.Fill runs on
            // it.
            c.badgeSpArr = MapBadges(go.transform);
            Kit.Fill(c);
        }).GetComponent<RankCell>();
        Kit.Button("RankCloseBtn", p.transform, avatar, "AvatarCloseBtnClick");
        return p;
    }

    /// <summary>
    /// Makes four inactive badges, badge1..badge4, each with its own rankTx text. RankCell and
    /// FriendCell both use this same layout.
    /// </summary>
    static GameObject[] MapBadges(Transform parent)
    {
        var arr = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            arr[i] = Kit.Ui("badge" + (i + 1), parent, false);
            Kit.Text("rankTx", arr[i].transform);
        }
        return arr;
    }

    // The tutorial overlay for the map's booster guides (levels 10, 2, 22: scenes 0, 1, 2, then 3 = Play).
    // Each page has a "mask" collider over the button it asks for; `tap` on it presses that button.
    static PlayerGuildeScript MapGuidePanel(Transform canvas, Transform popup)
    {
        var g = Kit.Add<PlayerGuildeScript>("PlayerGuildePanel", canvas, false);
        g.dim = Kit.Ui("guideDim", g.transform);
        g.blockClickImg = Kit.Image("blockClickImg", g.transform);
        g.tapToContinueTx = Kit.Text("tapToContinueTx", g.transform, "Tap to continue");
        // targets and tips are paired by index; page i asks for targets[i] and shows tips[i]. The
        // button names match LevelPopup's naming: "BoosterType_KeepPanel".Substring(12) gives
        // "KeepPanel", so the button is "KeepPanelBtn".
        var targets = new[] { "KeepPanelBtn", "MagicCandyBtn", "BlockFallSlowBtn", "PlayBtn" };
        var tips = new[] { "Keep Panel unlocked! Tap it to use it", "Magic Candy unlocked! Tap it to use it", "Block Fall Slow unlocked! Tap it to use it", "Now tap Play" };
        g.sceneArr = new GameObject[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            var s = Kit.Add<PlayerGuildeScene>("GuideScene" + i, g.transform, false);
            // Transform.Find returns null when no child has that name, and then .gameObject
            // throws. Every name in targets must therefore exist under the popup.
            s.needClickBtn = popup.Find(targets[i]).gameObject;
            s.lightMask = Kit.Ui("lightMask", s.transform);
            s.lightMask.AddComponent<SpriteMask>();
            var mask = Kit.Ui("mask", s.transform);
            // The mask copies the button's world position once, at build time. If the popup's
            // layout moves later, the mask does not follow it.
            mask.transform.position = s.needClickBtn.transform.position;
            // The collider is 150 by 150 in the canvas' pixel units, centred on the target button.
            mask.AddComponent<BoxCollider2D>().size = new Vector2(150, 150);
            Kit.Text("guideTx" + i, s.transform, tips[i]);
            g.sceneArr[i] = s.gameObject;
        }
        return g;
    }

    // My friends, suggestions and add-a-friend, behind toggles named "1", "2", "3" that act as a toggle group.
    static MyFriendsPanel MapFriendsPanel(Transform canvas)
    {
        var p = Kit.Add<MyFriendsPanel>("MyFriendsPanel", canvas, false);
        var t = p.transform;
        p.loadingIcon = Kit.Text("loadingIcon", t, "Loading...").gameObject;
        var labels = new[] { "My friends", "Suggestions", "Add friend" };
        var toggles = new Toggle[3];
        p.toggleLabelArr = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // The toggles are named "1", "2" and "3", and only the first starts on. Each passes
            // itself to ToggleBtnValueChange, so one handler can tell which tab changed.
            var tg = toggles[i] = Kit.Toggle((i + 1).ToString(), t, i == 0);
            p.toggleLabelArr[i] = Kit.Text("toggleLabel" + (i + 1), tg.transform, labels[i]);
            tg.onValueChanged.AddPersistentListener(p, "ToggleBtnValueChange", tg);
        }
        // The group is added after the toggles exist, and then each toggle is assigned to it. This
        // makes the three tabs mutually exclusive.
        var group = p.gameObject.AddComponent<ToggleGroup>();
        foreach (var tg in toggles) tg.group = group;
        Kit.Button("FriendsCloseBtn", t, p.gameObject, "SetActive", false);

        var my = Kit.Add<MyFriendsView>("MyFriendsView", t, false);
        p.myfriendsView = my.gameObject;
        my.loadingIcon = Kit.Text("loadingIcon", my.transform, "Loading...").gameObject;
        my.friendCellList = new List<FriendCell>();
        var scroll = Kit.Add<ScrollRect>("friendsScroll", my.transform);
        // The content's top sits at y 785.5 (OnDisable puts it back there); its rows stack down from it.
        scroll.transform.localPosition = new Vector3(0, -385.5f, 0);
        my.scrollContent = Kit.Ui("scrollContent", scroll.transform);
        my.scrollContent.transform.localPosition = new Vector3(0, 785.5f, 0);
        // The layout group stacks the rows under scrollContent vertically.
        my.scrollContent.AddComponent<VerticalLayoutGroup>();
        scroll.content = (RectTransform)my.scrollContent.transform;
        // The cell template is an inactive object in the list, so it can point at the list's ScrollRect.
        var f = my.friendCellPrefabs = Kit.Add<FriendCell>("FriendCell", my.scrollContent.transform, false);
        f.scrollRect = scroll;
        f.boxCollider = f.gameObject.AddComponent<BoxCollider2D>();
        // A chained assignment: sizeDelta is set to 600 by 150, and that same value becomes the
        // collider's size, so the click area matches the cell's rect.
        f.boxCollider.size = ((RectTransform)f.transform).sizeDelta = new Vector2(600, 150);
        f.badgeArr = MapBadges(f.transform);
        f.cellContainer = Kit.Ui("cellContainer", f.transform);
        var cc = f.cellContainer.transform;
        f.nameTx = Kit.Text("nameTx", cc);
        f.countryTx = Kit.Text("countryTx", cc);
        f.starTx = Kit.Text("starTx", cc);
        f.levelTx = Kit.Text("levelTx", cc);
        f.sentTx = Kit.Text("sentTx", cc, "Sent");
        // The "Sent" label is hidden until the cell turns it on.
        f.sentTx.gameObject.SetActive(false);
        f.sendLifeBtn = Kit.Button("SendLifeBtn", cc, f, "SendLifeBtnClick").gameObject;
        Kit.Button("RemoveFriendBtn", cc, f, "RemoveFrinedBtnClick");
        // selfBackground and selfImage start inactive.
        f.selfBackground = Kit.Ui("selfBackground", cc, false);
        f.selfImage = Kit.Ui("selfImage", cc, false);
        Kit.Fill(f);

        var sv = Kit.Add<SuggestView>("SuggestView", t, false);
        p.suggestfriendsView = sv.gameObject;
        sv.loadingIcon = Kit.Text("loadingIcon", sv.transform, "Loading...").gameObject;
        sv.scrollViewContainer = Kit.Ui("scrollViewContainer", sv.transform);
        sv.checkAllToggle = Kit.Toggle("CheckAllToggle", sv.transform);
        sv.checkAllToggle.onValueChanged.AddPersistentListener(sv, "OnCheckAllToggleValueChange");
        Kit.Button("AddFriendsBtn", sv.transform, sv, "AddFriendsBtnClick");
        // Unlike the friend cell, the suggestion cell is a separate prefab and not a child of the
        // list. Its toggle starts checked.
        sv.suggestCellPrefabs = Kit.Prefab("SuggestFriendCell", go =>
        {
            var c = go.AddComponent<SuggestFriendCell>();
            c.nameTx = Kit.Text("nameTx", go.transform);
            c.countryTx = Kit.Text("countryTx", go.transform);
            c.starTx = Kit.Text("starTx", go.transform);
            c.levelTx = Kit.Text("levelTx", go.transform);
            c.requestSentTx = Kit.Text("requestSentTx", go.transform, "Request sent");
            c.requestSentTx.gameObject.SetActive(false);
            c.avatarImg = Kit.Image("avatarImg", go.transform);
            c.ToggleButton = Kit.Toggle("SuggestToggle", go.transform, true);
        }).GetComponent<SuggestFriendCell>();

        // The add-friend view reacts when ID entry ends, through onEndEdit, as well as through the
        // search button.
        var av = Kit.Add<AddFriendView>("AddFriendView", t, false);
        p.searchFriendView = av.gameObject;
        av.idNumberInputField = Kit.Add<InputField>("IdNumberInputField", av.transform);
        av.idNumberInputField.onEndEdit.AddPersistentListener(av, "NumberIdInputTxOnEndEdit");
        Kit.Button("SearchBtn", av.transform, av, "SearchBtnClick");
        av.myIdNumberFrame = Kit.Ui("myIdNumberFrame", av.transform);
        Kit.Text("myIdLabel", av.myIdNumberFrame.transform, "My ID number:");
        av.myIdNumberTx = Kit.Text("myIdNumberTx", av.myIdNumberFrame.transform);
        Kit.Button("CopyMyIdBtn", av.myIdNumberFrame.transform, av, "CopyMyIdNumberBtnClick");
        // The search result frame starts inactive, and its tick starts inactive within it.
        var r = av.searchResultFrame = Kit.Add<SearchResultFrame>("SearchResultFrame", av.transform, false);
        r.avatarImg = Kit.Image("avatarImg", r.transform);
        r.nameTx = Kit.Text("resultNameTx", r.transform);
        r.totalStarsTx = Kit.Text("resultStarsTx", r.transform);
        r.countryTx = Kit.Text("resultCountryTx", r.transform);
        r.levelTx = Kit.Text("resultLevelTx", r.transform);
        r.tick = Kit.Ui("tick", r.transform, false);
        r.addFriendBtn = Kit.Button("AddFriendBtn", r.transform, av, "AddFriendBtnClick").gameObject;
        return p;
    }

    // The inbox: friend requests, accepted requests and lives received, one cell prefab each.
    static MessagePanel MapInboxPanel(Transform canvas, MapUIController ui)
    {
        // The inbox panel starts inactive.
        var p = Kit.Add<MessagePanel>("MessagePanel", canvas, false);
        p.cellContainer = Kit.Ui("cellContainer", p.transform);
        p.heartIcon = Kit.Image("heartIcon", p.transform);
        p.loadingIcon = Kit.Ui("loadingIcon", p.transform, false);
        var close = Kit.Button("MessageCloseBtn", p.transform, p.gameObject, "SetActive", false);
        // Closing the inbox hides it and also calls ResetMapSelcet on the map controller.
        close.onClick.AddPersistentListener(ui, "ResetMapSelcet");
        p.friendRequestCell = Kit.Prefab("MessageCellFriendRequest", go =>
        {
            var c = go.AddComponent<MessageCellFriendRequest>();
            c.avatarImg = Kit.Image("avatarImg", go.transform);
            c.nameTx = Kit.Text("nameTx", go.transform);
            c.countryTx = Kit.Text("countryTx", go.transform);
            c.totalStarsTx = Kit.Text("totalStarsTx", go.transform);
            c.levelTx = Kit.Text("levelTx", go.transform);
            c.tick = Kit.Ui("tick", go.transform, false);
            // The accept button is created without a target, and then AcceptBtnClick receives the
            // button's own GameObject as its argument.
            var accept = Kit.Button("AcceptFriendBtn", go.transform, null, null);
            accept.onClick.AddPersistentListener(c, "AcceptBtnClick", accept.gameObject);
            Kit.Button("IgnoreFriendBtn", go.transform, c, "IgnoreBtnClick");
        }).GetComponent<MessageCellFriendRequest>();
        p.addFrinedCell = Kit.Prefab("MessageCellAddFriendRequest", go =>
        {
            var c = go.AddComponent<MessageCellAddFriendRequest>();
            c.avatarImg = Kit.Image("avatarImg", go.transform);
            c.desscriptTx = Kit.Text("desscriptTx", go.transform, "{0} accepted your friend request!");
            c.sendLifeBtn = Kit.Button("SendLifeBackBtn", go.transform, c, "SendLifeBtnClick").gameObject;
            Kit.Button("IgnoreAcceptedBtn", go.transform, c, "IgnoreBtnClick");
            c.tick = Kit.Ui("tick", go.transform, false);
        }).GetComponent<MessageCellAddFriendRequest>();
        p.gotGiftRequestCell = Kit.Prefab("MessageCellGotAGiftRequest", go =>
        {
            var c = go.AddComponent<MessageCellGotAGiftRequest>();
            c.avatarImg = Kit.Image("avatarImg", go.transform);
            c.receiveGiftTxs = Kit.Ui("receiveGiftTxs", go.transform);
            c.descriptTx = Kit.Text("descriptTx", c.receiveGiftTxs.transform, "{0} sent you a life!");
            // A gift cell starts in its receive state. lifeInReturnTxs is inactive and the
            // send-back button is hidden, while the accept button stays visible.
            c.lifeInReturnTxs = Kit.Ui("lifeInReturnTxs", go.transform, false);
            c.lifeInReturnDescriptTx = Kit.Text("lifeInReturnDescriptTx", c.lifeInReturnTxs.transform, "Send a life back to {0}?");
            c.acceptBtn = Kit.Button("AcceptGiftBtn", go.transform, c, "AcceptBtnClick").gameObject;
            c.sendBackBtn = Kit.Button("SendBackBtn", go.transform, c, "SendBackBtnClick").gameObject;
            c.sendBackBtn.SetActive(false);
            c.tick = Kit.Ui("tick", go.transform, false);
            c.loadingIcon = Kit.Ui("loadingIcon", go.transform, false);
        }).GetComponent<MessageCellGotAGiftRequest>();
        // Kit.Fill returns its argument here, so the filled MessagePanel is what the caller gets
        // back.
        return Kit.Fill(p);
    }

    // Send lives to friends: one toggle row per friend, check-all and send.
    static GameObject MapAskLifePanel(Transform canvas)
    {
        // The method returns the panel's GameObject, which BuildMap's SendLivesBtn activates
        // directly.
        var p = Kit.Add<AskPlayerLifePanel>("AskPlayerLifePanel", canvas, false);
        p.loadingIcon = Kit.Text("loadingIcon", p.transform, "Loading...").gameObject;
        p.scrollContent = Kit.Ui("scrollContent", p.transform);
        var all = Kit.Toggle("CheckAllToggle", p.transform);
        // The check-all toggle passes itself to CheckAllToggleBtnClick.
        all.onValueChanged.AddPersistentListener(p, "CheckAllToggleBtnClick", all);
        Kit.Button("SendBtn", p.transform, p, "SendBtnClick");
        Kit.Button("AskLifeCloseBtn", p.transform, p.gameObject, "SetActive", false);
        p.friendCellPrefabs = Kit.Prefab("AskPlayerLifeCell", go =>
        {
            var c = go.AddComponent<AskPlayerLifeCell>();
            c.bg = Kit.Image("bg", go.transform);
            // normalBgSp takes whatever sprite the Image holds just after creation. selectedBgSp
            // is loaded separately.
            c.normalBgSp = c.bg.sprite;
            c.selectedBgSp = Kit.Sprite("selectedBgSp");
            c.nameTx = Kit.Text("nameTx", go.transform);
            c.avatarImg = Kit.Image("avatarImg", go.transform);
            c.toggleBtn = Kit.Toggle("FriendToggle", go.transform);
            // Each row's toggle passes itself to OnToggleBtnClick on its own cell.
            c.toggleBtn.onValueChanged.AddPersistentListener(c, "OnToggleBtnClick", c.toggleBtn);
        }).GetComponent<AskPlayerLifeCell>();
        return p.gameObject;
    }
}
