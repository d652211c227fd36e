// The Level scene's prefabs: what GameData hands to the GameController (block, tile, effect icon, the three
// groups, the next/keep boxes) and the effects and labels the UIController spawns; and the board printer.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // UIController prefab fields (by field name), built with GameData and used by every Level scene.
    static readonly Dictionary<string, GameObject> levelFx = new Dictionary<string, GameObject>();
    /// <summary>
    /// One prefab shared by every block; it is built first in LevelPrefabs because MakeBlock, run
    /// for the block prefab on the next line, reads it.
    /// </summary>
    static GameObject boosterEffect;

    /// <summary>
    /// Fills GameData's prefab fields and rebuilds levelFx from empty; BuildLevel copies levelFx
    /// into each new UIController, so whatever is here at build time is what that scene gets.
    /// </summary>
    static partial void LevelPrefabs(GameData gd)
    {
        boosterEffect = Fx("BoosterEffect", ParticleSystemStopAction.None, true);
        // The board's block prefab shows its cover; blocks inside groups start with the cover
        // hidden.
        gd._blockPrefabs = Kit.Prefab("Block", go => MakeBlock(go, true));
        gd._blockTilePrefabs = Kit.Prefab("BlockTile", MakeTile);
        gd._blockEffectIconPrefabs = Kit.Prefab("BlockEffectIcon", go => EffectIcon(go));
        // Cells of each shape (groupType1 domino, groupType2 corner, groupType3 2x2 in the order Group.Rotate swaps).
        int[][] shapes = { new[] { 0, 0, 1, 0 }, new[] { 0, 0, 1, 0, 0, 1 }, new[] { 0, 0, 0, 1, 1, 0, 1, 1 } };
        // Each pair in shapes is a column and row offset times the block size: the corner gives
        // Block0 at (0, 0), Block1 at (width, 0) and Block2 at (0, height).
        gd._groupPrefabArr = new GameObject[3];
        for (int g = 0; g < 3; g++)
        {
            int[] cells = shapes[g];
            gd._groupPrefabArr[g] = Kit.Prefab("Group" + (g + 1), go =>
            {
                // blockList starts empty; the child blocks made below are not put into it here.
                go.AddComponent<Group>().blockList = new List<Block>();
                for (int i = 0; i < cells.Length; i += 2)
                {
                    var b = Kit.Ui("Block" + i / 2, go.transform);
                    b.transform.localPosition = new Vector3(cells[i] * GameData.blockSize.width, cells[i + 1] * GameData.blockSize.height);
                    MakeBlock(b, false);
                }
            });
        }
        gd._groupNextPanelBox = Kit.Prefab("GroupNextPanelBox", go => go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("nextBox"));
        gd._groupKeepPanelBox = Kit.Prefab("GroupKeepPanelBox", go => go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("keepBox"));

        levelFx.Clear();
        // The score label has an outline, the praise label none.
        levelFx["scoreUnitTxPrefab"] = Label("ScoreLabel", true);
        levelFx["rewardsLabelTxtPrefab"] = Label("PraiseLabel", false);
        // Disabled, not destroyed, when their system stops; each carries extra child systems.
        levelFx["blockCleanParticleEffectPrefab"] = Fx("BlockCleanEffect", ParticleSystemStopAction.Disable, false, "Spark");
        levelFx["blockBoomEffect"] = Fx("BlockBoomEffect", ParticleSystemStopAction.Disable, false, "Particles0", "Particles1");
        // These loop with no stop action, so they run until code stops them.
        foreach (var n in new[] { "blockCrossEffect", "blockFireBallEffect", "blockFireBallChargeEffect", "SwitchSelectParticleEffectPrefabs",
            "randomBoomEffect", "randomBoomMissileEffect", "randomBoomChargeEffct", "rainbowCandyEffect", "boosterBtnClickEffect",
            "blockFallSpeedSlowEffect", "magicCandyBoosterEffect" })
            levelFx[n] = Fx(n, ParticleSystemStopAction.None, true);
        // Effects the code spawns and forgets end themselves.
        foreach (var n in new[] { "hammerExplosionEffect", "switchParticlEffectPrefabs", "coverBubbleEffect", "coverDoubleBubbleEffect",
            "coverChocoEffect", "cookieEffect1", "cookieEffect2", "cookieEffect3", "cookieEffect4", "cookieEffect5", "stoneEffect",
            "woodEffect", "woodLeafsEffect" })
            levelFx[n] = Fx(n, ParticleSystemStopAction.Destroy);
        levelFx["mysteryItemEffect"] = Kit.Prefab("MysteryItemEffect", go => { go.AddComponent<Canvas>(); go.AddComponent<Image>(); });
        levelFx["hammerAniPrefabs"] = Kit.Prefab("HammerAni", go =>
        {
            var anim = Kit.Ui("HammerAnime", go.transform).AddComponent<Animator>();
            anim.AddState("Hit", 0.8f, "Completed");
            anim.AddState("Completed");
        });
        levelFx["keepPanelPrefab"] = Kit.Prefab("KeepPanel", go =>
        {
            // Tagged groupStayPanel, with a 2.1 by 2.1 collider.
            go.tag = "groupStayPanel";
            go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("keepPanel");
            go.AddComponent<BoxCollider2D>().size = new Vector2(2.1f, 2.1f);
        });
    }

    static void MakeBlock(GameObject go, bool coverActive)
    {
        go.tag = "Block";
        // The collider fills the cell, so the board has no untappable strips between blocks.
        go.AddComponent<BoxCollider2D>().size = new Vector2(GameData.blockSize.width, GameData.blockSize.height);
        var b = go.AddComponent<Block>();
        b._sprite = Kit.Ui("Sprite", go.transform);
        b._sprite.AddComponent<SpriteRenderer>();
        // The Animator is on the sprite child, not on the block root.
        var anim = b._sprite.AddComponent<Animator>();
        anim.AddState("Idle");
        anim.AddState("DropDown", 0.3f, "Idle");
        anim.AddState("AnimClean", 0.5f);
        b.text = Kit.Ui("Text", go.transform);
        b.text.AddComponent<Renderer>();
        // The effect icon starts inactive and is built like the standalone icon prefab.
        b._effectIconSprite = Kit.Ui("EffectIcon", go.transform, false);
        EffectIcon(b._effectIconSprite);
        // Level data gives choco/double-bubble covers by swapping the sprite only, so the board block's cover starts shown.
        b.coverSprite = Kit.Ui("Cover", go.transform, coverActive);
        b.coverSprite.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("coverBubble");
        b._boosterEffect = boosterEffect;
    }

    static void EffectIcon(GameObject go)
    {
        go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("iconBoom");
        // The renderer starts with iconBoom; BlockEffectIcon gets iconStar and iconCross as its
        // sprite list.
        go.AddComponent<BlockEffectIcon>()._blockIconSp = new[] { Kit.Sprite("iconStar"), Kit.Sprite("iconCross") };
    }

    static void MakeTile(GameObject go)
    {
        var t = go.AddComponent<BlockTile>();
        go.AddComponent<BoxCollider2D>().enabled = false;
        t.tileSp = Kit.Ui("TileSp", go.transform);
        t.tileSp.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("tile");
        // Four corner children, each inactive with an empty SpriteRenderer; the three angle
        // sprites are kept on the tile itself.
        GameObject Corner(string n) { var c = Kit.Ui(n, go.transform, false); c.AddComponent<SpriteRenderer>(); return c; }
        t.topLeftAddAngel = Corner("TopLeftAngel");
        t.topRightAddAngel = Corner("TopRightAngel");
        t.bottomLeftAddAngel = Corner("BottomLeftAngel");
        t.bottomRightAddAngel = Corner("BottomRightAngel");
        t.tileAngelSp = Kit.Sprite("tileAngel");
        t.tileAngelSepcialSp = Kit.Sprite("tileAngelSpecial");
        t.tileAngelRoundSp = Kit.Sprite("tileAngelRound");
    }

    // A particle effect prefab (children with their own systems); with a stop action it ends itself after a second.
    static GameObject Fx(string name, ParticleSystemStopAction stop, bool loop = false, params string[] children)
    {
        return Kit.Prefab(name, go =>
        {
            // main returns a module struct whose setters write straight to the system, so setting
            // a local copy works; child systems are non-looping whatever loop is.
            var main = go.AddComponent<ParticleSystem>().main;
            main.loop = loop;
            main.duration = 1f;
            main.stopAction = stop;
            foreach (var c in children) { var m = Kit.Ui(c, go.transform).AddComponent<ParticleSystem>().main; m.loop = false; }
        });
    }

    // A floating label that fades out and switches itself off.
    static GameObject Label(string name, bool outline)
    {
        return Kit.Prefab(name, go =>
        {
            go.AddComponent<Text>();
            if (outline) go.AddComponent<Outline>();
            var tw = go.AddComponent<DOTweenAnimation>();
            // Fades to 0 after a 0.5 s delay over 0.5 s, so the label is gone about a second after
            // play and then deactivates; autoPlay and autoKill aren't set here, unlike in
            // Kit.Tween.
            tw.animationType = DOTweenAnimation.AnimationType.Fade;
            tw.endValueFloat = 0f;
            tw.delay = 0.5f;
            tw.duration = 0.5f;
            tw.onComplete.AddPersistentListener(go, "SetActive", false);
        });
    }

    // The board as a grid of letters: A-G colours (lower case: the falling group), 1-5 cookies, S stone,
    // $ & collect goals, ~ ice, ^ leaves, ! mystery, # no tile; a mark after a letter: o boom, * star, + cross,
    // ( bubble, [ double bubble, % choco cover; _ where the falling group will land (magic candy).
    static string BoardView()
    {
        var gd = GameData.Instance;
        var gc = gd != null ? gd._gameController : null;
        // Returns a one-line notice when there is no controller, no falling group, or
        // GameData.SD() is null.
        if (gc == null || gc.nextGroup == null || GameData.SD() == null) return "board: not built\n";
        int cols = GameData.SD().maxRowAndColumn.column, rows = GameData.SD().maxRowAndColumn.row;
        // Rows 1 to rows + 2 and columns 1 to cols are used and index 0 of each stays empty; the
        // two rows above the board hold blocks above it, such as the falling group.
        var grid = new string[rows + 3, cols + 1];
        foreach (var t in gc.GetComponentsInChildren<BlockTile>())
            if (t.IsNoneTile && InGrid(t.Pos, rows, cols)) grid[t.Pos.row, t.Pos.column] = "# ";
        foreach (var b in gc.GetComponentsInChildren<Block>())
        {
            var g = b.transform.parent.GetComponent<Group>();
            // Next and keep groups are shown on their own line, not on the grid.
            if (g != null && (g == gc.previewGroup || g == gc.stayGroup)) continue;
            var p = gc.getBlockPosByRealPos(b.transform.position);
            if (!InGrid(p, rows, cols)) continue;
            string c = Cell(b);
            // Lower case only for blocks of the falling group that are still in the group.
            grid[p.row, p.column] = g == gc.nextGroup && b.blockIsInGroup ? c.ToLowerInvariant() : c;
        }
        // The magic candy's ghost of the falling group marks where it will land.
        var ghost = gc.nextGroup.ghostGroup;
        if (ghost != null && ghost.gameObject.activeInHierarchy)
            foreach (Transform t in ghost.transform)
            {
                var p = gc.getBlockPosByRealPos(t.position);
                // The ghost only marks empty cells, never over a block or a #.
                if (InGrid(p, rows, cols) && grid[p.row, p.column] == null) grid[p.row, p.column] = "_ ";
            }
        var sb = new StringBuilder();
        sb.AppendFormat("board {0}x{1}  moves {2}  score {3}  state {4}\n", cols, rows, gc.CurrentPlayerMoveNum, gc.CurrentPlayerScore, gd.gamePlayState);
        // The keep group counts only when it is active and its first SpriteRenderer is enabled;
        // otherwise "--" is printed.
        bool kept = gc.stayGroup != null && gc.stayGroup.gameObject.activeSelf && gc.stayGroup.GetComponentInChildren<SpriteRenderer>().enabled;
        sb.AppendFormat("next {0}  keep {1}\n", Mini(gc, gc.previewGroup), kept ? Mini(gc, gc.stayGroup) : "--");
        // World position of cell (1, 1); these are the coordinates tap and drag take, and the
        // spacing printed is the block width.
        Vector2 cell = gc.transform.TransformPoint(GameController.getBlockRealPosByPos(1, 1));
        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "cells: column 1 at x {0:0.00}, row 1 at y {1:0.00}, {2:0.00} apart\n", cell.x, cell.y, GameData.blockSize.width);
        // Printed top down: with 10 rows, rows 12 and 11 come first, unnumbered and blank where
        // empty, then the rule line just above row 10, then rows 10 to 1 numbered with . for empty
        // cells.
        for (int r = rows + 2; r >= 1; r--)
        {
            if (r == rows) sb.Append("   +" + new string('-', cols * 2) + "\n");
            sb.Append(r <= rows ? r.ToString().PadLeft(2) + " |" : "   |");
            for (int c = 1; c <= cols; c++) sb.Append(grid[r, c] ?? (r <= rows ? ". " : "  "));
            sb.Append("\n");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Columns 1 to cols and rows 1 to rows + 2, the two rows above the board included.
    /// </summary>
    static bool InGrid(BlockPos p, int rows, int cols) { return p.column >= 1 && p.column <= cols && p.row >= 1 && p.row <= rows + 2; }

    static string Cell(Block b)
    {
        const string letters = "ABCDEFG123S$&?..~^45!";
        int t = (int)b.Type;
        var ice = b.BlockIceType;
        // BlockCount marks come before cover marks, so a covered block with BlockCount 5 still
        // shows *; e.g. Type 0 with BlockCount 5 gives "A*", and a Type past the end of letters
        // gives "?".
        char mark = b.BlockCount >= 6 ? '+' : b.BlockCount == 5 ? '*' : b.BlockCount == 4 ? 'o'
            : ice == IceType.coverBubble ? '(' : ice == IceType.coverDoubleBubble ? '[' : ice == IceType.coverChoco ? '%' : ' ';
        return (t < letters.Length ? letters[t] : '?') + mark.ToString();
    }

    // A group's blocks as rows of letters, top row first ("AB/C.").
    static string Mini(GameController gc, Group g)
    {
        if (g == null) return "--";
        var cells = g.GetComponentsInChildren<Block>().Select(b => (gc.getBlockPosByRealPos(b.transform.position), Cell(b)[0])).ToList();
        if (cells.Count == 0) return "--";
        int c0 = cells.Min(x => x.Item1.column), c1 = cells.Max(x => x.Item1.column);
        int r0 = cells.Min(x => x.Item1.row), r1 = cells.Max(x => x.Item1.row);
        var rowsStr = new List<string>();
        // Rows run top down inside the group's bounding box: A at column 4 row 12, B at column 5
        // row 12 and C at column 4 row 11 give "AB" then "C.".
        for (int r = r1; r >= r0; r--)
        {
            var line = new StringBuilder();
            for (int c = c0; c <= c1; c++)
                line.Append(cells.Where(x => x.Item1.column == c && x.Item1.row == r).Select(x => (char?)x.Item2).FirstOrDefault() ?? '.');
            rowsStr.Add(line.ToString());
        }
        return string.Join("/", rowsStr);
    }
}
