// Friends, inbox, rank, leaderboard uploads and sharing against the server stand-in.
// What reached the server is read from its "[GS]" lines on stderr.
using System;
using System.IO;
using System.Linq;
using GameSparks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : IDisposable
{
    /// <summary>
    /// Every line written to stderr while one test runs collects here, since the constructor points
    /// Console.Error at it; GS reads its text back.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The stderr writer from before the test, kept so Dispose can put it back; otherwise later
    /// tests would keep writing into this instance's log.
    /// </summary>
    readonly TextWriter err = Console.Error;
    /// <summary>
    /// A fresh folder per instance, so each test's save files and server data start empty and never
    /// meet another test's.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set by Map or by the test itself; it stays null in a test that opens no host, hence the null
    /// check in Dispose.
    /// </summary>
    GameHost host;

    public OnlineTests() => Console.SetError(log);

    public void Dispose()
    {
        // The host quits before stderr is restored, so anything written while it shuts down still
        // lands in this test's log and not on the console.
        host?.Quit();
        Console.SetError(err);
        // DataPath is static and outlives the instance; clearing it keeps one test's edited server
        // data from reaching the next test.
        LocalServer.DataPath = null;
    }

    /// <summary>
    /// Keeps only lines starting "[GS] " that contain key, trimmed so a trailing '\r' cannot break
    /// the exact-match asserts. An empty key passes every [GS] line, which the inbox test uses to
    /// get the whole log.
    /// </summary>
    string[] GS(string key) => log.ToString().Split('\n').Where(l => l.StartsWith("[GS] ") && l.Contains(key)).Select(l => l.Trim()).ToArray();

    // The shipped server data, changed for this test.
    void Data(Action<JObject> edit)
    {
        // The server data copied next to the test binaries, parsed fresh on each call so edits
        // never carry over.
        var d = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameSparks", "server.json")));
        // edit changes d in place; nothing is returned.
        edit(d);
        Directory.CreateDirectory(dir);
        // Assigns DataPath and writes the file in one step; it has to run before a host starts,
        // which is why tests call Data ahead of Map.
        File.WriteAllText(LocalServer.DataPath = Path.Combine(dir, "server-data.json"), d.ToString());
    }

    static void Friend(JObject d, string id, string name, int level, int avatar, string fb = null)
    {
        // idNumber is derived from the level, e.g. level 12 gives 3012; stars are always 9.
        var p = new JObject { ["userId"] = id, ["idNumber"] = 3000 + level, ["displayName"] = name, ["level"] = level, ["stars"] = 9, ["avatarId"] = avatar };
        // With fb null the key is left out entirely, so the player counts as a plain friend and
        // not a Facebook one.
        if (fb != null) p["fb"] = fb;
        ((JArray)d["players"]).Add(p);
        ((JArray)d["friends"]).Add(id);
    }

    // A first start (saved), then a second start whose Play opens the map.
    void Map(string lang = "English")
    {
        // The first host quits at once so its save is written; only the second start opens with
        // the saved state that leads its Play button to the map.
        new GameHost(dir, 1, lang).Quit();
        host = new GameHost(dir, 1, lang);
        host.Wait(2);
        // The button name follows the language passed in: any value other than "English" clicks
        // chinesePlayBtn.
        host.Run(lang == "English" ? "click englishPlayBtn" : "click chinesePlayBtn");
        host.Wait(2);
    }

    /// <summary>
    /// Components of type T on every object Kit.All returns, in that order; the tests index rows by
    /// this order.
    /// </summary>
    static T[] Live<T>() where T : Component => Kit.All().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    static string Names<T>(Func<T, Text> tx) where T : Component => string.Join(",", Live<T>().Select(c => tx(c).text));
    static Sprite Avatar(int id) => Helper.GD().GetAvatarSprite(id);

    // A tap on the button named name inside one row (rows share their buttons' names).
    void Press(Component row, string name)
    {
        // Takes the first button with this name that is active in the hierarchy, so a hidden copy
        // in the row is skipped; First throws if none is active.
        var b = row.GetComponentsInChildren<Button>().First(x => x.name == name && x.gameObject.activeInHierarchy);
        // The click goes to the button object itself and not to a screen point or a global name
        // lookup, so it reaches this row even though every row has a button of the same name.
        ExecuteEvents.Execute(b.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        host.Wait(0.2f);
    }

    [Fact]
    public void FriendsPanelShowsOneTabAtATimeAndTurnsMapClicksOff()
    {
        Map();
        // Lists which of the three tab views exist right now, in a fixed order, so a single name
        // means exactly one tab is open.
        string Views() => string.Join(",", new[] { "MyFriendsView", "SuggestView", "AddFriendView" }.Where(n => Kit.All().Any(g => g.name == n)));
        host.Run("click MyFriendBtn");
        Assert.Equal("MyFriendsView", Views());
        host.Run("click Level1");
        Assert.DoesNotContain("LevelSelectedPopup", host.Show());
        // The tab buttons are named "2" and "3".
        host.Run("click 2");
        Assert.Equal("SuggestView", Views());
        host.Run("click 3");
        Assert.Equal("AddFriendView", Views());
        host.Run("click FriendsCloseBtn");
        host.Run("click Level1");
        Assert.Contains("LevelSelectedPopup", host.Show());
    }

    [Fact]
    public void MyFriendsAreRankedSendALifeOnceAndASwipeRemovesOne()
    {
        // Eve is level 12 with avatar 3, and her fb id makes her a Facebook friend.
        Data(d => Friend(d, "p5", "Eve", 12, 3, "fb5"));
        Map();
        host.Run("click MyFriendBtn");
        host.Wait(1);
        var rows = Live<FriendCell>();
        // Anna and Ben come from the server data as shipped; the player's own row is named Player
        // plus the id number and comes last.
        Assert.Equal("Anna,Ben,Eve,Player" + Helper.SV().userIdNumber, Names<FriendCell>(c => c.nameTx));
        Assert.Matches("rankTx: 1\n  nameTx: Anna(.|\n)*rankTx: 2\n  nameTx: Ben(.|\n)*rankTx: 3\n  nameTx: Eve", host.Show());
        // rows[3] is the player's own row: highlighted, with no button to send a life to oneself.
        Assert.True(rows[3].selfBackground.activeSelf && !rows[3].sendLifeBtn.activeSelf);

        Press(rows[0], "SendLifeBtn");
        // Exactly one request, naming Anna as p1.
        Assert.Equal(new[] { "[GS] LogEventRequest SendLifeRequest {\"UserId\":\"p1\"}" }, GS("SendLifeRequest"));
        Assert.True(rows[0].sentTx.gameObject.activeSelf && !rows[0].sendLifeBtn.activeSelf);
        Assert.True(Helper.SV().friendLifeSendRecordDic.ContainsKey("p1"));

        // rows[2] is Eve, the one with an fb id.
        Press(rows[2], "RemoveFriendBtn"); // a Facebook friend stays
        Assert.Contains("You can't remove Facebook friend", host.Show());
        float y = rows[1].transform.position.y;
        // A leftward drag along Ben's row from x 1 to x -1.5 slides the row open to show its
        // remove button.
        host.Drag(1, y, -1.5f, y);
        host.Wait(0.5f);
        Assert.True(rows[1].cellContainer.transform.localPosition.x < -190);
        Press(rows[1], "RemoveFriendBtn");
        Assert.Contains("remove Ben from your friends list?", host.Show());
        host.Run("click YesBtn");
        host.Wait(1);
        Assert.Equal(new[] { "[GS] LogEventRequest DeleteFriendRequest {\"UserId\":\"p2\"}" }, GS("DeleteFriendRequest"));
        Assert.Equal("Anna,Eve,Player" + Helper.SV().userIdNumber, Names<FriendCell>(c => c.nameTx));
        // The row list is reused: rows[2] now stands where Ben's row stood before.
        Assert.Equal(y, rows[2].transform.position.y, 3);
        // The second badge of that row shows rank 2, Eve's rank now that Ben is gone.
        Assert.Equal("2", rows[2].badgeArr[1].GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void SuggestedFriendsShowTheirAvatarsAndAddSendsOnlyTheTickedOnesOnce()
    {
        Map();
        host.Run("click MyFriendBtn");
        host.Run("click 2");
        host.Wait(1);
        var cells = Live<SuggestFriendCell>();
        Assert.Equal("Chen,Dora", Names<SuggestFriendCell>(c => c.nameTx));
        // Chen shows avatar 1 and Dora avatar 7, in cell order.
        Assert.Equal(new[] { Avatar(1), Avatar(7) }, cells.Select(c => c.avatarImg.sprite));
        // The click goes to the first toggle of that name, which is Chen's row.
        host.Run("click SuggestToggle"); // untick Chen
        host.Run("click AddFriendsBtn");
        Assert.True(cells[1].requestSentTx.gameObject.activeSelf);
        host.Run("click CheckAllToggle");
        host.Run("click AddFriendsBtn");
        host.Wait(0.5f);
        // Two requests in all: Dora's from the first Add, then only Chen's after CheckAll, because
        // Dora's request was already sent.
        Assert.Equal(new[] { "{\"userId\":\"p4\"}", "{\"userId\":\"p3\"}" }, GS("AddFriendsRequest").Select(l => l.Split(' ').Last()));
    }

    [Fact]
    public void SearchShowsAPlayerByIdAddsHimAndCopyPutsMyId()
    {
        Map();
        host.Run("click MyFriendBtn");
        host.Run("click 3");
        // An id that no player has.
        host.Run("type IdNumberInputField 99999");
        host.Wait(0.5f);
        Assert.Contains("messageTx: Player Not Found!", host.Show());
        // Gives the message time to go before the next search.
        host.Wait(3);
        // 1002 is Ben's id number.
        host.Run("type IdNumberInputField 1002");
        host.Run("click SearchBtn");
        host.Wait(0.5f);
        string s = host.Show();
        foreach (var t in new[] { "resultNameTx: Ben", "resultLevelTx: 17", "resultCountryTx: Germany", "resultStarsTx: 45" }) Assert.Contains(t, s);
        Assert.Equal(Avatar(5), Live<SearchResultFrame>()[0].avatarImg.sprite);
        host.Run("click AddFriendBtn");
        host.Wait(1);
        Assert.Contains("messageTx: Friend request sent!", host.Show());
        Assert.Equal(new[] { "[GS] LogEventRequest AddFriendsRequest {\"userId\":\"p2\"}" }, GS("AddFriendsRequest"));
        host.Run("click CopyMyIdBtn");
        Assert.StartsWith("My ID number is " + Helper.SV().userIdNumber + ",", UniClipboard.GetText());
    }

    [Fact]
    public void InboxAcceptsOrIgnoresRequestsTakesALifeOnceAndSendsLives()
    {
        // A pushed server message with the given id, summary kind and sender.
        JObject M(string id, string summary, string from) => new JObject { ["messageId"] = id, ["summary"] = summary, ["from"] = from, ["push"] = true };
        // m4 is a friend request from Dora (p4), m5 a life from Ben (p2), added to the shipped
        // messages.
        Data(d => { ((JArray)d["messages"]).Add(M("m4", "AddFriends", "p4")); ((JArray)d["messages"]).Add(M("m5", "ReceiveLife", "p2")); });
        Map();
        Helper.GD().LifeNum = 3;
        Assert.Contains("Text: 4", host.Show()); // the second life from Ben today is left out
        host.Run("click msgBtn");
        host.Run("click AcceptFriendBtn"); // Chen
        host.Wait(1);
        host.Run("click IgnoreFriendBtn"); // Dora
        host.Run("click AcceptGiftBtn"); // Ben's life
        host.Wait(0.2f);
        // Taking the gift flies exactly one heart.
        Assert.Single(Kit.All().Where(g => g.name == "heartIcon(Clone)"));
        host.Wait(1);
        // 3 + 1 = 4.
        Assert.Equal(4, Helper.GD().LifeNum);
        Assert.Contains("lifeInReturnDescriptTx: Send a life back to Ben?", host.Show());
        host.Run("click SendBackBtn");
        host.Run("click SendLifeBackBtn"); // to Anna, who accepted
        host.Wait(1);
        Assert.Empty(Live<MessageCellFriendRequest>().Concat<Component>(Live<MessageCellGotAGiftRequest>()).Concat(Live<MessageCellAddFriendRequest>()));
        Assert.Empty(Helper.GD().messageList);
        Assert.DoesNotContain("msgBtn", host.Show());
        string l = string.Join("\n", GS(""));
        // m1 to m3 and Anna's acceptance come from the shipped messages; m4 is dismissed through
        // the friend-request call with its message id.
        foreach (var t in new[] { "AcceptFriendRequest {\"UserId\":\"p3\"}", "DismissMessageRequest {\"messageId\":\"m1\"}", "DismissFriendRequest {\"UserId\":\"p4\",\"MsgId\":\"m4\"}",
            "DismissMessageRequest {\"messageId\":\"m2\"}", "DismissMessageRequest {\"messageId\":\"m3\"}", "SendLifeRequest {\"UserId\":\"p2\"}", "SendLifeRequest {\"UserId\":\"p1\"}" })
            Assert.Contains(t, l);
    }

    [Fact]
    public void SendLivesPanelSendsOneRequestNamingTheTickedFriends()
    {
        Map();
        host.Run("click SendLivesBtn");
        host.Wait(1);
        Assert.Equal("Anna,Ben", Names<AskPlayerLifeCell>(c => c.nameTx));
        // With nothing ticked, SendBtn sends nothing and leaves the record empty.
        host.Run("click SendBtn"); // nothing ticked: nothing sent or recorded
        Assert.Empty(GS("SendLifeRequest"));
        // Waits out the message before the panel is opened again.
        host.Wait(3);
        host.Run("click SendLivesBtn");
        host.Wait(1);
        host.Run("click CheckAllToggle");
        host.Run("click FriendToggle"); // untick Anna
        host.Run("click SendBtn");
        host.Wait(0.5f);
        Assert.Equal(new[] { "[GS] LogEventRequest SendLifeRequest {\"UserId\":\"p2\"}" }, GS("SendLifeRequest"));
        // Only Ben is recorded as sent to today.
        Assert.Equal(new[] { "p2" }, Helper.SV().friendLifeSendRecordDic.Keys);
        string s = host.Show();
        Assert.Contains("messageTx: Request sent!", s);
        Assert.DoesNotContain("AskPlayerLifePanel", s);
        host.Wait(3);
        host.Run("click SendLivesBtn");
        host.Wait(1);
        // Ben is now left out of the list.
        Assert.Equal("Anna", Names<AskPlayerLifeCell>(c => c.nameTx));
    }

    [Fact]
    public void FriendsAvatarsStandAtTheirLevelsOnTheMap()
    {
        Data(d => Friend(d, "p5", "Eve", 12, 3));
        Map();
        // Ben stands at level 17 and Eve at 12, in that order.
        var avatars = Live<FriendAvatar>(); // Anna's level 42 is not on the map
        Assert.Equal(new[] { Kit.Find<MapLevel>("Level17").transform.position, Kit.Find<MapLevel>("Level12").transform.position }, avatars.Select(a => a.transform.position));
        Assert.Equal(new[] { Avatar(5), Avatar(3) }, avatars.Select(a => a.avatarImg.sprite));
    }

    [Fact]
    public void AWinUploadsTheTotalLevelAndTheNewHighScore()
    {
        host = new GameHost(dir, 1);
        host.Wait(2);
        host.Run("click englishPlayBtn");
        host.Wait(2);
        // Level 1 starts with three how-to pages and then five guide pages, each turned by a tap.
        for (int i = 0; i < 3; i++) host.Tap(0, 0); // how-to pages
        host.Wait(1);
        for (int i = 0; i < 5; i++) host.Tap(0, 0); // guide pages
        host.Wait(0.5f);
        var gc = GameData.Instance.GameController;
        gc.CurrentPlayerScore = 1000; // the target, reached by long play
        gc.CurrentPlayerMoveNum = 1;
        host.Drag(0, 3, 0, -3); // the last move
        host.Wait(15);
        // Looks for the win popup among the type names of every live MonoBehaviour.
        Assert.Contains("WinPopupScript", string.Join(",", Kit.All().SelectMany(g => g.GetComponents<MonoBehaviour>()).Select(m => m.GetType().Name)));
        Assert.Equal(1, Helper.SV().GetStarData(1));
        // Level 1 with one star, matching the saved star data read just above.
        Assert.Equal(new[] { "[GS] LogEventRequest TotalLV {\"LVNumber\":1,\"totalStars\":1}" }, GS("TotalLV")); // mended: sent before the stars were saved
        // The uploaded score must equal the saved high score for level 1.
        Assert.Equal(new[] { "[GS] LogEventRequest CurrentLvScoreEvent {\"Score\":" + Helper.SV().GetHighScore(1) + ",\"Level\":1}" }, GS("CurrentLvScoreEvent"));
    }

    [Fact]
    public void AskingFacebookFriendsAndWechatSharingFailVisiblyAndGrantNothing()
    {
        Map("Chinese (Simplified)"); // a Chinese device: the coin shop offers the WeChat share
        host.Run("click LifeBtn");
        host.Run("click AskFriendsBtn");
        host.Wait(2);
        Assert.Contains("titleFailedTxt: Failed", host.Show());
        // Five lives, none granted by the failed ask.
        Assert.Equal(5, Helper.GD().LifeNum);
        host.Run("click LivesCloseBtn");
        host.Run("click CoinBtn");
        host.Run("click WechatShareBtn");
        host.Wait(1);
        Assert.Contains("messageTx: 分享失败，请再次尝试！", host.Show());
        // No coins are granted and the share flag stays unset.
        Assert.Equal(0, Helper.GD().GetCoinNum());
        Assert.False(Helper.SV().isCoinShopShareToWechat);
    }

    // Fault: the rank panel showed each row's list position (1, 2, 3...) instead of the entry's rank.
    [Fact]
    public void RankPanelShowsTheServersRanksAroundThePlayer()
    {
        // 60 leaderboard entries with LVNumber 100 to 159, all above the player.
        Data(d => { for (int i = 0; i < 60; i++) ((JArray)d["leaderboards"]["TotalLevel"]).Add(new JObject { ["userId"] = "q" + i, ["LVNumber"] = 100 + i }); });
        // The player's saved record, LVNumber 40 and id number 77, below every added entry.
        File.WriteAllText(Path.Combine(dir, "GameSparksUsers.json"), "{\"device\":{\"userId\":\"me\",\"idNumber\":77,\"displayName\":\"Me\",\"dataVersion\":0,\"friends\":[],\"removed\":[],"
            + "\"dismissed\":[],\"delivered\":[],\"scores\":{\"TotalLevel\":{\"userId\":\"me\",\"LVNumber\":40}}}}");
        host = new GameHost(dir, 1);
        host.Wait(2);
        host.Run("click rankClickBtn");
        host.Wait(1);
        var cells = Live<RankCell>(); // me: rank 63 of 65, shown with the 10 above and below
        // Rank 63 with ten rows above gives 53, and ten below is cut at the last rank, 65, so the
        // rows show 53 to 65: 13 of them.
        Assert.Equal(Enumerable.Range(53, 13).Select(r => r.ToString()), cells.Select(c => c.badgeSpArr.First(b => b.activeSelf).GetComponentInChildren<Text>().text));
        // The eleventh row, 53 + 10 = 63, is the player, named from the id number.
        Assert.Equal(("Player77", "63"), (cells[10].nameTx.text, cells[10].badgeSpArr.First(b => b.activeSelf).GetComponentInChildren<Text>().text));
        // The first badge stays hidden in every row shown here.
        Assert.DoesNotContain(cells, c => c.badgeSpArr[0].activeSelf);
    }
}
