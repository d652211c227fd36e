/*
 * Drives, inside a booted game host, components that no scene creates. Each test builds the
 * component's object tree with the Kit helpers and wires its buttons and toggles to methods by
 * name. It then clicks, waits or steps the engine and checks panels, labels, raised events, logged
 * network calls and saved settings. Boot gives each host a fresh temp directory unless one is
 * passed. Log hooks the engine's log callback so Count can tally lines of the form
 * "NetMessageManager.<call>". The DotArray and GlobalDataManager tests boot nothing and only read
 * static data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

// The parts no scene of this game calls: each is built the way its scene would hold it, in a running world.
public class RemainingPartsTests
{
    /// <summary>
    /// Each call yields a new path under the temp folder, named with a GUID in "N" form (32 hex
    /// digits, no dashes), so no two boots share save data unless a test passes the same path on
    /// purpose.
    /// </summary>
    static string Dir() { return Path.Combine(Path.GetTempPath(), "rest-" + System.Guid.NewGuid().ToString("N")); }

    /// <summary>
    /// Passing a directory lets a test boot a second time on the same save, which is how the pause
    /// test checks that the music setting persists.
    /// </summary>
    static GameHost Boot(string dir = null)
    {
        var host = new GameHost(dir ?? Dir(), 1);
        // The two-second wait lets the start screen finish its startup before the test touches
        // anything.
        host.Wait(2);
        return host;
    }

    // Everything the game logs from now on (the NetMessageManager stand-in logs each call).
    static List<string> Log()
    {
        var log = new List<string>();
        // Only the message text is kept; the stack trace and log type are dropped. The handler
        // stays subscribed, so the list keeps growing for as long as the test runs.
        Application.logMessageReceived += (m, s, t) => log.Add(m);
        return log;
    }

    /// <summary>
    /// Only exact matches count: Count(log, "CG_DelegateRequest") matches a line that is exactly
    /// "NetMessageManager.CG_DelegateRequest" and nothing longer.
    /// </summary>
    static int Count(List<string> log, string call) { return log.Count(l => l == "NetMessageManager." + call); }

    /// <summary>
    /// Walks the pause panel through settings, help, give-up, quit and continue. It checks which
    /// panel is active after each click, the events raised in order, the two network calls sent,
    /// and that the music choice survives a reboot on the same directory.
    /// </summary>
    [Fact]
    public void PauseGameControllerSwitchesPanelsMutesAndSendsRecords()
    {
        string dir = Dir();
        var host = Boot(dir);
        var log = Log();
        var events = new List<string>();
        // Each listener records its own key, so the list shows the order in which the events were
        // raised. Since C# 5 each foreach pass has its own k, so the three lambdas do not all see
        // the last key.
        foreach (var k in new[] { EventDispatcher.kInitSetting, EventDispatcher.kPauseGame, EventDispatcher.kResumeGame })
            EventDispatcher.AddEventListener<object>(k, a => events.Add(k));
        var c = Kit.Add<PauseGameController>("PausePanel");
        c.settingPanel = Kit.Ui("SettingPanel", c.transform, false);
        c.helpPanel = Kit.Ui("HelpPanel", c.transform, false);
        c.giveupPanel = Kit.Ui("GiveupPanel", c.transform, false);
        Kit.Button("SettingBtn", c.transform, c, "ClickSettingBtn");
        // AddPersistentListener binds the toggle to the controller method by name, the way a
        // scene's serialized listener would.
        Kit.Toggle("MusicToggle", c.settingPanel.transform, true).onValueChanged.AddPersistentListener(c, "updateMusicSetting");
        Kit.Toggle("SoundToggle", c.settingPanel.transform, true).onValueChanged.AddPersistentListener(c, "updateSFXSetting");
        Kit.Button("SettingCloseBtn", c.settingPanel.transform, c, "ClickCloseSettingBtn");
        Kit.Button("HelpBtn", c.transform, c, "GiveUpAndHelp");
        Kit.Button("GiveUpBtn", c.transform, c, "QuitGameConfirm");
        Kit.Button("QuitBtn", c.giveupPanel.transform, c, "ConfirmToQuitGame");
        Kit.Button("ContinueBtn", c.transform, c, "ContiueGame");
        // A WinPanel exists only so that confirming the quit can be checked: afterwards no object
        // of that name may remain.
        Kit.Ui("WinPanel");
        // One engine step runs the new components' first frame before the first click.
        Engine.Step();

        host.Run("click SettingBtn");
        Assert.True(c.settingPanel.activeSelf);
        host.Run("click MusicToggle");
        host.Run("click SoundToggle");
        // Both toggles started on, so one click each turns them off. The save must then report
        // both muted, and background music must have stopped.
        Assert.True(Helper.SV().isMuteBGM && Helper.SV().isMuteSXF);
        Assert.False(Helper.GD().BGMOpen.isPlaying);
        // The second click turns sound back on; the check that follows needs SFX unmuted while
        // constantMusic stays false.
        host.Run("click SoundToggle");
        Assert.False(PlayerSetting.Instance().constantMusic || Helper.SV().isMuteSXF);
        host.Run("click SettingCloseBtn");
        Assert.False(c.settingPanel.activeSelf);
        host.Run("click HelpBtn");
        Assert.True(c.helpPanel.activeSelf && !c.giveupPanel.activeSelf);
        host.Run("click GiveUpBtn");
        Assert.True(!c.helpPanel.activeSelf && c.giveupPanel.activeSelf);
        host.Run("click QuitBtn");
        Assert.DoesNotContain("WinPanel", Kit.All().Select(go => go.name));
        host.Run("click ContinueBtn");
        // Destroying the controller has to raise the second kResumeGame that the event list below
        // expects.
        Object.Destroy(c.gameObject);
        Engine.Step();
        Assert.Equal(new[] { "kInitSetting", "kPauseGame", "kResumeGame", "kResumeGame" }, events);
        // Over the whole walk only two calls with this prefix are allowed: one settings message,
        // then one current-level record.
        Assert.Equal(new[] { "NetMessageManager.CG_GM_Setting", "NetMessageManager.CG_RecordUserCurLevel" }, log.Where(l => l.StartsWith("NetMessageManager")));
        host.Quit();
        // The returned host is not needed; the reloaded setting is read through the PlayerSetting
        // singleton.
        Boot(dir);   // the music setting is kept
        Assert.False(PlayerSetting.Instance().constantMusic);
        // Sound was switched back on before the quit, so the reloaded SFX setting is on.
        Assert.True(PlayerSetting.Instance().constantSFX);
        Engine.Quit();
    }

    /// <summary>
    /// The gift panel requests gifts when it is activated. A server reply with three entries must
    /// then produce three cells. CollectAll must clear them and send one request per cell, and an
    /// empty reply must show the no-messages text. Give-back and close each have their own network
    /// call.
    /// </summary>
    [Fact]
    public void GiftPanelListsGiftsCollectsAllAndCloses()
    {
        var host = Boot();
        Helper.GD().messageList.Clear();   // this gift panel holds no GameSparks inbox
        var log = Log();
        var notices = 0;
        // Counts main-UI notices; exactly one is expected, by the time the panel is closed.
        EventDispatcher.AddEventListener<object>(EventDispatcher.kSetMainUiNoti, a => notices++);
        // The panel is created inactive so that contentNode and messageCell are set before
        // activation; the single CG_RelationRequestAndGifts checked after SetActive(true) depends
        // on that order.
        var p = Kit.Add<MessagePanel>("GiftPanel", null, false);
        p.contentNode = Kit.Ui("contentNode", p.transform).transform;
        // The cell prefab carries a MessageCellMgr whose otherMessageNode holds the text used for
        // the empty-inbox message.
        p.messageCell = Kit.Prefab("GiftCell", go =>
        {
            var cell = go.AddComponent<MessageCellMgr>();
            cell.otherMessageNode = Kit.Ui("otherMessageNode", go.transform);
            Kit.Text("otherMessageTx", cell.otherMessageNode.transform);
        });
        Kit.Button("CollectAllBtn", p.transform, p, "CollectAll");
        Kit.Button("GiveBackAllBtn", p.transform, p, "GiveBackAll");
        Kit.Button("GiftCloseBtn", p.transform, p, "Close");
        Kit.Fill(p);
        p.gameObject.SetActive(true);
        Assert.Equal(1, Count(log, "CG_RelationRequestAndGifts"));

        // The message types map to cell kinds: giveFiveLife and GiveTicket become give,
        // RequestReceive becomes ask. The cells keep the reply's entry order 1, 2, 3.
        EventDispatcher.TriggerEvent(EventDispatcher.S2C_Friend_Gifts_Requests,
            "{\"Gifts\":[{\"EntryId\":1,\"MessageType\":\"giveFiveLife\"},{\"EntryId\":2,\"MessageType\":\"RequestReceive\"},{\"EntryId\":3,\"MessageType\":\"GiveTicket\"}]}");
        var cells = p.contentNode.GetComponentsInChildren<MessageCellMgr>();
        Assert.Equal(new[] { MessageCellTpey.give, MessageCellTpey.ask, MessageCellTpey.give }, cells.Select(x => x.type));
        Assert.Equal(new[] { 1, 2, 3 }, cells.Select(x => x.messageData.entryId));
        host.Run("click CollectAllBtn");
        // A short wait lets the cells be removed after the collect.
        host.Wait(0.1f);
        Assert.Equal(0, p.contentNode.childCount);
        // The two give cells send two CG_CollectFriendGifts, and the one ask cell sends one
        // CG_DelegateRequest.
        Assert.Equal(2, Count(log, "CG_CollectFriendGifts"));
        Assert.Equal(1, Count(log, "CG_DelegateRequest"));

        EventDispatcher.TriggerEvent(EventDispatcher.S2C_Friend_Gifts_Requests, "{\"Gifts\":[]}");
        Assert.Contains("otherMessageTx: No more messages", host.Show());
        host.Run("click GiveBackAllBtn");
        Assert.Equal(1, Count(log, "CG_GetRequestToGive"));
        host.Run("click GiftCloseBtn");
        Assert.False(p.gameObject.activeSelf);
        Assert.Equal(1, notices);
        // Only GiveBackAll and Close ran since the earlier counts, yet both counts grew by one (2
        // to 3 and 1 to 2), so those steps send one more collect and one more delegate request
        // between them.
        Assert.Equal(3, Count(log, "CG_CollectFriendGifts"));
        Assert.Equal(2, Count(log, "CG_DelegateRequest"));
        Engine.Quit();
    }

    /// <summary>
    /// The goal labels follow goalCount and resultCount. Each animated update lowers the result by
    /// one, and at zero the goal is marked complete and further calls return null. The result
    /// panel's tween must then move three labels onto the top line, scaled to 0.8.
    /// </summary>
    [Fact]
    public void GoalBlockUiLabelsFollowCountsAndTheResultTweenReachesTheTopLine()
    {
        var host = Boot();
        var g = Kit.Fill(Kit.Add<GoalBlockUI>("GoalBlockUI"));
        var result = g.GetComponentInChildren<GoalBlockResultPanel>(true);
        result.gameObject.SetActive(true);
        // This position is the tween's target; each label must end within 0.01 of it.
        result._topLineTran.position = new Vector3(0, 5, 0);
        g.goalCount = 5;
        g.resultCount = 2;
        Assert.Contains("_goalCountLbl: 5", host.Show());
        Assert.Contains("_resultLbl: 2", host.Show());
        // The result count starts at 2, so half a second after one update the label reads 1.
        g.UpdateResultCurrentCountAnimate();
        host.Wait(0.5f);
        Assert.Contains("_resultLbl: 1", host.Show());
        g.UpdateResultCurrentCountAnimate();
        host.Wait(0.5f);
        g.UpdateResultCurrentCountAnimate();   // the count reached 0: the goal is complete
        host.Wait(0.5f);
        Assert.True(g.blockGoalComplete);
        Assert.Null(g.UpdateResultCurrentCountAnimate());

        // Three seconds is enough for the whole result-panel animation to finish.
        g.StartCoroutine(g.ResultPanelWaitForAnimate());
        host.Wait(3);
        foreach (var t in new[] { result._localCountLbl, result._countLbl, result._endCountLbl })
        {
            Assert.True(Vector3.Distance(t.transform.position, new Vector3(0, 5, 0)) < 0.01f);
            Assert.Equal(0.8f, t.transform.localScale.x, 3);
        }
        Engine.Quit();
    }

    /// <summary>
    /// Every pattern has 60 dot codes. SKDotString turns each code into a name followed by a comma,
    /// the last one included.
    /// </summary>
    [Fact]
    public void DotArrayGivesPatternsAndNamesTheirDots()
    {
        Assert.Equal(60, DotArray.ToArray(DotArrayType.dotArray3).Length);
        Assert.Equal(new[] { 0, 4, 0, 4, 0, 2, 5 }, DotArray.ToArray(DotArrayType.dotArray3).Take(7));
        Assert.NotEqual(DotArray.ToArray(DotArrayType.dotArray0), DotArray.ToArray(DotArrayType.dotArray2));
        Assert.Equal("ygreenDot,yyellowDot,ddarkDot,dotDefaultModel,cookieBlueDot,",
            DotArray.SKDotString(new[] { 0, 4, 2, 5, (int)BlockType.cookie3 }));
        // Worked example: 60 names each followed by a comma split into 61 parts, the last one
        // empty, so subtracting one gives back 60.
        Assert.Equal(60, DotArray.SKDotString(DotArray.ToArray(DotArrayType.dotArray5)).Split(',').Length - 1);
    }

    /// <summary>
    /// Instance must return the same object every time, with the win minimums copied from
    /// GameConstant.
    /// </summary>
    [Fact]
    public void GlobalDataManagerIsOneInstanceWithTheWinMinimums()
    {
        var m = GlobalDataManager.Instance();
        Assert.Same(m, GlobalDataManager.Instance());
        Assert.Equal(GameConstant.kWinItemMinNumber, m._winItemMinNumber);
        Assert.Equal(GameConstant.kWinItemMinMerge, m._winItemMinMerge);
    }

    /// <summary>
    /// After 0.5 s the object must sit at its start plus the offset, (1, 3, 0) within 0.05. After
    /// another 0.6 s it must be back exactly at (1, 2, 0).
    /// </summary>
    [Fact]
    public void BounceEffectMovesByTheOffsetAndBack()
    {
        var host = Boot();
        var go = Kit.Go("Bouncer");
        go.transform.position = new Vector3(1, 2, 0);
        TweenEffectUtils.goBounceEffect(go, new Vector3(0, 1, 0), 0.5f);
        host.Wait(0.5f);
        Assert.True(Vector3.Distance(go.transform.position, new Vector3(1, 3, 0)) < 0.05f);
        host.Wait(0.6f);
        Assert.Equal(new Vector3(1, 2, 0), go.transform.position);
        Engine.Quit();
    }

    /// <summary>
    /// The label reads 33.3 ms at 30 fps: 1000 ms / 30 frames ≈ 33.3 ms per frame, as the host
    /// steps the game.
    /// </summary>
    [Fact]
    public void FpsDisplayLabelShowsFrameTimeAndRate()
    {
        var host = Boot();
        Kit.Go("FPS").AddComponent<FPSDisplay>();
        host.Wait(3);
        Assert.Equal("33.3 ms (30 fps)", GUI.lastLabel);
        Engine.Quit();
    }

    /// <summary>
    /// After each engine step, every object in hideObjArr must be active exactly when the sibling
    /// SpriteRenderer is enabled.
    /// </summary>
    [Fact]
    public void AutoHideShowsItsObjectsOnlyWhileTheRendererIsVisible()
    {
        Boot();
        var go = Kit.Go("AutoHide");
        var r = go.AddComponent<SpriteRenderer>();
        r.enabled = false;
        var h = go.AddComponent<AutoHideScript>();
        h.hideObjArr = new[] { Kit.Go("Tip", go.transform), Kit.Go("Arrow", go.transform) };
        Engine.Step();
        Assert.All(h.hideObjArr, o => Assert.False(o.activeSelf));
        r.enabled = true;
        Engine.Step();
        Assert.All(h.hideObjArr, o => Assert.True(o.activeSelf));
        r.enabled = false;
        Engine.Step();
        Assert.All(h.hideObjArr, o => Assert.False(o.activeSelf));
        Engine.Quit();
    }

    /// <summary>
    /// Holding up for one second spins the wheel to a negative x angular velocity below -40 and
    /// rotates the transform. Holding down for 1.2 s must outweigh that. The spin is passed to the
    /// material as _MotionAmount.
    /// </summary>
    [Fact]
    public void WheelSpinsWithTheArrowKeysAndPassesItsSpinToTheMaterial()
    {
        var host = Boot();
        var go = Kit.Go("Wheel");
        go.AddComponent<Rigidbody>();
        var w = go.AddComponent<ExampleWheelController>();
        w.acceleration = 50;
        w.motionVectorRenderer = Kit.Go("MotionVectors", go.transform).AddComponent<SpriteRenderer>();
        var rb = go.GetComponent<Rigidbody>();
        Input.SetKey(KeyCode.UpArrow, true);
        host.Wait(1);
        Input.SetKey(KeyCode.UpArrow, false);
        Assert.True(rb.angularVelocity.x < -40);   // past Rigidbody's default cap of 7
        Assert.NotEqual(Quaternion.identity, go.transform.rotation);
        Assert.Equal(0.25f, w.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        Input.SetKey(KeyCode.DownArrow, true);
        host.Wait(1.2f);
        Input.SetKey(KeyCode.DownArrow, false);
        // An extra step after the key is released lets the controller write the final velocity to
        // the material before it is read.
        Engine.Step();
        float m = w.motionVectorRenderer.material.GetFloat("_MotionAmount");
        // The stored amount must equal -angularVelocity.x / 100 to three decimals. With x positive
        // after the longer down press, the amount comes out negative.
        Assert.Equal(-rb.angularVelocity.x / 100, m, 3);
        Assert.True(m < 0);
        Engine.Quit();
    }

    /// <summary>
    /// Get caches one material per shader name and names it "PostFX - " plus the part after the
    /// last slash: "Hidden/Post FX/Uber Shader" gives "PostFX - Uber Shader" and "Blit" gives
    /// "PostFX - Blit". Dispose destroys the cached materials and empties the cache.
    /// </summary>
    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShaderUntilDisposed()
    {
        Boot();
        var f = new MaterialFactory();
        var uber = f.Get("Hidden/Post FX/Uber Shader");
        Assert.Same(uber, f.Get("Hidden/Post FX/Uber Shader"));
        Assert.Equal("PostFX - Uber Shader", uber.name);
        var plain = f.Get("Blit");
        Assert.Equal("PostFX - Blit", plain.name);
        f.Dispose();
        Engine.Step();
        // The engine overloads == so that a destroyed object compares equal to null even though
        // the C# reference still exists; the step lets the destruction take effect.
        Assert.True(uber == null && plain == null);
        // With the cache emptied, the same shader name now yields a new material.
        Assert.NotSame(uber, f.Get("Hidden/Post FX/Uber Shader"));
        Engine.Quit();
    }

    /// <summary>
    /// The first host on the directory only creates the save and quits, so Play on the second start
    /// counts as a later play and opens the Map instead of level one.
    /// </summary>
    static GameHost ToMap(string dir)
    {
        new GameHost(dir, 1).Quit();   // the first start saves; Play on a later start opens the Map
        var host = Boot(dir);
        host.Run("click englishPlayBtn");
        host.Wait(2);
        return host;
    }

    /// <summary>
    /// TestBtn takes one life (5 to 4) and raises Magic Candy from locked (-1) to 0; TestBtnPlus
    /// gives the life back, to 5.
    /// </summary>
    [Fact]
    public void MapTestButtonsTakeALifeAddBoostersAndGiveItBack()
    {
        var host = ToMap(Dir());
        host.Run("click TestBtn");
        Assert.Contains("lifeTx: 4", host.Show());
        Assert.Equal(0, Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_MagicCandy));   // locked (-1) + 1
        host.Run("click TestBtnPlus");
        Assert.Contains("lifeTx: 5", host.Show());
        Assert.Equal(5, Helper.GD().LifeNum);
        Engine.Quit();
    }
}
