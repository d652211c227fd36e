/*
 * Plays whole levels through GameHost to check each booster and its button. Each test starts from
 * a fresh save folder, clicks objects by name, taps board cells at the coordinates the text dump
 * gives, and lets game time pass. It then reads the result back from that same dump, from
 * GameData.Instance (GD) and from the saved data in Helper.SV(). The static helpers parse the
 * dump: Rows finds the board lines, Cell cuts one two-character cell, Plain picks out ordinary
 * candies, and MatchingSwap searches the board for a swap that forms a set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Boosters in a level: one test per job, then the faults mended on their paths.
public class BoosterTests
{
    static GameData GD => GameData.Instance;

    // Opens a level from the start command through PlayerPrefs "LevelTestNum" and waits out its goal intro;
    // then gives the boosters (count per type; -1 locked), as long play would have.
    static GameHost Open(int level, params (BoosterType t, int n)[] boosters)
    {
        // A new folder for each call, so no test sees another test's saved data, prefs or
        // clipboard.
        string dir = Path.Combine(Path.GetTempPath(), "booster-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Engine.Reset(dir);
        // Set and saved before the GameHost is built, so the level number is already in place when
        // the host starts the game.
        PlayerPrefs.SetInt("LevelTestNum", level);
        PlayerPrefs.Save();
        var h = new GameHost(dir, 1);
        h.Wait(9.5f);
        // The counts are written after the intro, so each test starts from exactly these numbers,
        // whatever the level set up as it opened; a type not listed keeps the level's own state.
        foreach (var b in boosters) GD.SetBoosterNumByType(b.t, b.n);
        return h;
    }

    /// <summary>
    /// Returns the first capture group of the pattern as an int; for example "moves 12 " with
    /// @"moves (\d+)" gives 12. With no match the group is empty and int.Parse throws a
    /// FormatException.
    /// </summary>
    static int Num(string show, string pattern) => int.Parse(Regex.Match(show, pattern).Groups[1].Value);

    // The board rows as printed (row r = "A B ..." without its label); cell (r, c) is the letter and its mark.
    static Dictionary<int, string> Rows(string show) => show.Split('\n').Where(l => Regex.IsMatch(l, @"^[ \d]\d \|"))
        .ToDictionary(l => int.Parse(l.Substring(0, 2)), l => l.Substring(4));
    /// <summary>
    /// Each row line starts with a two-character right-aligned label and " |", which Rows cuts off
    /// at index 4. Column c is then characters 2c-2 and 2c-1: the letter and its mark, so column 3
    /// is characters 4 and 5.
    /// </summary>
    static string Cell(string show, int r, int c) => Rows(show)[r].Substring(2 * c - 2, 2);
    /// <summary>
    /// Gives every (row, column) that is printed: a row 14 characters long yields columns 1 to 7.
    /// </summary>
    static IEnumerable<(int r, int c)> Cells(string show) => Rows(show).SelectMany(kv => Enumerable.Range(1, kv.Value.Length / 2).Select(c => (kv.Key, c)));
    /// <summary>
    /// Only a capital A to G with a blank mark counts as plain. An empty ". ", a marked cell such
    /// as a boom 'o', a lower-case falling piece and the landing "_ " do not.
    /// </summary>
    static bool Plain(string cell) => cell[0] >= 'A' && cell[0] <= 'G' && cell[1] == ' ';

    // Taps the cell where `show` says it is ("cells: column 1 at x X, row 1 at y Y, S apart").
    static void TapCell(GameHost h, string show, (int r, int c) cell)
    {
        // A cell's tap point is x = X + S·(c−1) and y = Y + S·(r−1); for example X 1.5 and S 0.5
        // put column 3 at x 2.5. Numbers are parsed with the invariant culture, so the dot reads
        // the same under any system culture.
        var m = Regex.Match(show, @"cells: column 1 at x (\S+), row 1 at y (\S+), (\S+) apart");
        float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
        h.Tap(F(1) + F(3) * (cell.c - 1), F(2) + F(3) * (cell.r - 1));
    }

    // Taps what the player sees on the screen at the object's place.
    static void TapOn(GameHost h, string name)
    {
        // First throws InvalidOperationException when no object has that name. Only x and y of the
        // world position are passed to the tap.
        var p = Kit.All().First(go => go.name == name).transform.position;
        h.Tap(p.x, p.y);
    }

    // Two neighbouring candies whose swap makes a set of three or more.
    static ((int, int), (int, int)) MatchingSwap(string show)
    {
        // Maps each printed cell to its two-character text; the swaps below are tried on copies of
        // this map.
        var g = Cells(show).ToDictionary(p => p, p => Cell(show, p.r, p.c));
        // Returns the size of the area of equal plain cells joined edge to edge with s, found by a
        // depth-first fill over the four neighbours. s is in seen from the start, so a lone cell
        // gives 1.
        int Set((int r, int c) s, Dictionary<(int, int), string> b)
        {
            var seen = new HashSet<(int, int)> { s };
            var todo = new Stack<(int r, int c)>(seen);
            while (todo.Count > 0)
            {
                var p = todo.Pop();
                foreach (var n in new[] { (p.r + 1, p.c), (p.r - 1, p.c), (p.r, p.c + 1), (p.r, p.c - 1) })
                    if (b.TryGetValue(n, out var v) && Plain(v) && v == b[s] && seen.Add(n)) todo.Push(n);
            }
            return seen.Count;
        }
        // Each cell is paired with its neighbour below and its neighbour to the right, so every
        // adjacent pair is tried once. Both cells must be plain and hold different letters,
        // because swapping equal letters changes nothing. The first pair in dictionary order whose
        // swap leaves either cell in an area of three or more is returned.
        foreach (var a in g.Keys)
            foreach (var o in new[] { (a.r + 1, a.c), (a.r, a.c + 1) })
                if (g.TryGetValue(o, out var v) && Plain(v) && Plain(g[a]) && v != g[a])
                {
                    // A copy of the board with the two cells exchanged; g itself stays unchanged
                    // for the next pairs.
                    var b = new Dictionary<(int, int), string>(g) { [a] = v, [o] = g[a] };
                    if (Set(a, b) >= 3 || Set(o, b) >= 3) return (a, o);
                }
        throw new Exception("no matching swap");
    }

    [Fact]
    public void ButtonsShowTheirStateAndLockedOrEmptyOnesOpenTheNoticeOrTheShop()
    {
        var h = Open(8, (BoosterType.BoosterType_Hammer, 0), (BoosterType.BoosterType_Switch, 2));
        string s = h.Show();
        Assert.Contains("HammerPlus: +", s);
        Assert.Contains("SwitchNum: 2", s);
        Assert.Contains("RandomBoomLocked: locked", s);
        h.Run("click RandomBoomBtn");
        Assert.Contains("LockDescription: This booster is currently locked.", h.Show());
        h.Run("click LockCloseBtn");
        Assert.Equal(GamePlayState.GamePlayNormal, GD.gamePlayState);
        Assert.True(GD.GameController.nextGroup.enabled);

        GD.SetCoinNum(50);
        h.Run("click HammerBtn");
        Assert.Contains("itemNameTx: Hammer", h.Show());
        h.Run("click BuyBoosterBtn0");                 // 90 coins: too few, the coin shop opens
        Assert.Contains("BuyCoinShopPanel", h.Show());
        h.Run("click CoinShopCloseBtn");
        GD.SetCoinNum(200);
        // With 200 coins the 90-coin purchase goes through: the hammer count goes from 0 to 3 and
        // the saved coins drop to 200 − 90 = 110.
        h.Run("click BuyBoosterBtn0");
        Assert.Contains("HammerNum: 3", h.Show());
        Assert.Equal(110, Helper.SV().coinNum);
        h.Run("click BoosterShopCloseBtn");
        h.Wait(0.5f);
        Assert.Equal(GamePlayState.GamePlayNormal, GD.gamePlayState);
        Assert.True(GD.GameController.nextGroup.enabled);
        Assert.False(GD.UiController.dimScreen.activeSelf);
    }

    [Fact]
    public void HammerClearsTheTappedBlock()
    {
        // The count drops from 2 to 1 on the click itself, before any cell is tapped.
        var h = Open(8, (BoosterType.BoosterType_Hammer, 2));
        h.Run("click HammerBtn");
        string s = h.Show();
        Assert.Contains("HammerNum: 1", s);
        int score = Num(s, @"score (\d+)");
        TapCell(h, s, Cells(s).First(p => Cell(s, p.r, p.c) == ". "));   // an empty cell: nothing happens
        Assert.Contains("state usingBooster", h.Show());
        var block = Cells(s).First(p => p.r == 1 && Plain(Cell(s, p.r, p.c)));
        TapCell(h, s, block);
        h.Wait(0.3f);
        Assert.Equal(GamePlayState.PlayingBoosterEffect, GD.gamePlayState);   // until the hammer's "Completed"
        h.Wait(2);
        s = h.Show();
        Assert.Contains("state GamePlayNormal", s);
        Assert.True(Num(s, @"score (\d+)") > score);
        // The saved count stays at 1 after the hammer is used: the booster spent on the click is
        // not given back.
        Assert.Equal(1, Helper.SV().boostDic[(int)BoosterType.BoosterType_Hammer]);
    }

    [Fact]
    public void SwitchSwapsTwoBlocksAndClearsTheMatch()
    {
        var h = Open(5, (BoosterType.BoosterType_Switch, 1));
        h.Run("click SwitchBtn");
        string s = h.Show();
        var (a, b) = MatchingSwap(s);
        // Plain cells are counted before the swap; afterwards there must be at least three fewer.
        int blocks = Cells(s).Count(p => Plain(Cell(s, p.r, p.c)));
        TapCell(h, s, a);
        TapCell(h, s, b);
        h.Wait(3);
        string after = h.Show();
        Assert.Contains("state GamePlayNormal", after);
        Assert.True(Num(after, @"score (\d+)") > Num(s, @"score (\d+)"));
        Assert.True(Cells(after).Count(p => Plain(Cell(after, p.r, p.c))) <= blocks - 3);
        // The only switch has been used, so its button now shows the plus, as the empty hammer did
        // in the first test.
        Assert.Contains("SwitchPlus: +", after);
    }

    [Fact]
    public void MoreMovesAddsItsMovesOneByOneAndPlayGoesOn()
    {
        var h = Open(8, (BoosterType.BoosterType_MoreGroup, 1));
        int moves = Num(h.Show(), @"moves (\d+)");
        h.Run("click AddMovesBtn");
        h.Wait(1.5f);
        string s = h.Show();
        Assert.Contains("AddMoveEffect", s);
        // Halfway through, only part of the moves has arrived: between 1 and 5 of them after 1.5
        // s.
        Assert.InRange(Num(s, @"moves (\d+)"), moves + 1, moves + 5);
        h.Wait(3);
        s = h.Show();
        Assert.DoesNotContain("AddMoveEffect", s);
        // All 6 moves have arrived after 4.5 s. The trailing space keeps "moves 16" from matching
        // inside "moves 160".
        Assert.Contains("moves " + (moves + 6) + " ", s);
        Assert.Contains("state GamePlayNormal", s);
        Assert.True(GD.GameController.nextGroup.enabled);
    }

    [Fact]
    public void RandomBoomTurnsThreeCandiesIntoBoomsThatFire()
    {
        var h = Open(8, (BoosterType.BoosterType_RandomBoom, 1));
        string s = h.Show();
        // Booms are the cells whose mark character is 'o'; exactly three more must show once the
        // booster has armed them.
        int booms = Cells(s).Count(p => Cell(s, p.r, p.c)[1] == 'o');
        h.Run("click RandomBoomBtn");
        h.Wait(3);
        string armed = h.Show();
        Assert.Equal(booms + 3, Cells(armed).Count(p => Cell(armed, p.r, p.c)[1] == 'o'));
        h.Wait(4);
        string after = h.Show();
        Assert.Contains("state GamePlayNormal", after);
        // The booms must fire for more than 100 points above the score before the click.
        Assert.True(Num(after, @"score (\d+)") > Num(s, @"score (\d+)") + 100);
        Assert.Contains("RandomBoomPlus: +", after);
    }

    [Fact]
    public void BlueCandyTakesTheBlocksForTwentyPointsEachAndCountsTheGoals()
    {
        var h = Open(3);
        h.Tap(0, 0);                                   // the collect guide
        h.Wait(0.5f);
        GD.SetBoosterNumByType(BoosterType.BoosterType_BlueCandy, 1);
        string s = h.Show();
        var letters = Cells(s).Select(p => Cell(s, p.r, p.c)).Where(Plain).Select(c => c[0]).ToList();
        int goalA = Num(s, @"GoalCount0: (\d+)"), goalB = Num(s, @"GoalCount1: (\d+)");
        h.Run("click BlueCandyBtn");
        h.Wait(5);
        string after = h.Show();
        // Up to 20 plain candies are taken at 20 points each; for example 25 plain candies give 20
        // taken, +400 score and 5 left.
        int taken = Math.Min(20, letters.Count);
        Assert.Equal(Num(s, @"score (\d+)") + 20 * taken, Num(after, @"score (\d+)"));
        Assert.Equal(letters.Count - taken, Cells(after).Count(p => Plain(Cell(after, p.r, p.c))));
        Assert.Contains("GoalCount0: " + (goalA - letters.Count(c => c == 'A')), after);
        Assert.Contains("GoalCount1: " + (goalB - letters.Count(c => c == 'B')), after);
        Assert.Contains("state GamePlayNormal", after);
    }

    [Fact]
    public void ASecondClickCancelsAWaitingBoosterAndGivesItBack()
    {
        var h = Open(8, (BoosterType.BoosterType_Hammer, 2));
        h.Run("click HammerBtn");
        Assert.Contains("HammerDescription", h.Show());
        h.Run("click HammerBtn");
        string s = h.Show();
        Assert.Contains("HammerNum: 2", s);
        Assert.DoesNotContain("HammerDescription", s);
        Assert.Contains("state GamePlayNormal", s);
        Assert.True(GD.GameController.nextGroup.enabled);
    }

    [Fact]
    public void PreLevelBoostersTickedInThePopupAreUsedAsTheLevelStarts()
    {
        // A first host is built and quit in a new folder, then a second host is started on the
        // same folder. No Engine.Reset is called here, unlike in Open.
        string dir = Path.Combine(Path.GetTempPath(), "booster-" + Guid.NewGuid().ToString("N"));
        new GameHost(dir, 1).Quit();
        var h = new GameHost(dir, 1);
        for (int i = 1; i < 10; i++) Helper.SV().SetStarData(i, 3);
        GD.SetBoosterNumByType(BoosterType.BoosterType_MagicCandy, 2);
        GD.SetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow, 2);
        h.Wait(2);
        h.Run("click englishPlayBtn");
        h.Wait(2);
        h.Run("click Level10");
        Assert.Contains("Keep Panel unlocked!", h.Show());   // the map's guide points at the keep panel
        TapOn(h, "mask");
        h.Run("click MagicCandyBtn");
        h.Run("click BlockFallSlowBtn");
        // Three rows read checked: the two boosters clicked here and one more.
        Assert.Equal(3, h.Show().Split('\n').Count(l => l.Contains("tickIcon: checked")));
        TapOn(h, "mask");                                    // "Now tap Play"
        h.Wait(10);
        h.Tap(0, 0);                                         // the level's keep guide
        h.Wait(2);
        string s = h.Show();
        Assert.Contains("state GamePlayNormal", s);
        Assert.Contains("_ ", string.Concat(Rows(s).Values));  // where the falling group will land
        Assert.Equal(new[] { 3, 1, 1 }, new[] { 5, 6, 7 }.Select(t => Helper.SV().boostDic[t]));
        h.Tap(0, 0);                                         // a touch takes the slow speed: a row in 1.2 s
        // Top is the highest row number that holds a lower-case letter, the falling group. Max
        // throws when no row has one.
        int Top() => Rows(h.Show()).Where(kv => kv.Value.Any(char.IsLower)).Max(kv => kv.Key);
        // Waits in 1/30 s steps until the group moves down a row, so the timing below starts right
        // at a row change.
        for (int top = Top(); top == Top();) h.Wait(1 / 30f);
        int row = Top();
        h.Wait(3.5f);
        Assert.Equal(row - 2, Top());                        // 3 rows at the normal speed
        TapOn(h, "KeepPanel(Clone)");
        s = h.Show();
        // The keep slot shows something other than '-', so it now holds a group.
        Assert.Matches(@"keep [^-]", s);                     // the falling group is kept
        // Remembers the name of the group that comes next; after the drag and the wait it becomes
        // the falling group, which the second tap on the keep panel swaps out.
        string coming = Regex.Match(s, @"next (\S+)").Groups[1].Value;
        h.Drag(0, 2, 0, -3);
        h.Wait(2);
        int moves = Num(h.Show(), @"moves (\d+)");
        // The board line reads "board WxH", and the second number is the board's height, the
        // highest row.
        Assert.Equal(Num(h.Show(), @"board \d+x(\d+)"), Top());  // the new group is still in the top row
        TapOn(h, "KeepPanel(Clone)");                        // a later group swaps with the kept one
        s = h.Show();
        // The newline after the name makes the whole name match, not just its start.
        Assert.Contains("keep " + coming + "\n", s);
        Assert.Matches("[a-g]", string.Concat(Rows(s).Values));  // the group swapped back falls as a group
        Assert.Equal(moves, Num(s, @"moves (\d+)"));         // and costs no move
    }

    [Fact]
    public void TheHammerGuideUnlocksItAndItsForcedTapPressesTheRealButton()
    {
        var h = Open(7);
        string s = h.Show();
        Assert.Contains("The Hammer booster is unlocked. Tap it!", s);
        // Level 7 itself gives 4 hammers; Open passes no boosters here.
        Assert.Contains("HammerNum: 4", s);
        TapOn(h, "mask");
        h.Wait(0.5f);
        s = h.Show();
        // Tapping the guide's mask presses the real hammer button, so one hammer is spent and the
        // hammer waits for a cell.
        Assert.Contains("HammerNum: 3", s);
        Assert.Contains("state usingBooster", s);
        TapCell(h, s, Cells(s).First(p => p.r == 1 && Plain(Cell(s, p.r, p.c))));
        h.Wait(2);
        Assert.Contains("state GamePlayNormal", h.Show());
        Assert.True(Helper.SV().showPlayerGuideRecordDic.ContainsKey((int)PlayerGuideType.hammerUnlocked));
    }

    // Fault: a cancel kept the switch's first pick, so the next switch swapped on a single tap.
    [Fact]
    public void CancelledSwitchForgetsItsFirstPick()
    {
        var h = Open(8, (BoosterType.BoosterType_Switch, 2));
        h.Run("click SwitchBtn");
        string s = h.Show();
        // blocks[0] is the first pick; b is a plain cell with a different candy, so a swap of the
        // two would change both cells.
        var blocks = Cells(s).Where(p => Plain(Cell(s, p.r, p.c))).ToList();
        var b = blocks.First(p => Cell(s, p.r, p.c) != Cell(s, blocks[0].r, blocks[0].c));
        TapCell(h, s, blocks[0]);
        h.Run("click SwitchBtn");
        Assert.Contains("SwitchNum: 2", h.Show());
        h.Run("click SwitchBtn");
        TapCell(h, s, b);
        h.Wait(2);
        string after = h.Show();
        // After the cancel and the new click, the single tap on b is only a first pick: the
        // booster still waits, and neither cell has changed in the next 2 s.
        Assert.Contains("state usingBooster", after);
        Assert.Equal(Cell(s, b.r, b.c), Cell(after, b.r, b.c));
        Assert.Equal(Cell(s, blocks[0].r, blocks[0].c), Cell(after, blocks[0].r, blocks[0].c));
    }

    // Fault: a second click during the +moves effect gave the booster back while the moves still came.
    [Fact]
    public void MoreMovesCannotBeCancelledForFree()
    {
        var h = Open(8, (BoosterType.BoosterType_MoreGroup, 1));
        int moves = Num(h.Show(), @"moves (\d+)");
        h.Run("click AddMovesBtn");
        h.Wait(0.3f);
        // The second click comes 0.3 s in, while the added moves are still arriving.
        h.Run("click AddMovesBtn");
        h.Wait(4);
        string s = h.Show();
        Assert.Contains("moves " + (moves + 6) + " ", s);
        // All 6 moves still arrive, and the saved count stays at 0.
        Assert.Equal(0, Helper.SV().boostDic[(int)BoosterType.BoosterType_MoreGroup]);
    }
}
