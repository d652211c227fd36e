using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a level (issue 5): one test per job, driven through the host as a player would.
public class LevelPlayTests
{
    static GameData GD => GameData.Instance;
    static GameController GC => GameData.Instance.GameController;

    // Opens a level from the start command through PlayerPrefs "LevelTestNum", as GameData.Awake offers.
    static GameHost Open(int level, int seed = 1, float wait = 9f, string dir = null)
    {
        dir = dir ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Engine.Reset(dir);
        PlayerPrefs.SetInt("LevelTestNum", level);
        PlayerPrefs.Save();
        var host = new GameHost(dir, seed);
        host.Wait(wait);
        return host;
    }

    // Player moves: t tap (turn), l / r a sideways drag, d a quick swipe down and 2 s to settle.
    static string Play(GameHost h, string moves)
    {
        foreach (char c in moves)
        {
            if (c == 't') h.Tap(0, 0);
            else if (c == 'd') { h.Drag(0, 2, 0, -3); h.Wait(2); }
            else h.Drag(0, 0, c == 'l' ? -2 : 2, 0);
        }
        return h.Show();
    }

    // Row r of the board (" 2 |A B ..." without the label), or the falling group's rows above it (r > rows).
    static string Row(string show, int r) => show.Split('\n').First(l => l.StartsWith(r.ToString().PadLeft(2) + " |")).Substring(4);

    // The falling group: its shape as "next" prints a group (rows top first, "AB/C."), its top line and left column.
    static (string shape, int line, int col) Falling(string show)
    {
        var cells = show.Split('\n').Where(l => l.Length > 4 && l[3] == '|').SelectMany((l, r) => l.Substring(4).Select((ch, c) => (r, c, ch)))
            .Where(x => x.c % 2 == 0 && char.IsLower(x.ch)).ToList();
        if (cells.Count == 0) return ("", 0, 0);
        int c0 = cells.Min(x => x.c), c1 = cells.Max(x => x.c);
        var rows = cells.GroupBy(x => x.r).OrderBy(g => g.Key).Select(g => new string(Enumerable.Range(0, (c1 - c0) / 2 + 1)
            .Select(i => g.Where(x => x.c == c0 + 2 * i).Select(x => char.ToUpper(x.ch)).DefaultIfEmpty('.').First()).ToArray()));
        return (string.Join("/", rows), cells.Min(x => x.r), c0 / 2 + 1);
    }

    static string WaitFor(GameHost h, string text, float seconds = 12f)
    {
        for (float t = 0; t < seconds && !h.Show().Contains(text); t += 0.1f) h.Wait(0.1f);
        return h.Show();
    }

    static void Goals(params string[] counts)
    {
        for (int i = 0; i < counts.Length; i++)
        {
            GD.UiController.collectTxArr[i].GetComponent<UnityEngine.UI.Text>().text = counts[i];
            GD.UiController.collectTxArr[i].SetActive(counts[i] != "0");
            GD.UiController.collectTriksArr[i].SetActive(counts[i] == "0");
        }
    }

    // The board's cells, bottom row last.
    static string Cells(string show) => string.Concat(show.Split('\n').Where(l => l.Length > 4 && l[3] == '|' && l[1] != ' ').Select(l => l.Substring(4)));

    // The largest set of connected blocks of one colour on the board.
    static int BiggestSet(string show)
    {
        var g = show.Split('\n').Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^[ \d]\d \|")).Select(l => l.Substring(4)).ToArray();
        var seen = new bool[g.Length, 40];
        int Fill(int r, int c, char k) => r < 0 || r >= g.Length || c < 0 || c >= g[r].Length || seen[r, c] || g[r][c] != k ? 0
            : (seen[r, c] = true) ? 1 + Fill(r + 1, c, k) + Fill(r - 1, c, k) + Fill(r, c + 2, k) + Fill(r, c - 2, k) : 0;
        int best = 0;
        for (int r = 0; r < g.Length; r++)
            for (int c = 0; c < g[r].Length; c += 2)
                if (g[r][c] >= 'A' && g[r][c] <= 'G') best = Math.Max(best, Fill(r, c, g[r][c]));
        return best;
    }

    [Fact]
    public void Job01_BoardIsBuiltCentredWithItsGoalIntroThatStartsPlay()
    {
        var h = Open(21, wait: 0.5f);
        string s = h.Show();
        Assert.Contains("TargetDescription: Score 1800 points in 30 moves!", s);
        Assert.Contains("state Pause", s);
        Assert.Matches(@"^# .* # $", Row(s, 1));                              // holes
        Assert.Matches(@"^4 .* 4 $", Row(s, 2));                              // fixed cookies
        Assert.Equal(2, Row(s, 3).Count(c => c == '!'));                     // mystery items
        Assert.Equal(-8 * 1.02f / 2 + 0.515f, GC.transform.position.x, 3);    // centred
        h.Wait(9);
        s = h.Show();
        Assert.DoesNotContain("TargetDescription", s);
        Assert.Contains("state GamePlayNormal", s);
    }

