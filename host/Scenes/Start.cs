// The "Start" scene, and the persistent GameData object it holds.
using System.Collections.Generic;
using System.Linq;
using cn.sharesdk.unity3d;
using DG.Tweening;
using UnityEngine;

public static partial class Scenes
{
    // Blocks, tiles, groups and effects the GameData object hands to the Level scene.
    static partial void LevelPrefabs(GameData gd);

    // Every name the scripts give AudioSourcePlayer.PlayWithName / StopWithName.
    static readonly string[] SoundNames =
    {
        "ADDmove", "Amazing", "Awesome", "Back", "BlockHole", "Boom", "Bravo", "BubbleButton", "ChocoCover", "CoinBuy",
        "Collect", "Cookie", "Cookie1", "CreateBoom", "Cross", "Drop", "DubbleIce", "GreatJob", "Hammer", "Ice",
        "IceCover", "Keep", "Leaf", "LivesBuy", "Lose1", "Lose2", "Magic", "Mystery", "Page", "Slow", "SpinWheelEnter",
        "Star", "Star1", "Star2", "Star3", "Stone", "Switch", "TigerFire", "WinEffect", "spin", "spinReward",
    };

    // Indexed by BoosterType.
    static readonly string[] BoosterNames = { "Hammer", "Switch", "More Groups", "Random Boom", "Blue Candy", "Keep Panel", "Magic Candy", "Slow Fall" };

    /// <summary>
    /// Builds the camera, the GameData object and then the canvas; GameData comes first because
    /// LocalNamePanel reads its avatar sprites.
    /// </summary>
    static void BuildStart()
    {
        Camera();
        var gd = BuildGameData();

        var canvas = Canvas("StartCanvas");
        var ui = canvas.gameObject.AddComponent<StartUIcontroller>();
        ui.englishGameName = Kit.Image("englishGameName", canvas).gameObject;
        ui.chineseGameName = Kit.Image("chineseGameName", canvas).gameObject;
        ui.LoadingContainer = Kit.Ui("LoadingContainer", canvas);
        Kit.Text("LoadingTx", ui.LoadingContainer.transform, "Loading...");
        ui.copyrightText = Kit.Text("copyrightText", canvas, "Copyright. All rights reserved.").gameObject;

        // Hidden until the login handler reveals them.
        ui.englishPlayBtn = Off(Kit.Button("englishPlayBtn", canvas, ui, "PlayBtnClick"));
        ui.chinesePlayBtn = Off(Kit.Button("chinesePlayBtn", canvas, ui, "PlayBtnClick"));
        ui.facebookBtn = Off(Kit.Button("facebookBtn", canvas, ui, "FacebookBtnClick"));
        ui.wechatBtn = Off(Kit.Button("wechatBtn", canvas, ui, "WechatBtnClick"));
        ui.rankClickBtn = Off(Kit.Button("rankClickBtn", canvas, ui, "RankBtnClick"));
        // The button keeps its Button reference here so a BallonAvatarCell with its avatarImg
        // child can be attached before Off hides it and returns only the GameObject.
        var avatarBtn = Kit.Button("AvatarSettingBtn", canvas, ui, "StartSceneAvatarBtnClick");
        avatarBtn.gameObject.AddComponent<BallonAvatarCell>().avatarImg = Kit.Image("avatarImg", avatarBtn.transform);
        ui.AvatarSettingBtn = Off(avatarBtn);
        ui.optionBtnContainer = Kit.Ui("optionBtnContainer", canvas, false);
        var options = OptionPanel(ui.optionBtnContainer.transform);
        // Slot [0] of the option menu, "QuitBtn" from OptionPanel, is renamed and wired to
        // ShareBtnClick; the onRewind listener OptionPanel put on its tween stays attached.
        var moreGames = options.optionMenuBtnArr[0];
        moreGames.name = "MoreGamesBtn";
        Kit.Wire(moreGames, ui, "ShareBtnClick");
        var review = OptionMenuBtn(options, "ReviewBtn");
        Kit.Wire(review, ui, "ReviewBtnClick");
        // Append returns a new sequence, so the array is rebuilt and reassigned to put the review
        // button in slot [3], after the three from OptionPanel.
        options.optionMenuBtnArr = options.optionMenuBtnArr.Append(review).ToArray();

        var help = HelpPanel(canvas);
        // The help button calls SetActive(true) on the help panel directly, with no controller
        // method in between.
        ui.helpBtn = Off(Kit.Button("helpBtn", canvas, help.gameObject, "SetActive", true));
        ui.rankPanel = BuildRankPanel(canvas).gameObject;
        ui.localNameChangePanel = LocalNamePanel(canvas, gd);
        ui.facebookprofilePanel = ProfilePanel(canvas, ui).gameObject;
        ui.facebookConnectPanel = ConnectPanel(canvas);
        // This button stays active and is not stored on the controller.
        Kit.Button("TestBtn", canvas, ui, "TestBtnClick");
    }

