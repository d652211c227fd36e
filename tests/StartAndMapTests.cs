/*
 * Plays the start screen and the map as a player would. Each test boots a GameHost on a fresh temp
 * directory, sends it commands such as "click X" and "wait n", and checks both the text from Show
 * and the save data reached through Helper. Map boots once only to create the save, boots again,
 * and runs an optional prepare callback to set save values. It then presses the English Play
 * button, so the map opens instead of level one. Printed captures console output so tests can see
 * which store pages are opened.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start screen's and the map's jobs, driven through the host as a player would.
public class StartAndMapTests
{
    static string NewDir() => Path.Combine(Path.GetTempPath(), "sm-" + Guid.NewGuid().ToString("N"));

    // A start that has logged in (with the device's language, and clip on its clipboard): the menu is up.
    static GameHost Boot(string dir, string lang = "English", string clip = null)
    {
        Purchaser.m_StoreController = null; // a new app process: no store from an earlier start
        // The third argument is the device language the start screen reads to pick its buttons.
        var h = new GameHost(dir, 1, lang);
        // The clipboard text is set before the two-second login wait, so the start screen finds
        // it.
        if (clip != null) h.Run("clip " + clip);
        h.Run("wait 2");
        return h;
    }

    // A first start that only saves, a second one set up by prepare (as long play would), then Play: the map.
    static GameHost Map(Action prepare = null, string dir = null)
    {
        // ??= assigns only when no directory was given, so a test can reuse one directory across
        // boots.
        dir ??= NewDir();
        new GameHost(dir, 1).Quit();
        var h = Boot(dir);
        // prepare runs after login and before Play, so the map opens with its values already in
        // the save.
        prepare?.Invoke();
        Do(h, "click englishPlayBtn", "wait 2");
        return h;
    }

    /// <summary>
    /// Three stars on each of levels 1 to levels: Stars(19) gives 57, Stars(22) gives 66.
    /// </summary>
    static void Stars(int levels) { for (int i = 1; i <= levels; i++) Helper.SV().SetStarData(i, 3); }

    // The screen shows every part / does not show the part.
    static void Sees(GameHost h, params string[] parts) => Assert.All(parts, p => Assert.Contains(p, h.Show().Replace("\r", "")));
    static void Misses(GameHost h, string part) => Assert.DoesNotContain(part, h.Show());

    static void Do(GameHost h, params string[] lines) { foreach (var l in lines) h.Run(l); }

    static int Booster(BoosterType t) => Helper.GD().GetBoosterNumByType(t);
    static bool Checked(BoosterType t) => Helper.GD().GetBoosterIsCheckByType(t);
    /// <summary>
    /// Taps at the object's world position, then waits 0.2 s, for buttons reached through the guide
    /// overlay rather than by click.
    /// </summary>
    static void TapOn(GameHost h, string name) { var p = GameObject.Find(name).transform.position; h.Tap(p.x, p.y); h.Run("wait 0.2"); }
    static void SetBooster(BoosterType t, int n) => Helper.GD().SetBoosterNumByType(t, n);

    /// <summary>
    /// Console output is redirected to a StringWriter and restored in finally, even if act throws.
    /// </summary>
    static string Printed(Action act)
    {
        var (old, sw) = (Console.Out, new StringWriter());
        Console.SetOut(sw);
        try { act(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    /// <summary>
    /// A first boot creates a save with five lives and a local name built from "Player", the
    /// separator and the avatar ID. The menu appears only after the two-second login, and the user
    /// ID is written to the users file. A later boot must read everything back.
    /// </summary>
    [Fact]
    public void BootCreatesTheSaveLogsInAndALaterStartReadsItBackWithLivesRefilled()
    {
        string dir = NewDir();
        var h = new GameHost(dir, 1);
        Assert.Equal(5, Helper.SV().lifeNum);
        Assert.StartsWith("Player" + Helper.AvatarIDSeparator + Helper.SV().avatarID, Helper.SV().playLocalName);
        Misses(h, "englishPlayBtn");
        h.Run("wait 2");
        Sees(h, "buttons: englishPlayBtn, facebookBtn");
        Misses(h, "Loading...");
        string id = Helper.SV().userID;
        int number = Helper.SV().userIdNumber;
        Assert.NotEmpty(id);
        Assert.NotEqual(0, number);
        Assert.Contains(id, File.ReadAllText(Path.Combine(dir, "GameSparksUsers.json")));
        Helper.GD().SetCoinNum(40);
        Helper.SV().SetStarData(1, 2);
        SetBooster(BoosterType.BoosterType_Hammer, 2);
        Helper.GD().LifeNum = 2;
        // This makes the next boot count an hour of absence. Lives then go from 2 to 4, not 5, so
        // that hour refills exactly two and the countdown keeps running.
        Helper.SV().oldtime -= 3700; // the app then stays stopped for an hour
        h.Quit();

        Boot(dir);
        Assert.Equal((id, number, 40, 2, 2), (Helper.SV().userID, Helper.SV().userIdNumber, Helper.GD().GetCoinNum(), Helper.SV().GetStarData(1), Booster(BoosterType.BoosterType_Hammer)));
        Assert.Equal(4, Helper.SV().lifeNum);
        Assert.True(Helper.GD().isLiveTimeCountDown);
    }

    /// <summary>
    /// The first Play on a new save goes straight to level 1. On any later start, Play opens the
    /// map.
    /// </summary>
    [Fact]
    public void FirstPlayOpensLevelOneAndLaterPlaysOpenTheMap()
    {
        string dir = NewDir();
        var h = Boot(dir);
        Do(h, "click englishPlayBtn", "wait 2");
        Sees(h, "scene: Level");
        Assert.Equal(1, Helper.GD().SelectedLevelNum);
        h.Quit();
        Assert.Contains("scene: Map", Map(dir: dir).Show());
    }

    /// <summary>
    /// In each language, the social connect button shows Connecting, then Failed after one second,
    /// and the close button removes the connect panel.
    /// </summary>
    [Fact]
    public void FacebookAndWechatConnectShowConnectingThenFailedAndClose()
    {
        foreach (var (lang, play, btn) in new[] { ("English", "englishPlayBtn", "facebookBtn"), ("Chinese (Simplified)", "chinesePlayBtn", "wechatBtn") })
        {
            var h = Boot(NewDir(), lang); // the device's language, as --lang sets it
            Sees(h, "buttons: " + play + ", " + btn);
            Assert.Null(h.Click(btn));
            Sees(h, "titleConnectingTxt: Connecting...");
            h.Run("wait 1");
            Sees(h, "titleFailedTxt: Failed");
            h.Run("click closeBtn");
            Misses(h, "ConnectFacebookPanel");
        }
    }

    [Fact]
    public void AvatarOpensTheLocalNamePanelOrTheProfileWithRankAndLogsOut()
    {
        string dir = NewDir();
        var h = Boot(dir);
        h.Run("click AvatarSettingBtn");
        Sees(h, "toggleBtn");
        h.Run("click CloseBtn");
        // As a WeChat sign-in on a device would leave it, with every level won (the last one too).
        Helper.SV().isWechatLogin = true;
        Helper.SV().wechatName = "Wei";
        // 22 levels at three stars each give the 66 stars the profile must show.
        Stars(22);
        Helper.GS().UploadTotalLevelLeaderboard(22, null);
        Do(h, "wait 0.5", "click AvatarSettingBtn", "wait 1");
        Sees(h, "panels: OptionBtnPanel, facebookprofilePanel", "nameTx: Wei", "starsTx: 66", "lvsTx: 22", "rankTx: 2");
        // Confirming the logout clears the sign-in flag and returns to the start screen, whose
        // Play button is absent until the two-second login wait ends.
        Do(h, "click LogOutBtn", "click NoticeOkBtn");
        Assert.False(Helper.SV().isWechatLogin);
        Misses(h, "englishPlayBtn");
        h.Run("wait 2");
        // The logout uploads the level progress: all 22 levels.
        Assert.Contains("\"LVNumber\": 22", File.ReadAllText(Path.Combine(dir, "GameSparksUsers.json")));
    }

    [Fact]
    public void OptionsUnfoldFoldAndToggleSoundAndMusicWhichAreSaved()
    {
        string dir = NewDir();
        var h = Boot(dir);
        Do(h, "click OptionBtn", "wait 1");
        Sees(h, "MusicIBtn, SoundBtn");
        h.Run("click SoundBtn");
        Assert.True(Helper.SV().isMuteSXF);
        Assert.NotNull(GameObject.Find("SoundBtn").transform.Find("muteIcon"));
        h.Run("click MusicIBtn");
        Assert.True(Helper.SV().isMuteBGM);
        Assert.False(Helper.GD().BGMOpen.isPlaying);
        h.Run("click MusicIBtn");
        Assert.True(Helper.GD().BGMOpen.isPlaying);
        // A second click on OptionBtn folds the options back, so SoundBtn disappears.
        Do(h, "click OptionBtn", "wait 1");
        Misses(h, "SoundBtn");
        h.Quit();
        h = Boot(dir);
        // After the reboot, sound stays muted; music is unmuted because it was toggled back on.
        Assert.True(Helper.SV().isMuteSXF && !Helper.SV().isMuteBGM);
        Do(h, "click OptionBtn", "wait 1");
        Assert.NotNull(GameObject.Find("SoundBtn").transform.Find("muteIcon"));
    }

    [Fact]
    public void MoreGamesAndReviewOpenTheStoreAddress()
    {
        var h = Boot(NewDir());
        Do(h, "click OptionBtn", "wait 1");
        // Both buttons print an OpenURL line, caught through Printed.
        string printed = Printed(() => { h.Run("click MoreGamesBtn"); h.Run("click ReviewBtn"); });
        Assert.Contains("OpenURL: market://details?id=com.talrezo.toon", printed);
        Assert.Contains("OpenURL: market://details?id=com.talrezo.BallMatchQuest", printed);
    }

    /// <summary>
    /// A clipboard invite with a number opens the map with the friends panel, the number already in
    /// the ID field, and the clipboard emptied. The player's own number, in the form the game's
    /// Copy writes, leaves the start screen where it is.
    /// </summary>
    [Fact]
    public void ClipboardInviteOpensTheMapWithTheFriendsPanelOnTheNumber()
    {
        var h = Boot(NewDir(), clip: "My ID number is 1001"); // copied from a friend's message
        h.Run("wait 2");
        Sees(h, "scene: Map", "MyFriendsPanel", "resultNameTx: Anna");
        Assert.Equal("1001", Kit.Find<UnityEngine.UI.InputField>("IdNumberInputField").text);
        Assert.Equal("", GUIUtility.systemCopyBuffer);
        string dir = NewDir();
        Boot(dir);
        string own = "My ID number is " + Helper.SV().userIdNumber + ", add me"; // the game's own Copy
        Engine.Quit();
        h = Boot(dir, clip: own);
        h.Run("wait 2");
        Sees(h, "scene: Start");
    }

    /// <summary>
    /// The map shows lives, countdown, coins, inbox and level cells, with level 3 locked after only
    /// level 1 has stars. Only an unlocked level opens the popup, and the popup's Play loads that
    /// level.
    /// </summary>
    [Fact]
    public void MapShowsLivesCoinsInboxAndLevelsAndTheLevelPopupPlays()
    {
        var h = Map(() => { Helper.GD().SetCoinNum(30); Helper.SV().SetStarData(1, 2); Helper.GD().LifeNum = 4; });
        // With 4 of 5 lives, the countdown is running and shows 29 minutes and some seconds. Level
        // 1 shows its two stars, and level 3 carries the lock icon.
        Sees(h, "lifeTx: 4", "lifeTimeTx: 29:", "coinTx: 30", "msgBtn", "numberTx: 1\n  Star1: *\n  Star2: *\n  numberTx: 2\n  numberTx: 3\n  lockIcon: locked");
        h.Run("click Level3"); // locked: nothing opens
        Misses(h, "LevelSelectedPopup");
        h.Run("click Level1");
        Sees(h, "panels: LevelSelectedPopup", "levelNumTx: 1", "targetScoreTx: 1000");
        h.Run("click Level2"); // the map is locked while the popup is up
        Sees(h, "levelNumTx: 1");
        Do(h, "click PopupCloseBtn", "click Level1", "click PlayBtn", "wait 2");
        Sees(h, "scene: Level");
        Assert.Equal(1, Helper.GD().SelectedLevelNum);
    }

    [Fact]
    public void NextAfterAFirstWinWalksToTheNextLevelAndOpensItsPopup()
    {
        var h = Map();
        Do(h, "click Level1", "click PlayBtn", "wait 2");
        Helper.GD()._currentStarNum = 2; // level 1 won with two stars: the level's own win step
        // Raises the level-complete flow as the level would; the four-second wait lets the
        // complete panel appear.
        Helper.UC().ShowLevelCompleteEffect();
        h.Run("wait 4");
        Assert.Null(h.Click("NextBigBtn"));
        h.Run("wait 2");
        Sees(h, "scene: Map");
        h.Run("wait 2");
        Sees(h, "panels: LevelSelectedPopup", "levelNumTx: 2");
        // The balloon avatar must end exactly on Level2's position, and the two stars won on level
        // 1 are saved.
        Assert.Equal(GameObject.Find("Level2").transform.position, GameObject.Find("BallonAvatarCell").transform.position);
        Assert.Equal(2, Helper.SV().GetStarData(1));
    }

    /// <summary>
    /// Worked example: with 0 lives and 30 coins, buying fills lives to 5 for 25 coins, leaving 5.
    /// With 3 lives and only 5 coins, the buy opens the coin shop instead and changes nothing.
    /// </summary>
    [Fact]
    public void BuyLivesFillsThemForCoinsOrOpensTheCoinShop()
    {
        var h = Map(() => { Helper.GD().SetCoinNum(30); Helper.GD().LifeNum = 0; });
        h.Run("click Level1"); // no lives: the buy-lives panel instead of the popup
        Sees(h, "panels: BuyLivesPanel");
        h.Run("click BuyLivesBtn");
        Assert.Equal((5, 5), (Helper.SV().lifeNum, Helper.GD().GetCoinNum()));
        Sees(h, "lifeTx: 5");
        h.Run("click LivesCloseBtn");
        Helper.GD().LifeNum = 3;
        Do(h, "click LifeBtn", "click BuyLivesBtn");
        Sees(h, "BuyCoinShopPanel");
        Assert.Equal((3, 5), (Helper.SV().lifeNum, Helper.GD().GetCoinNum()));
    }

    /// <summary>
    /// The shop shows offers 0 to 4 until MoreOfferBtn reveals offer 5. With no store controller a
    /// purchase shows Connecting, then Failed, and coins stay at 0.
    /// </summary>
    [Fact]
    public void CoinShopListsTheStoresOffersAndAPurchaseFailsUnpaid()
    {
        var h = Map();
        Do(h, "click CoinBtn", "wait 0.5");
        Sees(h, "numberTx0: + 60 Coins", "priceTx0: $0.99");
        Misses(h, "numberTx5");
        h.Run("click MoreOfferBtn");
        Sees(h, "numberTx5: + 3125 Coins", "priceTx5: $39.99");
        h.Run("click BuyCoinBtn0");
        Sees(h, "titleConnectingTxt: Connecting...");
        h.Run("wait 1");
        Sees(h, "titleFailedTxt: Failed");
        Assert.Equal(0, Helper.GD().GetCoinNum());
        Do(h, "click closeBtn", "click CoinShopCloseBtn");
        Misses(h, "BuyCoinShopPanel");
    }

    [Fact]
    public void BoosterShopFromThePopupBuysAPackOrOpensTheCoinShop()
    {
        // Worked example: a pack of 3 for 90 coins leaves 100 - 90 = 10 coins, too few for the
        // second pack, so that press opens the coin shop.
        var h = Map(() => { Helper.GD().SetCoinNum(100); SetBooster(BoosterType.BoosterType_KeepPanel, 0); SetBooster(BoosterType.BoosterType_BlockFallSlow, 0); });
        Do(h, "click Level1", "click KeepPanelBtn");
        Sees(h, "BoosterShop");
        h.Run("click BuyBoosterBtn0"); // 3 for 90 coins: bought, ticked, the shop closes
        Assert.Equal((10, 3), (Helper.GD().GetCoinNum(), Booster(BoosterType.BoosterType_KeepPanel)));
        Sees(h, "tickIcon: checked\n  Text: 3");
        Do(h, "click BlockFallSlowBtn", "click BuyBoosterBtn0");
        Sees(h, "BuyCoinShopPanel");
        Assert.Equal((10, 0), (Helper.GD().GetCoinNum(), Booster(BoosterType.BoosterType_BlockFallSlow)));
    }

    /// <summary>
    /// Popup boosters tick on and off. Opening level 2 runs a guide that unlocks Magic Candy with 9
    /// of it, and the guide's Play loads the level. After a reboot, only Magic Candy is still
    /// ticked.
    /// </summary>
    [Fact]
    public void PopupBoostersTickAndTheLevel2GuideUnlocksItsBooster()
    {
        string dir = NewDir();
        var h = Map(() => { Helper.SV().SetStarData(1, 3); SetBooster(BoosterType.BoosterType_KeepPanel, 2); }, dir);
        h.Run("click Level1");
        // KeepPanel shows its count of 2, and the two boosters after it still carry lock signs.
        Sees(h, "Text: 2\n  lockSign: locked\n  lockSign: locked");
        h.Run("click KeepPanelBtn");
        Assert.True(Checked(BoosterType.BoosterType_KeepPanel));
        Sees(h, "tickIcon: checked");
        h.Run("click KeepPanelBtn");
        Assert.False(Checked(BoosterType.BoosterType_KeepPanel));
        Do(h, "click MagicCandyBtn", "click PopupCloseBtn", "click Level2"); // Magic Candy, still locked, does nothing
        Sees(h, "PlayerGuildePanel", "guideTx1: Magic Candy unlocked");
        Assert.Equal(9, Booster(BoosterType.BoosterType_MagicCandy));
        TapOn(h, "MagicCandyBtn"); // the guide's highlighted button
        Assert.True(Checked(BoosterType.BoosterType_MagicCandy));
        TapOn(h, "PlayBtn");
        h.Run("wait 2");
        Sees(h, "scene: Level");
        h.Quit();
        Boot(dir);
        Assert.True(Checked(BoosterType.BoosterType_MagicCandy) && !Checked(BoosterType.BoosterType_KeepPanel));
    }

    /// <summary>
    /// Worked example: 19 three-star levels give 57 of 66 stars, below the 60 needed, so the lock
    /// panel shows. Level 20 brings the total to 60 and opens the wheel. A spin grants the sector's
    /// booster and disables the wheel, so the next visit offers no spin.
    /// </summary>
    [Fact]
    public void SpinWheelIsLockedBelow60StarsAndASpinGrantsItsSectorsBooster()
    {
        var h = Map(() => Stars(19));
        h.Run("click SpinBtn");
        Sees(h, "totalStarTx: 57/66");
        h.Run("click SpinLockCloseBtn");
        Helper.SV().SetStarData(20, 3);
        Do(h, "click SpinBtn", "wait 0.2");
        Sees(h, "SpinWheelBtn");
        Do(h, "click SpinWheelBtn", "wait 6");
        // The prize name's index in boosterNameStrArr is cast to BoosterType, so that array's
        // order must follow the enum's.
        int type = Array.IndexOf(Helper.GD().boosterNameStrArr, Kit.Find<UnityEngine.UI.Text>("prizeName").text);
        Assert.Equal(1, Booster((BoosterType)type)); // the sector's booster, locked before
        Assert.False(Helper.GD().isSpinWheelEnable);
        Do(h, "click ClaimPrizeBtn", "click SpinCloseBtn", "click SpinBtn", "wait 0.2");
        Misses(h, "SpinWheelBtn");
        Sees(h, "Come back later");
    }

    /// <summary>
    /// Worked example: 7 three-star levels give 21 stars, enough for reward 1 (x10) but not reward
    /// 3. Two presses on GetBtn1 grant the hammer only once, and the locked reward leaves MoreGroup
    /// at -1.
    /// </summary>
    [Fact]
    public void StarRewardsShowTheirNeedAndAMetOneIsTakenOnce()
    {
        var h = Map(() => Stars(7));
        Do(h, "click StarBtn", "wait 0.2");
        Sees(h, "starAmoutTx1: x10", "getButtonTx1: Get!", "getButtonTx3: locked");
        Do(h, "click GetBtn1", "click GetBtn1", "click GetBtn3");
        Assert.Equal((1, -1), (Booster(BoosterType.BoosterType_Hammer), Booster(BoosterType.BoosterType_MoreGroup)));
        Sees(h, "getButtonTx1: Geted!");
    }

    [Fact]
    public void NewGamePromotionOpensTheStoreAndHidesItsIconForGood()
    {
        string dir = NewDir();
        var h = Map(dir: dir);
        h.Run("click NewGamePromoteIcon");
        Misses(h, "NewGamePromoteIcon");
        h.Run("click NewGameCloseBtn"); // closed: no click saved, the icon comes back
        Misses(h, "NewGamePromotePanel");
        Assert.False(Helper.SV().isClickAd);
        h.Quit();
        // A new boot on the same directory still has the icon, because closing the panel saved no
        // click.
        h = Map(dir: dir);
        h.Run("click NewGamePromoteIcon");
        string printed = Printed(() => { h.Run("click NewGameGetBtn"); h.Run("click PlayNowBtn"); });
        Assert.Contains("OpenURL: market://details?id=com.example.newgame", printed);
        Assert.Contains("OpenURL: market://details?id=com.example.puzzlegame", printed);
        Misses(h, "NewGamePromotePanel");
        Assert.True(Helper.SV().isClickAd);
        h.Quit();
        // After the store was opened, isClickAd is saved, so the icon stays hidden on a third
        // boot.
        Misses(Map(dir: dir), "NewGamePromoteIcon");
    }

    /// <summary>
    /// Quit in the map's options loads the Start scene, whose menu shows again after the two-second
    /// wait.
    /// </summary>
    [Fact]
    public void QuitFromTheMapReturnsToTheStartScreen()
    {
        var h = Map();
        Do(h, "click OptionBtn", "wait 1", "click QuitBtn", "wait 2");
        Sees(h, "scene: Start", "englishPlayBtn");
    }

    // GameData.Update once raised lifeNumChangeAct with the unclamped count after a long absence.
    [Fact]
    public void LivesRefilledAfterALongAbsenceNeverShowMoreThanFive()
    {
        var h = Map(() => Helper.GD().LifeNum = 1);
        // Worked example: with 1 life and ten refill periods queued, the unclamped count would be
        // 11; the label must still read 5 and the timer Full.
        Helper.SV().liveCountDownTime = 10 * GameData.LIFE_REFILL_TIME; // as LifeCountDownWork adds it after hours away
        h.Run("wait 0.1");
        Sees(h, "lifeTx: 5", "lifeTimeTx: Full");
    }
}