    // Fault mended: the random blocks were rolled top row first, so the no-match check skipped the blocks
    // below (not made yet, "on air") and level 16 began with three D in a set around its fixed Cross block.
    [Fact]
    public void RandomBlocksStartWithNoMatchBesideFixedBlocks()
    {
        for (int seed = 0; seed < 3; seed++)
            Assert.True(BiggestSet(Open(16, seed, 0.2f).Show()) < 3);
    }

    [Fact]
    public void Job02_SteeringTurnsMovesDropsAndLandsTheGroupThenThePreviewComes()
    {
        var h = Open(2, 0, 3);
        string before = h.Show();
        h.Drag(0, 0, 2, 0);                                           // a swipe during the intro: nothing falls yet
        Assert.Equal(Falling(before), Falling(h.Show()));
        h.Wait(6);
        var g = Falling(h.Show());
        Assert.Equal(5, g.shape.Length);                              // the 2x2 group
        var t = Falling(Play(h, "t"));
        Assert.Equal((g.line, g.col), (t.line, t.col));
        Assert.NotEqual(g.shape, t.shape);                            // its blocks swapped places
        Assert.Equal(g.col + 1, Falling(Play(h, "r")).col);
        Assert.Equal(g.col, Falling(Play(h, "l")).col);
        int line = Falling(h.Show()).line;
        h.Drag(0, 0, 0, -1.5f);                                       // a slow downward drag: 0.1 s a row while held
        Assert.True(Falling(h.Show()).line >= line + 2);
        string next = System.Text.RegularExpressions.Regex.Match(h.Show(), @"next (\S+)").Groups[1].Value;
        h.Drag(0, 2, 0, -3);                                          // a quick swipe: down at once
        string s = h.Show();
        Assert.Contains("moves 19", s);
        Assert.Equal("", Falling(s).shape);
        Assert.Matches(@"^\. \. [A-G] [A-G] \. \. $", Row(s, 2));       // landed on the bottom row's blocks
        h.Wait(2);
        Assert.Equal(next, Falling(h.Show()).shape);
    }

    [Fact]
    public void Job03_EachLandingCostsAMoveAndTheFirstOneALife()
    {
        var h = Open(2, 0);
        Assert.Equal(5, GD.LifeNum);
        Assert.Contains("moves 19", Play(h, "d"));
        Assert.Equal(4, GD.LifeNum);
        Assert.Contains("Moves: 18", Play(h, "d"));
        Assert.Equal(4, GD.LifeNum);
    }

    [Fact]
    public void Job04_ThreeOfAColourClearWithTheirScoreAndTheBlocksAboveFall()
    {
        var h = Open(2, 0);
        h.Drag(0, 2, 0, -3);                                   // B B B in an L: cleared, the C on top falls
        Assert.Contains("score 110", WaitFor(h, "ScoreLabel(Clone): 60"));
        h.Wait(2.5f);
        Assert.Equal(". . . C . . ", Row(h.Show(), 2));
        Assert.Equal(". . . . . . ", Row(h.Show(), 3));
        Assert.True(GD.UiController.StarBarFillAmount.fillAmount > 0.05f);
        GC.CurrentPlayerScore = 950;                           // long play: the bar just short of star 1 (0.48 of 2000)
        Play(h, "rrd");                                        // D on D beside D
        Assert.Equal(1, GD._currentStarNum);
        Assert.Equal(GD.UiController.StarYellow, Kit.Find<UnityEngine.UI.Image>("Star1").sprite);
    }

    [Fact]
    public void Job05_FourMakeABoomWhereTheSetMetAndSpecialBlocksFireTheirAreas()
    {
        var h = Open(22, 1);
        string s = Play(h, "lll");
        Assert.Equal("A[B B+E A C*D C%", Row(s, 2));
        h.Drag(0, 2, 0, -3);                                   // B B on B B+: four B, one already a Cross
        WaitFor(h, " 3 |. Bo. . . . . . "); // the Boom where the set met (its top)
        Assert.Contains("ScoreLabel(Clone): 120", h.Show());
        Assert.Contains("Bo", Row(h.Show(), 3));
        s = WaitFor(h, " 2 |A(. . . . . . C ");                // the Cross: row 2 and column 3 (the Boom and Star in it)
        Assert.Equal("S C . ~ ^ D C S ", Row(s, 1));
        s = WaitFor(h, "PraiseLabel(Clone): Amazing");         // Boom 3x3 (stone, C), Star's fireballs (ice, D, C, stone)
        Assert.Equal("A . . . ~ . . C ", Row(s, 1));
        Assert.Equal(". . . . . . . . ", Row(s, 2));
    }