    /// <summary>
    /// Hides the component's object and returns the GameObject, which is what the controller's
    /// fields hold; the component reference is not kept.
    /// </summary>
    static GameObject Off(Component c)
    {
        c.gameObject.SetActive(false);
        return c.gameObject;
    }

    /// <summary>
    /// The button calls SetActive(false) on the panel it sits in, so the panel hides itself.
    /// </summary>
    static Transform CloseBtn(GameObject panel)
    {
        return Kit.Button("CloseBtn", panel.transform, panel, "SetActive", false).transform;
    }

    static GameData BuildGameData()
    {
        var go = Kit.Go("GameData");
        var gd = go.AddComponent<GameData>();
        go.AddComponent<ShareSDK>();
        gd._levelDataList = ScriptableObject.CreateInstance<LevelDataList>();
        gd._levelDataList.item = new List<LevelUnitData>();
        // Loads levels 1, 2, 3 and on until LoadLevelData gives back something that is not a
        // LevelData, so the first gap in the numbering ends the list.
        for (int n = 1; LevelDB.LoadLevelData(n) is LevelData level; n++) gd._levelDataList.item.Add(level);
        // Thirteen avatars, matching the thirteen cells LocalNamePanel builds and indexes into
        // this array.
        gd.avatarArr = Kit.Sprites("avatar", 13);
        // Eight booster sprites, one per BoosterNames entry and in the same BoosterType order.
        gd.boosterSpArr = Kit.Sprites("booster", 8);
        gd.boosterNameStrArr = BoosterNames;
        // Each text is built from the booster's name, so "Hammer" gives "Get more Hammer boosters
        // to clear the board faster."
        gd.boosterDesCriptStrArr = BoosterNames.Select(n => "Get more " + n + " boosters to clear the board faster.").ToArray();
        gd.boosterLockDesCriptStrArr = BoosterNames.Select(n => n + " is unlocked at a later level.").ToArray();
        // Per booster three packs of [count, percent saved (-1: none), price in coins], as BoosterShop reads them.
        gd.boosterShopDataArr = BoosterNames.Select(n => new ArrayIntInt
        {
            dataUnit = new[] { new ArrayInt { data = new[] { 3, -1, 90 } }, new ArrayInt { data = new[] { 6, 10, 160 } }, new ArrayInt { data = new[] { 12, 20, 290 } } },
        }).ToArray();
        // Both music sources loop and do not start by themselves; scripts choose which one plays.
        gd.BGMOpen = Music(go.transform, "BGMOpen");
        gd.BGMPlaying = Music(go.transform, "BGMPlaying");
        gd.muteIcon = Kit.Sprite("muteIcon");
        gd.shareIconSp = Kit.Sprite("shareIcon");
        gd._blockSprites = Kit.Sprites("block", 24);
        gd._blockEffectIconSprites = Kit.Sprites("blockEffectIcon", 16);
        gd._IceSprites = Kit.Sprites("ice", 8);

        gd.audioSourcePlayer = Kit.Go("AudioSourcePlayer", go.transform).AddComponent<AudioSourcePlayer>();
        // One child AudioSource per sound name, named after it under AudioSourcePlayer;
        // playOnAwake is off so nothing sounds when the scene loads.
        foreach (var name in SoundNames)
        {
            var s = Kit.Go(name, gd.audioSourcePlayer.transform).AddComponent<AudioSource>();
            s.clip = AudioClip.Create(name, 1f);
            s.playOnAwake = false;
        }
        // Runs last, once every other GameData field is set.
        LevelPrefabs(gd);
        return gd;
    }

    static AudioSource Music(Transform parent, string name)
    {
        var s = Kit.Go(name, parent).AddComponent<AudioSource>();
        s.clip = AudioClip.Create(name, 120f);
        s.loop = true;
        s.playOnAwake = false;
        return s;
    }

