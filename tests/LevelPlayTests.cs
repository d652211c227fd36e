using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BT = BoosterType;

// Playing a level: one test per job, driven through the host.
public class LevelPlayTests
{
    static GameData GD => GameData.Instance;
    static GameController GC => GameData.Instance.GameController;
    static string NewDir() => Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));

    // Opens a level from the start command with PlayerPrefs "LevelTestNum", as GameData.Awake offers.
    static GameHost Open(int level, int seed = 1, float wait = 9f, string dir = null, string lang = "English")
    {
        Directory.CreateDirectory(dir = dir ?? NewDir());
        Engine.Reset(dir);
        PlayerPrefs.SetInt("LevelTestNum", level);
        PlayerPrefs.Save();
        var h = new GameHost(dir, seed, lang);
        h.Wait(wait);
        return h;
    }

    // t a tap (turn), l / r a sideways drag, d a quick swipe down and 2 s to settle.
    static string Play(GameHost h, string moves)
    {
        foreach (char c in moves)
            if (c == 't') h.Tap(0, 0);
            else if (c == 'd') { h.Drag(0, 2, 0, -3); h.Wait(2); }
            else h.Drag(0, 0, c == 'l' ? -2 : 2, 0);
        return h.Show();
    }

    static string WaitFor(GameHost h, string text, float seconds = 12f)
    {
        for (float t = 0; t < seconds && !h.Show().Contains(text); t += 0.1f) h.Wait(0.1f);
        return h.Show();
    }

    static string Win(GameHost h)
    {
        GC.CurrentPlayerScore = GameData.SD().targetScore; // long play: the target reached, one move left
        GC.CurrentPlayerMoveNum = 1;
        Play(h, "d");
        return WaitFor(h, "WinLevel", 30);
    }

    // Collect counters as long play leaves them ("0": done, its tick shown).
    static void Goals(params string[] counts)
    {
        var ui = GD.UiController;
        for (int i = 0; i < counts.Length; i++)
        {
            ui.collectTxArr[i].GetComponent<Text>().text = counts[i];
            ui.collectTxArr[i].SetActive(counts[i] != "0");
            ui.collectTriksArr[i].SetActive(counts[i] == "0");
        }
    }

    static string[] Lines(string show) => show.Split('\n').Where(l => l.Length > 4 && l[3] == '|').ToArray();
    static string Row(string show, int r) => Lines(show).First(l => l.StartsWith(r.ToString().PadLeft(2))).Substring(4);
    static string Cells(string show) => string.Concat(Lines(show).Where(l => l[1] != ' ').Select(l => l.Substring(4)));

    // The falling group (lower case): top line, left column, letters.
    static (int line, int col, string abc) Falling(string show)
    {
        var c = Lines(show).SelectMany((l, r) => l.Substring(4).Select((ch, i) => (r, i, ch))).Where(x => x.i % 2 == 0 && char.IsLower(x.ch)).ToList();
        return c.Count == 0 ? (0, 0, "") : (c.Min(x => x.r), c.Min(x => x.i) / 2 + 1, string.Concat(c.Select(x => x.ch)));
    }

    [Fact]
    public void BoardAndGoalIntro()
    {
        var h = Open(21, wait: 0.5f);
        string s = h.Show();
        Assert.Contains("TargetDescription: Score 1800 points in 30 moves!", s);
        Assert.Matches(@"^# .* # $", Row(s, 1)); // holes
        Assert.Matches(@"^4 .* 4 $", Row(s, 2)); // fixed cookies (and ! mystery items above)
        Assert.Equal(-8 * 1.02f / 2 + 0.515f, GC.transform.position.x, 3); // centred
        s = WaitFor(h, "GamePlayNormal");
        Assert.DoesNotContain("TargetDescription", s);
        Assert.Contains("score 0", s); // nothing cleared: mended, random blocks rolled top row first
        Assert.Contains("score 0", Open(16, 0, 4).Show()); // matched fixed ones over blocks not made yet
    }

    [Fact]
    public void Steering()
    {
        var h = Open(2, 0, 3);
        var f = Falling(h.Show());
        h.Drag(0, 0, 2, 0); // a swipe during the intro: nothing falls yet
        Assert.Equal(f, Falling(h.Show()));
        h.Wait(6);
        var g = Falling(h.Show());
        var t = Falling(Play(h, "t"));
        Assert.Equal((4, g.line, g.col), (t.abc.Length, t.line, t.col)); // the 2x2 group
        Assert.NotEqual(g.abc, t.abc); // its blocks swapped places
        Assert.Equal(g.col + 1, Falling(Play(h, "r")).col);
        Assert.Equal(g.col, Falling(Play(h, "l")).col);
        int line = Falling(h.Show()).line;
        h.Drag(0, 0, 0, -1.5f); // a slow downward drag: 0.1 s a row while held
        Assert.True(Falling(h.Show()).line >= line + 2);
        var next = GC.previewGroup;
        h.Drag(0, 2, 0, -3); // a quick swipe: down at once, on the bottom row's blocks
        string s = h.Show();
        Assert.Contains("moves 19", s);
        Assert.Matches(@"^\. \. [A-G] [A-G] \. \. $", Row(s, 2));
        h.Wait(2);
        Assert.Same(next, GC.nextGroup);
    }

    [Fact]
    public void MovesAndFirstMoveLife()
    {
        var h = Open(2, 0);
        Assert.Equal(5, GD.LifeNum);
        Assert.Contains("moves 19", Play(h, "d"));
        Assert.Equal(4, GD.LifeNum);
        Assert.Contains("Moves: 18", Play(h, "d"));
        Assert.Equal(4, GD.LifeNum);
    }

    [Fact]
    public void MatchScoreAndStars()
    {
        var h = Open(2, 0);
        h.Drag(0, 2, 0, -3); // B B B in an L: cleared, the C on top falls
        Assert.Contains("score 60", WaitFor(h, "ScoreLabel(Clone): 60"));
        h.Wait(2.5f);
        Assert.Equal(". . . C . . |. . . . . . ", Row(h.Show(), 2) + "|" + Row(h.Show(), 3));
        Assert.True(GD.UiController.StarBarFillAmount.fillAmount > 0.02f);
        GC.CurrentPlayerScore = 950; // long play: the bar just short of star 1 (0.48 of 2000)
        Play(h, "rrd"); // D on D beside D
        Assert.Equal(1, GD._currentStarNum);
        Assert.Equal(GD.UiController.StarYellow, Kit.Find<Image>("Star1").sprite);
    }

    [Fact]
    public void SpecialBlocks()
    {
        var h = Open(22, 1);
        Assert.Equal("A[B B+E A C*D C%", Row(Play(h, "lll"), 2));
        h.Drag(0, 2, 0, -3); // B B on B B+: four B, one already a Cross
        Assert.Contains("ScoreLabel(Clone): 120", WaitFor(h, " 3 |. Bo")); // the Boom where the set met
        string s = WaitFor(h, " 2 |A(. . . . . . C "); // the Cross: row 2 (Boom, Star) and column 3
        Assert.Equal("S C . ~ ^ D C S ", Row(s, 1));
        s = WaitFor(h, "PraiseLabel(Clone): Amazing"); // Boom 3x3 (stone, C), Star 7x7 (ice, D, C, stone)
        Assert.Equal("A . . . ~ . . C |. . . . . . . . ", Row(s, 1) + "|" + Row(s, 2));
    }

    [Fact]
    public void ObstaclesAndCovers()
    {
        var h = Open(21, 1);
        string s = Play(h, "rrrdllld"); // D D D beside the cookie 4 and a mystery item
        Assert.Equal("3 A A 5 5 B E 4 ", Row(s, 2)); // the cookie one step down
        s = WaitFor(h, "%"); // the mystery item went and made two candies choco-covered
        Assert.Equal((1, 2), (Row(s, 3).Count(c => c == '!'), Cells(s).Count(c => c == '%')));
        h = Open(22, 2);
        Play(h, "llld"); // A A A beside the stone and the double bubble
        Assert.Equal("A(A E ~ ^ A B S ", Row(WaitFor(h, " 1 |A("), 1)); // stone gone, double bubble now single
    }

    [Fact]
    public void DropDownRain()
    {
        var h = Open(13, 1, 16);
        Assert.DoesNotContain(Cells(h.Show()), c => c == 'S' || c == '1');
        h.Wait(9);
        Assert.Contains(Cells(h.Show()), c => c == 'S' || c == '1'); // stones, cookies: its drop rates
        // Mended: BlockDropDown picked its column in 0..maxCol; a drop in column 0 (off the board) was lost.
        h = Open(13, 2, 13);
        GameData.SD().dropDownNum = new Vector2Int(2, 3);
        int Drops() => GC.GetComponentsInChildren<Block>().Count(b => b.IsDropDownBlock);
        for (int i = 0, n = Drops(); i < 6; i++, n += 2)
        {
            GC.BlockDropDown(); // the rain's timer
            Assert.Equal(n + 2, Drops());
        }
    }

    [Fact]
    public void CollectGoals()
    {
        var h = Open(3, 2);
        h.Tap(0, 0); // the collect guide
        Assert.Contains("GoalCount0: 6\n  GoalCount1: 6", h.Show());
        Assert.Equal(GD._blockSprites[1].texture, Kit.Find<Image>("GoalIcon1").sprite.texture);
        Goals("3");
        string s = Play(h, "ld"); // three A
        Assert.Contains("GoalDone0: done", s);
        Assert.Contains("GoalCount1: 6", s);
        Assert.Contains("score 270  state GamePlayNormal", s); // 3 x 90
    }

    [Fact]
    public void WinHappyTimeAndSaves()
    {
        var h = Open(3, 2);
        Helper.SV().SetStarData(2, 3); // levels 1 and 2 won before
        h.Tap(0, 0);
        // Mended: a first win before the first star lit recorded nothing, so the next level stayed locked.
        Goals("3", "0");
        GC.CurrentPlayerMoveNum = 1; // done with the last move: no happy time
        Play(h, "ld");
        string s = WaitFor(h, "WinLevel: Level 03", 30);
        Assert.Contains("ResultScoreNum: 270", s);
        Assert.Contains("Level: Level 3\n", s); // the top bar; and the panel's LevelNum
        Assert.Contains("LevelNum: Level 3", s);
        Assert.Contains("NextBigBtn", s); // a first clear
        Assert.Equal((0, 0), (GD._currentStarNum, Helper.SV().GetStarData(3)));
        Assert.Null(Kit.Find<Image>("WinStar1"));
        h.Click("NextBigBtn"); // to the map, where level 4 opens
        Assert.Contains("levelNumTx: 4", WaitFor(h, "PopupCloseBtn"));
        Assert.False(Kit.Find<MapLevel>("Level4").IsLocked);
        h.Click("PopupCloseBtn");
        h.Wait(3);
        h.Click("Level3");
        h.Click("PlayBtn");
        h.Wait(10);
        Goals("3", "0");
        Play(h, "ttd"); // three A
        Assert.Contains("state InHappyTime", WaitFor(h, "HappyTime: Happy Time!"));
        Assert.Matches(@"[A-G]\+", Cells(WaitFor(h, "moves 15"))); // moves left become Cross blocks
        s = WaitFor(h, "WinLevel: Level 03", 60);
        Assert.Contains("RepeatBtn, NextBtn", s); // no longer a first clear
        Assert.Contains("ResultScoreNum: " + GC.CurrentPlayerScore, s);
        Assert.Equal(GC.CurrentPlayerScore, Helper.SV().GetHighScore(3));
        Assert.Equal((3, 3), (GD._currentStarNum, Helper.SV().GetStarData(3)));
        Assert.NotNull(Kit.Find<Image>("WinStar3"));
        h.Click("RepeatBtn");
        h.Click("PlayBtn");
        h.Wait(10);
        // Mended: _currentStarNum kept the last win's stars for a win before the first star lit.
        Goals("3", "0");
        GC.CurrentPlayerMoveNum = 1;
        Play(h, "rd"); // four A
        Assert.Contains("ResultScoreNum: 360", WaitFor(h, "WinLevel", 30));
        Assert.Equal((0, 3), (GD._currentStarNum, Helper.SV().GetStarData(3))); // the best is kept
        Assert.Null(Kit.Find<Image>("WinStar1"));
    }

    [Fact]
    public void OutOfMoves()
    {
        // Mended: a last landing whose clear reached the target was checked before the clear scored.
        var h = Open(2, 0);
        GC.CurrentPlayerScore = 940; // long play: 60 short of the target, the last move left
        GC.CurrentPlayerMoveNum = 1;
        Play(h, "d"); // B B B cleared: 1000
        Assert.Contains("state InHappyTime", WaitFor(h, "HappyTime: Happy Time!"));
        Assert.Contains("ResultScoreNum: 1000", WaitFor(h, "WinLevel", 30));
        Assert.Equal((1, 1), (GD._currentStarNum, Helper.SV().GetStarData(2)));
        h = Open(2, 0);
        GC.CurrentPlayerMoveNum = 1; // the last move left, the target far off
        Play(h, "d");
        Assert.Contains("OutOfMovesTitle", WaitFor(h, "GiveUpBtn"));
        h.Click("GiveUpBtn"); // asks once more
        h.Click("PlayOnBtn"); // no coins: the coin shop
        Assert.Contains("BuyCoinBtn0", h.Show());
        h.Click("CoinShopCloseBtn");
        GD.SetCoinNum(30);
        h.Click("PlayOnBtn");
        h.Wait(2);
        Assert.Equal(5, GD.GetCoinNum());
        Assert.Contains("moves 6  score 60  state GamePlayNormal", h.Show());
        GC.CurrentPlayerMoveNum = 1;
        Play(h, "d");
        WaitFor(h, "GiveUpBtn");
        h.Click("GiveUpBtn"); // mended: asks again (the flag stayed set)
        h.Wait(2);
        Assert.DoesNotContain("LevelFailed", h.Show());
        h.Click("GiveUpBtn");
        string s = WaitFor(h, "ResultScoreNum");
        Assert.Contains("ResultScoreNum: " + GC.CurrentPlayerScore, s);
        Assert.Contains("state LevelFailed", s);
        Assert.Contains("LevelNum: Level 2", s);
        h = Open(2, 0, lang: "Chinese (Simplified)"); // a Chinese device: the share button instead of coins
        GC.CurrentPlayerMoveNum = 1;
        Play(h, "d");
        WaitFor(h, "ShareAndPlayOnBtn");
        Assert.Null(h.Click("ShareAndPlayOnBtn"));
        Assert.Contains("分享失败", WaitFor(h, "messageTx"));
        Assert.Contains("moves 0", h.Show());
    }

    [Fact]
    public void OutOfRange()
    {
        var h = Open(2, 0);
        Play(h, "dddddd"); // piled up in the middle
        Assert.Contains("OutOfRangeTitle", WaitFor(h, "RangeGiveUpBtn"));
        h.Click("RangeGiveUpBtn");
        Assert.Contains("ChatBubble: Are you sure?", h.Show());
        h.Click("RestartBtn");
        Assert.Contains("levelNumTx: 2", h.Show());
        h.Click("PlayBtn");
        h.Wait(11);
        Assert.Contains("moves 20  score 0  state GamePlayNormal", h.Show());
    }

    [Fact]
    public void WinPopup()
    {
        var h = Open(2, 0);
        Helper.SV().SetStarData(2, 1); // won before
        Assert.Contains("RepeatBtn, NextBtn", Win(h));
        GD.LifeNum = 0;
        GD.SetCoinNum(1000);
        h.Click("RepeatBtn"); // no life left: the buy-lives panel first
        h.Click("BuyLivesBtn");
        Assert.Contains("levelNumTx: 2", h.Show());
        h.Click("PlayBtn");
        h.Wait(11);
        Win(h);
        h.Click("NextBtn");
        Assert.Contains("levelNumTx: 3", h.Show());
        h = Open(2, 0, lang: "Chinese (Simplified)"); // a Chinese device
        Assert.Contains("NextBtn, ShareBtn", Win(h)); // a first clear
        h.Click("ShareBtn");
        Assert.Contains("分享失败", WaitFor(h, "messageTx"));
    }

    [Fact]
    public void PauseAndQuit()
    {
        var h = Open(2, 0, 1);
        var mc = BT.BoosterType_MagicCandy;
        GD.SetBoosterNumByType(mc, 1); // ticked in the level popup
        GD.SetBoosterIsCheckByType(mc, true);
        h.Wait(9);
        Assert.Equal(0, GD.GetBoosterNumByType(mc));
        h.Click("OptionBtn");
        string s = h.Show();
        h.Wait(2);
        Assert.Contains("state Pause", h.Show());
        Assert.Equal(Falling(s), Falling(h.Show())); // the group waits
        h.Click("MusicIBtn");
        h.Click("SoundBtn");
        Assert.True(Helper.SV().isMuteBGM && Helper.SV().isMuteSXF);
        h.Click("OptionBtn");
        Assert.Contains("state GamePlayNormal", h.Show());
        h.Wait(1);
        h.Click("OptionBtn");
        h.Wait(1);
        h.Click("QuitBtn"); // before the first move: to the map, booster back
        Assert.Contains("scene: Map", WaitFor(h, "scene: Map"));
        Assert.Equal((1, 5), (GD.GetBoosterNumByType(mc), GD.LifeNum));
        h = Open(2, 0);
        Play(h, "d");
        h.Click("OptionBtn");
        h.Wait(1);
        h.Click("QuitBtn"); // after it: the quit panel asks
        Assert.Contains("QuitQuestion", h.Show());
        h.Click("QuitYesBtn");
        Assert.Contains("scene: Map", WaitFor(h, "scene: Map"));
    }

    // Level 1's how-to pages (a tap turns each), then the first guide's five pages.
    static void Pages(GameHost h)
    {
        Assert.Contains("HowToPage1", h.Show());
        for (int i = 0; i < 3; i++) h.Tap(0, 0);
        Assert.Contains("GuideScene0", WaitFor(h, "GuideScene0"));
        for (int i = 0; i < 5; i++) h.Tap(0, 0);
        h.Wait(0.5f);
        Assert.Equal(GamePlayState.GamePlayNormal, GD.gamePlayState);
    }

    [Fact]
    public void Tutorials()
    {
        string dir = NewDir();
        var h = new GameHost(dir, 1); // first start
        h.Wait(2);
        h.Click("englishPlayBtn");
        h.Wait(2);
        Assert.True(Kit.Find<UnityEngine.Video.VideoPlayer>("GuideVideo").isPlaying);
        Pages(h);
        h.Click("HelpBtn");
        Pages(h);
        h = Open(7, 1, 9, dir);
        Assert.Contains("GuideScene6: The Hammer booster is unlocked", WaitFor(h, "GuideScene6"));
        Assert.Equal(4, GD.GetBoosterNumByType(BT.BoosterType_Hammer));
        h.Tap(-2.4f, -6f); // the forced tap
        Assert.DoesNotContain("GuideScene6", h.Show());
        h.Quit();
        Assert.Contains("state GamePlayNormal", Open(7, 1, 10, dir).Show()); // shown once
    }
}