    [Fact]
    public void Job06_ObstaclesAndCoversReactToClearsBesideThem()
    {
        var h = Open(21, 1);
        string s = Play(h, "rrrdllld");                        // D D D beside the cookie 4 and a mystery item
        Assert.Equal("3 A A 5 5 B E 4 ", Row(s, 2));           // the cookie went one step down
        s = WaitFor(h, "%");
        Assert.Equal(1, Row(s, 3).Count(c => c == '!'));        // the mystery item went and made candies choco-covered
        Assert.Equal(2, Cells(s).Count(c => c == '%'));
        h = Open(22, 2);
        s = WaitFor(Play(h, "llld") == null ? h : h, " 1 |A(");  // A A A beside the stone and the double bubble
        Assert.Equal("A(A E ~ ^ A B S ", Row(s, 1));           // the stone went; the double bubble became a bubble
    }

    [Fact]
    public void Job07_RainDropsTheLevelsBlocksInAtItsIntervals()
    {
        var h = Open(13, 1);
        h.Wait(7);
        Assert.DoesNotContain(Cells(h.Show()), c => c == 'S' || c == '1');
        h.Wait(9);
        Assert.Contains(Cells(h.Show()), c => c == 'S' || c == '1');  // stones and cookies, the level's drop rates
    }

    // Fault mended: BlockDropDown picked its column in 0..maxCol, and a drop in column 0 (off the board) was lost.
    [Fact]
    public void RainLosesNoDropOffTheBoard()
    {
        var h = Open(13, 2, 13);                               // the falling group is low by now
        GameData.SD().dropDownNum = new Vector2Int(2, 3);
        for (int i = 0; i < 6; i++)
        {
            int before = GC.GetComponentsInChildren<Block>().Count(b => b.IsDropDownBlock);
            GC.BlockDropDown();                                    // the rain's timer
            Assert.Equal(before + 2, GC.GetComponentsInChildren<Block>().Count(b => b.IsDropDownBlock));
        }
    }

    [Fact]
    public void Job08_CollectGoalsShowTheirIconsAndCountDownToTheirTick()
    {
        var h = Open(3, 2);
        h.Tap(0, 0);                                           // the collect guide
        string s = h.Show();
        Assert.Contains("GoalCount0: 6", s);
        Assert.Contains("GoalCount1: 6", s);
        Assert.Equal(GD._blockSprites[1].texture, Kit.Find<UnityEngine.UI.Image>("GoalIcon1").sprite.texture);
        Goals("3");                                            // after some play
        s = Play(h, "ld");                                     // three A
        Assert.Contains("GoalDone0: done", s);
        Assert.DoesNotContain("GoalCount0", s);
        Assert.Contains("GoalCount1: 6", s);
        Assert.Contains("score 320", s);                       // 3 x 90
        Assert.Contains("state GamePlayNormal", s);
    }

    [Fact]
    public void Job09_DoneGoalsWinWithHappyTimeAndSaveStarsScoreAndTheNextLevel()
    {
        var h = Open(3, 2);
        h.Tap(0, 0);
        Goals("3", "0");
        Play(h, "ld");
        Assert.Contains("HappyTime: Happy Time!", WaitFor(h, "state InHappyTime"));
        Assert.Matches(@"[A-G]\+", Cells(WaitFor(h, "moves 15")));   // moves left become Cross blocks
        string s = WaitFor(h, "WinLevel: Level 03", 60);
        Assert.Contains("moves 0", s);
        Assert.Contains("ResultScoreNum: " + GC.CurrentPlayerScore, s);
        Assert.Equal(GC.CurrentPlayerScore, Helper.SV().GetHighScore(3));
        Assert.Equal(GD._currentStarNum, Helper.SV().GetStarData(3));
        Assert.NotNull(Kit.Find<UnityEngine.UI.Image>("WinStar1"));
        h.Click("NextBigBtn");                                 // a first clear: to the map
        h.Wait(3);
        Assert.Contains("scene: Map", h.Show());
        Assert.DoesNotContain("numberTx: 4\n  lockIcon: locked", h.Show());
    }

    // Fault mended: GameData._currentStarNum was set only when a star lit and kept from the level before, so a
    // win before the first star lit showed (and would save) the previous win's stars.
    [Fact]
    public void AWinBeforeTheFirstStarShowsNoStarsOfThePreviousWin()
    {
        var h = Open(3, 2);
        h.Tap(0, 0);
        Goals("3", "0");
        Play(h, "ld");
        WaitFor(h, "WinLevel", 60);
        Assert.Equal(3, GD._currentStarNum);
        h.Click("NextBigBtn");
        h.Wait(3);
        h.Click("Level3");
        h.Wait(1);
        h.Click("Play");
        h.Wait(10);
        Goals("3", "0");
        GC.CurrentPlayerMoveNum = 1;                           // the goals done with the last move: no happy time
        Play(h, "ld");
        string s = WaitFor(h, "WinLevel", 30);
        Assert.Contains("ResultScoreNum: 320", s);
        Assert.Equal(0, GD._currentStarNum);
        Assert.Null(Kit.Find<UnityEngine.UI.Image>("WinStar1"));
    }
}
