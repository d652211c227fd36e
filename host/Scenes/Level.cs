// The "Level" scene: the board root (ControllerManager; the GameController is added at run time) and the
// master canvas with the UIController, its HUD, panels, effects and tutorials.
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Camera comes first so the scene has its camera and event system; GameData.SD() supplies the
    /// board size used to place the background.
    /// </summary>
    static void BuildLevel()
    {
        Camera();
        var sd = GameData.SD();
        var canvas = Canvas("MasterCanvas");
        var cm = Kit.Go("ControllerManager").AddComponent<ControllerManager>();
        cm.masterCanvas = canvas.gameObject;
        var uc = canvas.gameObject.AddComponent<UIController>();
        // Copies each levelFx prefab into the public UIController field of the same name; levelFx
        // is filled by LevelPrefabs, and a name without an entry leaves its field for Fill.
        foreach (var f in typeof(UIController).GetFields())
            if (levelFx.TryGetValue(f.Name, out var fx)) f.SetValue(uc, fx);
        uc.scoreColorArr = new[] { Color.red, Color.green, Color.blue, Color.yellow, new Color(1f, 0f, 1f), new Color(1f, 0.5f, 0f), Color.white, Color.gray };
        uc.StarYellow = Kit.Sprite("StarYellow");

        // The board background, placed where GameController.Start centres the board (the keep panel and magic
        // candy effects are put at board coordinates under it).
        uc.blockSquareBG = Kit.Ui("BlockSquareBG", canvas);
        Kit.Tween(uc.blockSquareBG, DOTweenAnimation.AnimationType.Scale, new Vector3(0.8f, 0.8f, 1f), 0.5f);
        // Traced with 8 columns, 10 rows and a 1 by 1 block size: x = -8 * 1 / 2 + 0.515 = -3.485
        // and y = -(10 + 1) * 1 / 1.8 ≈ -6.11.
        uc.blockSquareBG.transform.position = new Vector3(-sd.maxRowAndColumn.column * GameData.blockSize.width / 2 + 0.515f,
            -(sd.maxRowAndColumn.row + 1) * GameData.blockSize.height / 1.8f);
        uc.effectLayer = Kit.Ui("EffectLayer", canvas);

        // Top bar: level, moves, score, star bar, options.
        var top = uc.TopPanel = Kit.Ui("TopPanel", canvas);
        // The top bar's tween moves it to local (0, 3, 0); the bottom bar's moves it to (0, -3,
        // 0).
        Kit.Tween(top, DOTweenAnimation.AnimationType.LocalMove, new Vector3(0, 3, 0), 0.5f);
        uc.levelNumTxt = Kit.Text("Level", top.transform);
        uc.moveTxt = Kit.Text("Moves", top.transform);
        uc.scoreTxt = Kit.Text("Score", top.transform, "0");
        uc.StarBarFillAmount = Kit.Image("StarBar", top.transform);
        // Three star images, Star1 to Star3.
        uc.starArr = Enumerable.Range(1, 3).Select(i => Kit.Image("Star" + i, top.transform)).ToArray();
        var options = OptionPanel(top.transform);
        uc.optionBtn = options.optionBtn;
        // The first option-menu button also calls QuitGameBtnClick on the UIController.
        options.optionMenuBtnArr[0].GetComponent<Button>().onClick.AddPersistentListener(uc, "QuitGameBtnClick");

        // Bottom bar: goal (target score or collect goals), booster buttons, help.
        var bottom = uc.BottomPanel = Kit.Ui("BottomPanel", canvas);
        // The bottom bar gets its own Canvas on the "UI" sorting layer.
        bottom.AddComponent<Canvas>().sortingLayerName = "UI";
        Kit.Tween(bottom, DOTweenAnimation.AnimationType.LocalMove, new Vector3(0, -3, 0), 0.5f);
        // The score target and the goal bar both start hidden under the bottom bar.
        uc.targetScoreTxt = Kit.Text("TargetScore", Kit.Ui("Target", bottom.transform, false).transform);
        var goalBar = Kit.Ui("GoalBar", bottom.transform, false);
        uc.collectImgArr = new GameObject[4];
        uc.collectTxArr = new GameObject[4];
        uc.collectTriksArr = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            var slot = Kit.Ui("Goal" + i, goalBar.transform, false);
            var goal = slot.AddComponent<GoalBlockUI>();
            uc.collectImgArr[i] = Kit.Image("GoalIcon" + i, slot.transform).gameObject;
            uc.collectTxArr[i] = Kit.Text("GoalCount" + i, slot.transform, "0").gameObject;
            uc.collectTriksArr[i] = Kit.Text("GoalDone" + i, slot.transform, "done").gameObject;
            uc.collectTriksArr[i].SetActive(false);
            // The goal's private label and icon are set before Kit.Fill(goal), so Fill leaves them
            // alone and fills only the rest; the done marker starts hidden.
            SetField(goal, "_goalCountLbl", uc.collectTxArr[i].GetComponent<Text>());
            SetField(goal, "_goalIcon", uc.collectImgArr[i].GetComponent<Image>());
            Kit.Fill(goal);
        }
        string[] boosters = { "HammerBtn", "SwitchBtn", "AddMovesBtn", "RandomBoomBtn", "BlueCandyBtn" };
        var boosterBtns = new BoosterBtn[5];
        for (int i = 0; i < 5; i++)
        {
            var b = boosterBtns[i] = Kit.Add<BoosterBtn>(boosters[i], bottom.transform);
            b.transform.position = new Vector3(-2.4f + 1.2f * i, -6f);
            // BoosterType comes from the index, so the boosters array must follow that enum's
            // order; the buttons sit at x -2.4, -1.2, 0, 1.2 and 2.4 on y -6, with help at 3.2.
            b.boosterType = (BoosterType)i;
            b.itemImg = b.gameObject.AddComponent<Image>();
            b.itemUnlock = Kit.Ui("Unlocked", b.transform);
            b.amount = Kit.Ui("Amount", b.itemUnlock.transform);
            // Child names follow the button's: HammerBtn gives HammerNum, HammerPlus and
            // HammerLocked.
            b.itemNumTx = Kit.Text(boosters[i].Replace("Btn", "Num"), b.amount.transform);
            b.NumSign = Kit.Ui("NumSign", b.itemUnlock.transform);
            b.plusSign = Kit.Text(boosters[i].Replace("Btn", "Plus"), b.itemUnlock.transform, "+").gameObject;
            b.itemLock = Kit.Text(boosters[i].Replace("Btn", "Locked"), b.transform, "locked").gameObject;
            // Wire adds a Button to the BoosterBtn object; its click passes that BoosterBtn to
            // BoosterBtnClick.
            Kit.Wire(b.gameObject, uc, "BoosterBtnClick", b);
        }
        var help = Kit.Button("HelpBtn", bottom.transform, uc, "HelpBtnClick");
        help.transform.position = new Vector3(3.2f, -6f);
        // Five booster buttons, then help last; HowToPlay, called later, takes Last() as the help
        // button, so this must be set first and keep that order.
        uc.buttomBtnArr = boosterBtns.Select(b => b.GetComponent<Button>()).Append(help).ToArray();

        // Goal intro (the mode controllers show it and hide it after 8 s; hiding it starts play).
        var intro = uc.targetDescriptionContainer = Kit.Ui("GoalIntro", canvas, false);
        Kit.Tween(intro, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.5f);
        // Both description texts hold format slots ({0}, {1}) and start hidden inside the hidden
        // intro.
        uc.targetScoreDescriptionTx = Kit.Text("TargetDescription", intro.transform, "Score {0} points in {1} moves!").gameObject;
        uc.targetCollectDescriptionTx = Kit.Text("CollectDescription", intro.transform, "Collect all the goals in {0} moves!").gameObject;
        uc.targetScoreDescriptionTx.SetActive(false);
        uc.targetCollectDescriptionTx.SetActive(false);

        // Hide returns the object it has just deactivated.
        uc.hammerDes = Hide(Kit.Text("HammerDescription", canvas, "Tap a ball to smash it."));
        uc.switchDes = Hide(Kit.Text("SwitchDescription", canvas, "Tap two balls to swap them."));
        uc.HappyTimeLab = Hide(Kit.Text("HappyTime", canvas, "Happy Time!"));
        uc.LevelCompleteSign = Hide(Kit.Text("LevelCompleteSign", canvas, "Level Complete!"));
        uc.LevelFailedSign = Kit.Text("LevelFailedSign", canvas, "Level Failed").gameObject;
        Kit.Tween(uc.LevelFailedSign, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.5f);
        uc.LevelFailedSign.SetActive(false);
        uc.ipadScaleItems = Kit.Ui("IpadScaleItems", canvas);
        uc.iphonexCover = Kit.Ui("IphonexCover", canvas, false);

        // Panels.
        uc.levelSelectedPopup = LevelPopup(canvas);
        uc.buyLivesPanel = BuyLives(canvas);
        uc.buyCoinShopPanel = CoinShop(canvas);
        uc.boosterShop = BoosterShopPanel(canvas);
        // Closing the booster shop also calls ResemeTotalGame on the UIController.
        uc.boosterShop.transform.Find("BoosterShopCloseBtn").GetComponent<Button>().onClick.AddPersistentListener(uc, "ResemeTotalGame");
        uc.dimScreen = Kit.Image("DimScreen", canvas).gameObject;
        // The dim has its own Canvas and starts hidden; both out-of panels share it.
        uc.dimScreen.AddComponent<Canvas>();
        uc.dimScreen.SetActive(false);

        uc.boosterLockPanel = Kit.Add<BoosterLockPanel>("BoosterLockPanel", canvas, false);
        uc.boosterLockPanel.itemDescriptionTx = Kit.Text("LockDescription", uc.boosterLockPanel.transform);
        // The close button's listeners run in order: SetActive(false) on the panel, then the
        // ResemeTotalGame and HideDim calls PanelClose adds.
        PanelClose(Kit.Button("LockCloseBtn", uc.boosterLockPanel.transform, uc.boosterLockPanel.gameObject, "SetActive", false), uc);

        uc.OutOfMovePanel = Kit.Ui("OutOfMovePanel", canvas, false);
        // The open and close tweens are added before the OutOfMovePanel script that plays them.
        OpenClose(uc.OutOfMovePanel);
        var oom = uc.OutOfMovePanel.AddComponent<OutOfMovePanel>();
        oom.dim = uc.dimScreen;
        oom.chatBubble = ChatBubble(oom.transform, "Are you sure? You will lose a life!");
        Kit.Text("OutOfMovesTitle", oom.transform, "Out of moves!");
        Kit.Button("GiveUpBtn", oom.transform, oom, "GiveUpBtnClick");
        oom.playOnBtn = Kit.Button("PlayOnBtn", oom.transform, oom, "PlayOnBtnClick").gameObject;
        // Object names differ across panels (GiveUpBtn, RangeGiveUpBtn), because click picks the
        // first active object with a name.
        oom.shareAndPlayOnBtn = Kit.Button("ShareAndPlayOnBtn", oom.transform, oom, "ShareAndPlayOnBtnClick").gameObject;

        // The field is OutOfRangePanle; the object it holds is named OutOfRangePanel.
        uc.OutOfRangePanle = Kit.Ui("OutOfRangePanel", canvas, false);
        OpenClose(uc.OutOfRangePanle);
        var oor = uc.OutOfRangePanle.AddComponent<OutOfRangePanel>();
        oor.dim = uc.dimScreen;
        oor.chatBubble = ChatBubble(oor.transform, "Are you sure? You will lose a life!");
        Kit.Text("OutOfRangeTitle", oor.transform, "No more room!");
        Kit.Button("RangeGiveUpBtn", oor.transform, oor, "GiveUpBtnClick");
        Kit.Button("RestartBtn", oor.transform, oor, "RestartBtnClick");

        uc.LevelCompletePanel = Kit.Ui("WinPanel", canvas, false);
        var win = uc.LevelCompletePanel.AddComponent<WinPopupScript>();
        // The win panel is given the same level popup as the UIController.
        win.levelSelectedPopup = uc.levelSelectedPopup;
        win.levelTx = Kit.Text("WinLevel", win.transform, "Level {0}");
        // Win and failed panels both get ResultScoreNum and LevelNum; only an active panel's
        // labels show up in show, Find and click.
        ResultLabels(win.transform);
        win.starsYellowArr = Enumerable.Range(1, 3).Select(i => Hide(Kit.Image("WinStar" + i, win.transform))).ToArray();
        win.repeatButton = Kit.Button("RepeatBtn", win.transform, win, "RepeatBtnClick").gameObject;
        win.nextButton = Kit.Button("NextBtn", win.transform, win, "NextBtnClick").gameObject;
        // NextBtn and NextBigBtn call the same NextBtnClick.
        win.nextButtonBig = Kit.Button("NextBigBtn", win.transform, win, "NextBtnClick").gameObject;
        win.shareBtn = Kit.Button("ShareBtn", win.transform, win, "ShareBtnClick").gameObject;

        uc.LevelFailedPanel = Kit.Ui("LevelFailedPanel", canvas, false);
        ResultLabels(uc.LevelFailedPanel.transform);
        // Persistent listeners run in the order added: the failed panel is hidden first, then
        // RepeatGame runs on the UIController.
        Kit.Button("RetryBtn", uc.LevelFailedPanel.transform, uc.LevelFailedPanel, "SetActive", false).onClick.AddPersistentListener(uc, "RepeatGame");
        Kit.Button("FailedCloseBtn", uc.LevelFailedPanel.transform, uc, "CloseBtnClick");

        uc.QuitGamePanel = Kit.Ui("QuitGamePanel", canvas, false);
        Kit.Text("QuitQuestion", uc.QuitGamePanel.transform, "Quit the level? You will lose a life.");
        // Yes calls CloseBtnClick, the same method as FailedCloseBtn; No hides the panel and
        // resumes.
        Kit.Button("QuitYesBtn", uc.QuitGamePanel.transform, uc, "CloseBtnClick");
        PanelClose(Kit.Button("QuitNoBtn", uc.QuitGamePanel.transform, uc.QuitGamePanel, "SetActive", false), uc);

        uc.addMoveEffect = AddMoves(canvas);
        uc.howToPanel = HowToPlay(canvas, uc);
        uc.playerGuide = Guide(canvas, boosterBtns);
        // Both test buttons are active, so show lists them and click reaches them.
        Kit.Button("TestBtnHammer", canvas, uc, "TestBtnClickHammer");
        Kit.Button("TestBtn", canvas, cm, "TestButtonClick");
        // Runs after every field above is set, so Fill only fills what is still null.
        Kit.Fill(uc);
        // From here on show prints the board whenever "Level" is active.
        GameHost.BoardView = BoardView;
    }

    static GameObject Hide(Component c)
    {
        c.gameObject.SetActive(false);
        return c.gameObject;
    }

    // A private serialized field, as the inspector sets it.
    static void SetField(object o, string name, object value)
    {
        // The field must be declared on the object's own runtime type; otherwise GetField returns
        // null and SetValue throws a NullReferenceException.
        o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
    }

    // A close button that also lifts the pause and the dim the UIController set when it opened the panel.
    static void PanelClose(Button b, UIController uc)
    {
        b.onClick.AddPersistentListener(uc, "ResemeTotalGame");
        b.onClick.AddPersistentListener(uc, "HideDim");
    }

    // "open" and "close" tweens; "close" hides the panel.
    static void OpenClose(GameObject panel)
    {
        Kit.Tween(panel, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.3f, "open");
        // Both tweens scale to one over 0.3 s; they are told apart by id, and only the close
        // tween's completion deactivates the panel.
        Kit.Tween(panel, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.3f, "close").onComplete.AddPersistentListener(panel, "SetActive", false);
    }

    static GameObject ChatBubble(Transform parent, string text)
    {
        var go = Kit.Text("ChatBubble", parent, text).gameObject;
        Kit.Tween(go, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.3f);
        go.SetActive(false);
        return go;
    }

    static void ResultLabels(Transform panel)
    {
        Kit.Text("ResultScoreNum", panel);
        Kit.Text("LevelNum", panel);
    }

    // The +moves effect: its clip sends six AddOneMove and then Close; the effect starts it itself.
    static AddMoveEffect AddMoves(Transform canvas)
    {
        var go = Kit.Ui("AddMoveEffect", canvas, false);
        var clip = go.AddComponent<Animation>();
        clip.playAutomatically = false;
        // Events at 0.6, 0.8, 1.0, 1.2, 1.4 and 1.6 s send AddOneMove, matching the +6 label, then
        // Close at 2 s.
        for (int i = 0; i < 6; i++) clip.AddEvent(0.6f + 0.2f * i, "AddOneMove");
        clip.AddEvent(2f, "Close");
        var e = go.AddComponent<AddMoveEffect>();
        e.moreGroupEffect = Kit.Ui("MoreGroupEffect", go.transform);
        e.moreGroupEffect1 = Kit.Ui("MoreGroupEffect1", go.transform);
        e.moreGroupCharge = Kit.Ui("MoreGroupCharge", go.transform);
        Kit.Text("AddMovesLabel", go.transform, "+6 Moves");
        return e;
    }

    // How to play (level 1 and Help): a tap flips a page; after the last one the "close" tween hides it.
    static HowToPlayPanel HowToPlay(Transform canvas, UIController uc)
    {
        var go = Kit.Image("HowToPlayPanel", canvas).gameObject;
        go.SetActive(false);
        // There is no open tween: the panel is opened by SetActive, and the close tween's
        // completion hides it again.
        Kit.Tween(go, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.3f, "close").onComplete.AddPersistentListener(go, "SetActive", false);
        var p = go.AddComponent<HowToPlayPanel>();
        string[] pages = { "Tap the screen to turn the falling balls.", "Swipe left or right to move them, swipe down to drop them.",
            "Three or more balls of one colour in a row are cleared. Tap to play!" };
        // Pages are HowToPage1 to HowToPage3, each hidden and given its own GuideVideoPlayer with
        // a RawImage.
        p.sceneArr = pages.Select((t, i) => Hide(Kit.Text("HowToPage" + (i + 1), go.transform, t))).ToArray();
        foreach (var page in p.sceneArr)
        {
            var video = Kit.Add<GuideVideoPlayer>("GuideVideo", page.transform);
            video.image = video.gameObject.AddComponent<RawImage>();
            video.videoToPlay = UnityEngine.Video.VideoClip.Create(page.name, 4);
        }
        // The help button both calls HelpBtnClick and activates this panel; it must already be
        // last in buttomBtnArr.
        uc.buttomBtnArr.Last().onClick.AddPersistentListener(go, "SetActive", true);
        return p;
    }

    // The helper character's guide: 37 scenes; the booster unlock ones make the player tap the highlighted button.
    static PlayerGuildeScript Guide(Transform canvas, BoosterBtn[] boosters)
    {
        var p = Kit.Add<PlayerGuildeScript>("PlayerGuide", canvas, false);
        p.dim = Kit.Image("GuideDim", p.transform).gameObject;
        p.blockClickImg = Kit.Image("BlockClickImg", p.transform);
        p.tapToContinueTx = Kit.Text("TapToContinue", p.transform, "Tap to continue");
        var texts = new System.Collections.Generic.Dictionary<int, string>
        {
            [0] = "Hi! I will show you how to play.", [1] = "Turn and move the falling balls to match colours.",
            [2] = "Match four or more to make a special ball.", [36] = "Every drop uses one move.", [3] = "Reach the goal before the moves run out!",
            [5] = "Collect the balls shown at the bottom.", [10] = "Tap the box to keep a group for later.",
        };
        // Forced-click scenes (phone, iPad, iPhone X) and the booster button each highlights.
        int[][] forced = { new[] { 6, 16, 28 }, new[] { 7, 17, 29 }, new[] { 11, 21, 33 }, new[] { 8, 18, 30 }, new[] { 9, 19, 31 } };
        p.sceneArr = new GameObject[37];
        for (int i = 0; i < 37; i++)
        {
            // Scene i is named GuideScene i and starts hidden; a scene without an entry in texts
            // gets an empty string.
            p.sceneArr[i] = Kit.Text("GuideScene" + i, p.transform, texts.TryGetValue(i, out var t) ? t : "").gameObject;
            p.sceneArr[i].SetActive(false);
            // Row k of forced belongs to boosters[k]; FindIndex gives -1 for scenes in no row.
            // E.g. scene 17 is in row 1, so it points at SwitchBtn and reads "The Switch booster
            // is unlocked. Tap it!".
            int k = System.Array.FindIndex(forced, f => f.Contains(i));
            if (k < 0) continue;
            var btn = boosters[k];
            p.sceneArr[i].GetComponent<Text>().text = "The " + btn.name.Replace("Btn", "") + " booster is unlocked. Tap it!";
            var scene = p.sceneArr[i].AddComponent<PlayerGuildeScene>();
            scene.needClickBtn = btn.gameObject;
            // The mask child sits on the button's world position, with a 1.1 by 1.1 collider over
            // it.
            scene.lightMask = Kit.Ui("mask", p.sceneArr[i].transform);
            scene.lightMask.AddComponent<SpriteMask>();
            scene.lightMask.AddComponent<BoxCollider2D>().size = new Vector2(1.1f, 1.1f);
            scene.lightMask.transform.position = btn.transform.position;
        }
        return p;
    }
}