    // Pages flip on each tap; after the last one the "close" tween hides the panel.
    static HowToPlayPanel HelpPanel(Transform canvas)
    {
        var go = Kit.Image("HowToPlayPanel", canvas).gameObject;
        go.SetActive(false);
        // The "close" tween scales the panel to zero and then deactivates it, so it can later be
        // shown again through SetActive(true).
        Kit.Tween(go, DOTweenAnimation.AnimationType.Scale, Vector3.zero, 0.3f, "close").onComplete.AddPersistentListener(go, "SetActive", false);
        var panel = go.AddComponent<HowToPlayPanel>();
        string[] pages = { "Drop the falling balls to make lines of one colour.", "Reach the level goal before your moves run out.", "Boosters help when you are stuck. Tap to start!" };
        // Each page becomes a hidden text named from its index, so index 0 gives "Scene1".
        panel.sceneArr = pages.Select((text, i) => Off(Kit.Text("Scene" + (i + 1), go.transform, text))).ToArray();
        return panel;
    }

    static RankPanel BuildRankPanel(Transform canvas)
    {
        var panel = Kit.Add<RankPanel>("rankPanel", canvas, false);
        panel.rankContainer = Kit.Ui("rankContainer", panel.transform);
        // The cell prefab is built once by the lambda; each cell has four hidden badges, badge1 to
        // badge4, each with its own rankTx child.
        panel.rankCellPrefab = Kit.Prefab("RankCell", go =>
        {
            var cell = go.AddComponent<RankCell>();
            cell.bg = Kit.Image("bg", go.transform);
            cell.selfBg = Kit.Image("selfBg", go.transform);
            cell.selfBg.gameObject.SetActive(false);
            cell.avatar = Kit.Image("avatar", go.transform);
            cell.nameTx = Kit.Text("nameTx", go.transform);
            cell.LevelTx = Kit.Text("LevelTx", go.transform);
            cell.LocationTx = Kit.Text("LocationTx", go.transform);
            cell.badgeSpArr = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                cell.badgeSpArr[i] = Kit.Image("badge" + (i + 1), go.transform).gameObject;
                Kit.Text("rankTx", cell.badgeSpArr[i].transform);
                cell.badgeSpArr[i].SetActive(false);
            }
            Kit.Fill(cell);
        }).GetComponent<RankCell>();
        CloseBtn(panel.gameObject);
        return panel;
    }

    // The local player's avatar choice: one cell per avatar (no script in the code reads them).
    static GameObject LocalNamePanel(Transform canvas, GameData gd)
    {
        var panel = Kit.Ui("localNameChangePanel", canvas, false);
        // The count of 13 must stay equal to the length of gd.avatarArr, which is indexed with i
        // here.
        for (int i = 0; i < 13; i++)
        {
            var cell = Kit.Add<ChoiseAvatarCell>("ChoiseAvatarCell" + i, panel.transform);
            cell.index = i;
            cell.avatarImg = Kit.Image("avatarImg", cell.transform);
            cell.avatarImg.sprite = gd.avatarArr[i];
            cell.toggleBtn = Kit.Toggle("toggleBtn", cell.transform);
        }
        CloseBtn(panel);
        return panel;
    }

    static FacebookProfilePanel ProfilePanel(Transform canvas, StartUIcontroller ui)
    {
        var p = Kit.Add<FacebookProfilePanel>("facebookprofilePanel", canvas, false);
        var t = p.transform;
        p.nameTx = Kit.Text("nameTx", t);
        p.starsTx = Kit.Text("starsTx", t);
        p.lvsTx = Kit.Text("lvsTx", t);
        p.locationTx = Kit.Text("locationTx", t);
        p.rankTx = Kit.Text("rankTx", t);
        p.startUIcontroller = ui;
        p.avatar = Kit.Add<BallonAvatarCell>("avatar", t);
        p.avatar.avatarImg = Kit.Image("avatarImg", p.avatar.transform);
        Kit.Button("LogOutBtn", t, p, "LogOutBtnClick");
        CloseBtn(p.gameObject);

        // The log-out confirmation; it does not close itself, so its buttons also hide it.
        p.noticePanel = Kit.Add<NoticePanel>("noticePanel", canvas, false);
        p.noticePanel.contentTx = Kit.Text("contentTx", p.noticePanel.transform, "Do you want to log out?");
        // The OK button both calls okBtnClick on the notice panel and deactivates it.
        Kit.Button("NoticeOkBtn", p.noticePanel.transform, p.noticePanel, "okBtnClick").onClick.AddPersistentListener(p.noticePanel.gameObject, "SetActive", false);
        CloseBtn(p.noticePanel.gameObject);
        return p;
    }
}
