/*
 * Runs one puzzle level on a Unity MonoBehaviour. Start builds the tile grid and the starting
 * blocks from the level data, sets up the playing, preview and kept groups, and subscribes to the
 * move and spawn commands. Each frame, Update steps falling blocks down and then handles
 * keep-panel and booster taps. Blocks live in _blockDic under "column,row" keys, and connected
 * groups of three or more same-type blocks are handed to a CleanController; boosters and block
 * effects feed the same cleaning path. Follow-up steps such as failure, out-of-range, happy time
 * and level complete wait in DoWorkAfterCalmDown until _effectCount is zero and every block is
 * Normal or Suspend.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Analytics.Experimental;


/// <summary>
/// Subclasses can hook into DoGameCompletedCheck, SuckHoldCollectWork, BlockIsCalmDown,
/// RemoveBlockFromStage, removeBlockFromDic and the virtual Start, Update and CurrentPlayerScore.
/// The base versions of the first two do nothing.
/// </summary>
public class GameController : MonoBehaviour
{
    public GameObject[] _groupPrefabArr;
    /// <summary>
    /// Maps "column,row" strings from getBlockPosStr to the block in that cell. The fall, match,
    /// effect and calm-down checks all read it, so a block missing from it is invisible to them. A
    /// key holds one block, so UpdateBlockDicKey and ForceUpdateBlockDicKey drop whatever block was
    /// at the new key.
    /// </summary>
    public Dictionary<string, Block> _blockDic;
    /// <summary>
    /// Built only in Start, and only when the level has square blocks; each cell's BlockTile says
    /// whether it is a none tile. Methods here index it directly, so it has to exist before Update
    /// runs.
    /// </summary>
    Dictionary<string, BlockTile> _tileDic;
    /// <summary>
    /// The group in play. CheckGroupIsHit, PauseGame and ResemeGame toggle its enabled flag, and
    /// HappyTimeWork destroys its blocks.
    /// </summary>
    public Group nextGroup;
    /// <summary>
    /// Sits in the preview slot until SpawnNextGroup promotes it to nextGroup and creates a new
    /// one.
    /// </summary>
    public Group previewGroup;
    /// <summary>
    /// Group in the keep slot. After the first SpawnNextGroup it is a placeholder of the preview's
    /// type with hidden sprites, until the player keeps a real group.
    /// </summary>
    public Group stayGroup;
    /// <summary>
    /// False until the first keep, which hides the placeholder instead of swapping with it.
    /// </summary>
    bool hasKeptGroup;
    /// <summary>
    /// Set by a tap on the keep panel and reset by SpawnNextGroup, so each spawned group can be
    /// kept or swapped at most once.
    /// </summary>
    bool hitGroupFirstTouch;
    /// <summary>
    /// Tells SpawnNextGroup whether to build all three groups or only promote the preview.
    /// </summary>
    bool gameStarted;

    public GameObject _blockEffectIconPrefabs;

    public GameObject _blockTilePrefabs;
    public GameObject _blockPrefabs;
    public GameObject _groupKeepPanelBox;
    public GameObject _groupNextPanelBox;

    /// <summary>
    /// These three slot positions are computed in Start from the grid size, in the controller's
    /// local space.
    /// </summary>
    public Vector2 GroupPreviewPositionFromLevelData;

    Vector2 GroupStartPositionFormLevelData;

    Vector2 GroupStayPositionFromLevelData;
    /// <summary>
    /// levelMoveNum times starFactor, set in Start. The star bar shows the score divided by this
    /// value, so 20 moves with a factor of 50 means 1000 points fill the bar.
    /// </summary>
    int _threeStarNum;
    /// <summary>
    /// Every change to the move count goes through this setter. It runs the first-move life cost,
    /// clamping, target-score completion, the out-of-moves failure chain and the out-of-range
    /// check, then refreshes the move label.
    /// </summary>
    public int CurrentPlayerMoveNum
    {
        get { return _currentPlayerMoveNum; }
        set
        {
            // Only a drop of exactly one from the stored value counts as the first move. Going
            // from 50 to 49 sets isMadeFirstMove and takes one life; larger changes, such as
            // adding moves, do not.
            if (!isMadeFirstMove && _currentPlayerMoveNum - 1 == value)
            {
                isMadeFirstMove = true;
                Helper.GD().LifeNum--;
            }
            // Negative values are stored as zero, so 3 minus 5 leaves 0 and the failure check
            // below still fires.
            if (value < 0)
            {
                _currentPlayerMoveNum = 0;
            }
            else {
                _currentPlayerMoveNum = value;
            }
            // On target-score levels, reaching the target with no moves left goes straight to
            // completion. SwitchToGameCompleteState ignores repeat calls through its own flag.
            if (Helper.SD().type == LevelType.TargetSore && CurrentPlayerScore >= GameData.SD().targetScore && Helper.GC().CurrentPlayerMoveNum <= 0)
            {
                SwitchToGameCompleteState();
            }
            // Failure starts only from normal play while the level-select popup is hidden. The
            // state becomes PendingLevelFailed at once, so later changes don't start a second
            // chain. Happy-time countdowns run in InHappyTime, so they never reach this branch.
            if (_currentPlayerMoveNum <= 0 && Helper.GD().gamePlayState == GamePlayState.GamePlayNormal
                && !Helper.UC().levelSelectedPopup.isActiveAndEnabled)
            {
                Helper.GD().gamePlayState = GamePlayState.PendingLevelFailed;
                // Runs once the board is calm and then hands the final decision to Helper.DW. By
                // that point a cascade may have lifted the score past the target, so the inner
                // work checks that first.
                Action calmDownWork = () => {
                    Action work = () =>
                    {
                        // Completion wins over failure when a pending target-score level has ended
                        // at or above the target.
                        if (Helper.GD().gamePlayState == GamePlayState.PendingLevelFailed && Helper.SD().type == LevelType.TargetSore && CurrentPlayerScore >= GameData.SD().targetScore)
                        {
                            SwitchToGameCompleteState();
                            return;
                        }
                        // Checks the state again, because completion or another path may have
                        // moved it away from PendingLevelFailed. Only if it hasn't does this
                        // pause, show the out-of-moves panel and report the fail event.
                        if (Helper.GD().gamePlayState == GamePlayState.PendingLevelFailed)
                        {
                            Helper.GD().gamePlayState = GamePlayState.Pause;
                            Helper.UC().ShowOutOfMovePanel();
                            AnalyticsEvent.LevelFail(Helper.GD().SelectedLevelNum);
                        }
                    };
                    Helper.DW(1.2f, work);
                };
                // This callback throws the retry coroutines away, so nothing here can stop the
                // chain. A new chain starts on every assignment that reaches this branch.
                Action<Coroutine> setCoroutine = co => { };
                StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 0.5f));
            }

            // Every assignment that leaves moves remaining starts a check for OutRange, which
            // SpawnNextGroupBeforeNoEffect sets when the preview group can't fit. The panel shows
            // only if the state is still OutRange when the work given to Helper.DW runs.
            if (_currentPlayerMoveNum > 0)
            {
                Action calmDownWork = () => {
                    Action work = () =>
                    {
                        if (Helper.GD().gamePlayState == GamePlayState.OutRange)
                        {
                            Helper.GD().gamePlayState = GamePlayState.Pause;
                            GameData.Instance.UiController.ShowOutOfRangePanel();
                        }
                    };
                    Helper.DW(1.2f, work);
                };
                Action<Coroutine> setCoroutine = co => { };
                StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 0.5f));
            }


            GameData.Instance.UiController.moveTxt.text = _currentPlayerMoveNum.ToString();
        }
    }

    int _currentPlayerMoveNum = 50;
    int _currentPlayerScore = 0;

    internal void TestButtonClick()
    {
    }

    /// <summary>
    /// Stores the value, but the label text is built by formatting SelectedLevelNum into the
    /// localized "Play level" string. Start passes that same number.
    /// </summary>
    public int LevelNumTxt
    {
        get { return _levelNumTxt; }
        set
        {
            _levelNumTxt = value;
            I2.Loc.LocalizedString lstr = "Play level";
            GameData.Instance.UiController.levelNumTxt.text = string.Format(lstr, Helper.GD().SelectedLevelNum);
        }
    }

    int _levelNumTxt;

    /// <summary>
    /// Virtual so subclasses can change scoring. The base setter updates the score label and tweens
    /// the star bar.
    /// </summary>
    public virtual int CurrentPlayerScore
    {
        get { return _currentPlayerScore; }
        set
        {
            _currentPlayerScore = value;
            GameData.Instance.UiController.scoreTxt.text = _currentPlayerScore.ToString();

            // The fraction of the three-star score, e.g. 250 of 1000 gives 0.25. The value isn't
            // clamped here, and it relies on _threeStarNum having been set in Start.
            float goalValue = (float)_currentPlayerScore / (float)_threeStarNum;
            DOSetter<float> setFillAmount = x => {
                GameData.Instance.UiController.StarBarFillAmount.fillAmount = x;
                Helper.UC().ValueChangeCheck();
            };

            // DOTween animates from the bar's current fill to the goal over 0.5 s, calling the
            // setter on each step so ValueChangeCheck sees every intermediate value. A score
            // change during a tween starts another tween from wherever the bar is.
            DOTween.To(setFillAmount, GameData.Instance.UiController.StarBarFillAmount.fillAmount, goalValue, 0.5f);
        }
    }

    /// <summary>
    /// The order matters. The tiles and blocks come first because the random block rolls depend on
    /// neighbours. The move count is assigned before _threeStarNum and the group positions. The
    /// command subscriptions come last.
    /// </summary>
    protected virtual void Start()
    {
        Application.targetFrameRate = 60;
        _gd = GameData.Instance;
        _blockDic = new Dictionary<string, Block>();
        // Keys of randomRateDic are "blockType:iceType" strings; GetBlockRandomType splits them
        // with GetChoiseBlockTypeByKeyStr.
        randomBlockTypeList = Helper.SD().randomRateDic.dictionary.Keys.ToList();
        _blockPrefabs = GameData.Instance._blockPrefabs;
        _blockTilePrefabs = GameData.Instance._blockTilePrefabs;

        _blockEffectIconPrefabs = GameData.Instance._blockEffectIconPrefabs;
        _groupPrefabArr = GameData.Instance._groupPrefabArr;
        _groupKeepPanelBox = GameData.Instance._groupKeepPanelBox;
        _groupNextPanelBox = GameData.Instance._groupNextPanelBox;
        _effectLayer = Helper.UC().effectLayer;
        LevelUnitData selectedLvdata = GameData.Instance.selectedLvdata;

        // Without level data or square blocks, no tiles or blocks are built and _tileDic stays
        // null, yet the move, score and group setup below still runs.
        if (selectedLvdata != null)
        {
            if (selectedLvdata.squareBlockList.Count() > 0)
            {
                _tileDic = new Dictionary<string, BlockTile>();
                // Rows run from the top down and columns from 1. squareBlockList is indexed by
                // column and then row with these 1-based numbers, so both lists need entries up to
                // the maximum row and column.
                for (int row = selectedLvdata.maxRowAndColumn.row; row >= 1; row--)
                {
                    for (int column = 1; column < selectedLvdata.maxRowAndColumn.column + 1; column++)
                    {
                        SquareBlock sb = selectedLvdata.squareBlockList[column].listItem[row];
                        GameObject bob = (Instantiate(_blockTilePrefabs, transform));
                        BlockTile bt = bob.GetComponent<BlockTile>();
                        bt.IsNoneTile = sb.isNoneTile;
                        // getBlockRealPosByPos places cell (1,1) at the controller's local origin.
                        bob.transform.localPosition = getBlockRealPosByPos(column, row);
                        bt.Pos = new BlockPos(column, row);
                        _tileDic.Add(getBlockPosStr(column, row), bt);
                    }
                }

 

                // Centres the grid on the camera: the controller moves half the grid width left of
                // the viewport centre, plus a fixed 0.515, and (rows + 1) block heights divided by
                // 1.8 below it.
                Vector2 startPos = Camera.main.ViewportToWorldPoint(new Vector2(0.5f, 0.5f));
                startPos = new Vector2(startPos.x - (selectedLvdata.maxRowAndColumn.column * GameData.blockSize.width) / 2
                    + 0.515f, startPos.y - ((selectedLvdata.maxRowAndColumn.row + 1) * GameData.blockSize.height) / 1.8f);

                transform.position = new Vector2(startPos.x, startPos.y);

                // Fixed blocks go in first so the random rolls in the second pass can test for
                // matches against them.
                InitBlock(selectedLvdata, false);
                InitBlock(selectedLvdata, true);
            }
        }

        // Assigning through the property runs the setter's checks and writes the move label.
        CurrentPlayerMoveNum = GameData.SD().levelMoveNum;
        _threeStarNum = GameData.SD().levelMoveNum * GameData.SD().starFactor;
        GameData.Instance._currentStarNum = 0;   // the stars lit in this level only, not the last level's
        LevelNumTxt = GameData.Instance.SelectedLevelNum;
        // The preview, start and keep slots sit just above the top row. The start x uses integer
        // division, so 9 columns give a block width times (9 - 2) / 2 = 3.
        GroupPreviewPositionFromLevelData = new Vector2(0.1f, GameData.SD().maxRowAndColumn.row * GameData.blockSize.height + 0.12f);
        GroupStartPositionFormLevelData = new Vector2(GameData.blockSize.width * ((GameData.SD().maxRowAndColumn.column - 2) / 2), GameData.SD().maxRowAndColumn.row * GameData.blockSize.height);
        GroupStayPositionFromLevelData = new Vector2(GameData.blockSize.width * (GameData.SD().maxRowAndColumn.column - 2) - 0.1f, GameData.SD().maxRowAndColumn.row * GameData.blockSize.height + 0.12f);
        SpawnNextGroup();
        // After a fixed 8 s, levels with isDropDownBlock start the BlockDropDown cycle, unless
        // happy time or a pending failure has begun. From then on BlockDropDown reschedules
        // itself.
        Helper.GC().DoActionWithDelay(8f, () =>
        {
            if (GameData.SD().isDropDownBlock && GameData.Instance.gamePlayState != GamePlayState.InHappyTime
            && GameData.Instance.gamePlayState != GamePlayState.PendingLevelFailed)
            {
                float delay = GetDropDownTime();
                Invoke("BlockDropDown", delay);
            }
        });

        // Paired with the removals in OnDisable.
        Helper.GD().addCurrentMoveCommand += AddCurrentMoveAction;
        Helper.GD().spawnNextGroupCommand += SpawnNextGroup;
    }
    /// <summary>
    /// Removes the two handlers that Start adds.
    /// </summary>
    private void OnDisable()
    {
        Helper.GD().addCurrentMoveCommand -= AddCurrentMoveAction;
        Helper.GD().spawnNextGroupCommand -= SpawnNextGroup;
    }
    /// <summary>
    /// Goes through the property so added moves get the same checks. A positive addition never
    /// counts as the first move.
    /// </summary>
    private void AddCurrentMoveAction(int addMoveNum)
    {
        CurrentPlayerMoveNum = CurrentPlayerMoveNum + addMoveNum;
    }
    /// <summary>
    /// The fall step runs before tap handling, so a tap sees the board after this frame's fall.
    /// </summary>
    protected virtual void Update()
    {
        ChangeBlockToFall();
        // Keep-panel taps count only in normal play and while Helper.UC().isKeepPanelTime is true.
        if (Helper.GD().gamePlayState == GamePlayState.GamePlayNormal && Helper.UC().isKeepPanelTime)
        {
            CheckGroupIsHit();
        }
        BoosterTouchWork();
    }
    /// <summary>
    /// A tap is passed to the booster command only when it hits a Block-tagged candy, collect or
    /// obstacle that isn't in the playing group. A tap that hits nothing passes null, which clears
    /// a pending switch selection. A tap on any other collider does nothing.
    /// </summary>
    void BoosterTouchWork()
    {
        if (Input.GetMouseButtonDown(0) && GameData.Instance.gamePlayState == GamePlayState.usingBooster
            && Helper.GD().currentUsingBoosterCommand != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.tag == "Block")
                {
                    Block selectBlock = hit.collider.gameObject.GetComponent<Block>();
                    if (selectBlock)
                    {
                        if (IsCandyBall(selectBlock.Type) || Helper.IscollectType(selectBlock.Type) || Helper.IsObstacleType(selectBlock.Type))
                        {
                            if (!selectBlock.blockIsInGroup)
                            {
                                Helper.GD().currentUsingBoosterCommand(selectBlock, new Vector2());
                            }
                        }
                    }
                }
            }
            else
            {
                Helper.GD().currentUsingBoosterCommand(null, new Vector2());
            }
        }
    }
    /// <summary>
    /// Each booster sets PlayingBoosterEffect while it animates. That state stops BoosterTouchWork
    /// and keep-panel taps until the booster restores GamePlayNormal and calls
    /// currentUsingBoosterCompletedCommand, if one is set.
    /// </summary>
    public void BoosterEffect(BoosterType bType, Block targetBlock = null, Vector2 targetPos = default)
    {
        if (targetBlock != null)
        {
            // Set for every booster that has a target, including a switch tap that only marks a
            // selection.
            targetBlock.isHitByEffect = true;
        }


        switch (bType)
        {
            case BoosterType.BoosterType_Hammer:
                if (targetBlock != null)
                {
                    // The hammer animation is placed on the block. The clean waits until the
                    // animator's layer 0 is in the "Completed" state, so the game stays in
                    // PlayingBoosterEffect until then.
                    GameObject hammerAnim = Instantiate(Helper.UC().hammerAniPrefabs, _effectLayer.transform);
                    hammerAnim.transform.position = targetBlock.transform.position;
                    Animator anim = hammerAnim.transform.Find("HammerAnime").GetComponent<Animator>();
                    Helper.GD().gamePlayState = GamePlayState.PlayingBoosterEffect;
                    StartCoroutine(waitForAnimComplete("Completed", anim, () =>
                    {
                        Helper.GD().audioSourcePlayer.PlayWithName("Hammer");
                        CleanAblock(targetBlock);
                        Destroy(hammerAnim);
                        GameObject hammerExploreEffect = Helper.UC().GetBoosterHammerExploreEffect();
                        hammerExploreEffect.transform.position = targetBlock.transform.position;
                        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                        if (Helper.GD().currentUsingBoosterCompletedCommand != null)
                        {
                            Helper.GD().currentUsingBoosterCompletedCommand();
                        }
                    }));


                }
                break;

            case BoosterType.BoosterType_Switch:
                if (targetBlock != null)
                {
                    // The first tap stores the block and shows a marker, and a tap on another
                    // block swaps the two. A repeat tap on the same block, or a null target,
                    // cancels the selection and removes the markers.
                    if (blockWaitingForSwitch == null)
                    {
                        blockWaitingForSwitch = targetBlock;
                        GameObject targetEffect = Helper.UC().GetBoosterSwitchSelectEffect();
                        targetEffect.transform.position = blockWaitingForSwitch.transform.position;
                        switchSelectEffectList.Add(targetEffect);
                    }
                    else if (targetBlock != blockWaitingForSwitch)
                    {
                        GameObject targetEffect = Helper.UC().GetBoosterSwitchSelectEffect();
                        targetEffect.transform.position = targetBlock.transform.position;
                        switchSelectEffectList.Add(targetEffect);
                        Helper.GD().gamePlayState = GamePlayState.PlayingBoosterEffect;
                        // The swap runs in the work handed to Helper.DW, which captures both
                        // blocks. blockWaitingForSwitch is cleared only at its end, and
                        // PlayingBoosterEffect keeps BoosterTouchWork from sending another tap
                        // before then.
                        Helper.DW(1.5f, () =>
                        {
                            List<GameObject> switchEffectList = new List<GameObject>();
                            for (int i = 0; i < 2; i++)
                            {
                                switchEffectList.Add(Helper.UC().GetBoosterSwitchEffect());
                            }
                            switchEffectList[0].transform.position = targetBlock.transform.position;
                            switchEffectList[1].transform.position = blockWaitingForSwitch.transform.position;

                            // World positions are swapped through a copy of the target's position.
                            // Each block's ForceUpdataBlockPos runs right after its own move.
                            Vector3 targetBlockPos = targetBlock.transform.position;
                            targetBlock.transform.position = blockWaitingForSwitch.transform.position;
                            targetBlock.ForceUpdataBlockPos();

                            blockWaitingForSwitch.transform.position = targetBlockPos;
                            blockWaitingForSwitch.ForceUpdataBlockPos();
                            Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                            Helper.GD().audioSourcePlayer.PlayWithName("Switch");

                            if (Helper.GD().currentUsingBoosterCompletedCommand != null)
                            {
                                Helper.GD().currentUsingBoosterCompletedCommand();
                            }
                            foreach (GameObject es in switchSelectEffectList)
                            {
                                Destroy(es);
                            }

                            // Both swapped blocks are then checked for new matches through
                            // BlockCleaningWork, handed to Helper.DW with 0.1f.
                            List<Block> blocList = new List<Block>();
                            blocList.Add(blockWaitingForSwitch);
                            blocList.Add(targetBlock);
                            Helper.DW(0.1f, () =>
                            {
                                BlockCleaningWork(blocList);
                            });

                            blockWaitingForSwitch = null;
                        });
                    }
                    else
                    {
                        blockWaitingForSwitch = null;
                        foreach (GameObject es in switchSelectEffectList)
                        {
                            Destroy(es);
                        }
                    }
                }
                else
                {
                    blockWaitingForSwitch = null;
                    foreach (GameObject es in switchSelectEffectList)
                    {
                        Destroy(es);
                    }
                }

                break;


            // Picks up to three bombs, charges each to BlockCount 4 as its missile lands, and
            // cleans them all at the end. The Helper.DW offsets are 1.2 for the charge effect,
            // 1.6, 2.0 and 2.4 for the missiles plus 0.4 for each hit, 2.5 to remove the charge
            // effect, and 3.6 for the clean.
            case BoosterType.BoosterType_RandomBoom:
                Helper.GD().gamePlayState = GamePlayState.PlayingBoosterEffect;
                Vector2 randomBoomChargeEffectPos = new Vector2(3.8f, 6.4f);
                GameObject randomBoomEffect = Helper.UC().GetBoosterRandomBoomEffect();
                randomBoomEffect.transform.position = new Vector2(4.2f, 6.5f);

                GameObject randomBoomChargeEffect = null;
                Helper.DW(1.2f, () =>
                {
                    randomBoomChargeEffect = Helper.UC().GetBoosterRamdomBoomChargeEffect();
                    randomBoomChargeEffect.transform.position = randomBoomChargeEffectPos;
                });



                List<Block> blist = _blockDic.Values.ToList();
                bool isNotFinish = false;
                int count = 0;
                List<Block> bombList = new List<Block>();
                // Draws random blocks until three different bombs are found or the list runs out.
                // A bomb must be a plain candy in Normal state with BlockCount 0 and no ice. A
                // chosen block stays in blist; if it is drawn again, the Contains test fails and
                // it is removed then.
                do
                {
                    isNotFinish = false;
                    while (blist.Count > 0)
                    {
                        int index = UnityEngine.Random.Range(0, blist.Count);
                        Block b = blist[index];
                        if (IsCandyBall(b.Type) && b.State == BlockState.Normal && b.BlockCount == 0
                            && !bombList.Contains(b) 
                            && b.BlockIceType == IceType.none
                            )
                        {
                            bombList.Add(b);
                            isNotFinish = true;
                            count++;
                            break;
                        }
                        else
                        {
                            blist.Remove(b);
                        }
                    }
                }
                while (count < 3 && isNotFinish);

                float missileDelay = 1.6f;
                foreach (Block bl in bombList)
                {
                    // Each lambda captures its own bl from the foreach, so each missile flies to a
                    // different bomb.
                    Helper.DW(missileDelay, () =>
                    {
                        GameObject missileEffect = Helper.UC().GetBoosterRandomBoomMissileEffect(randomBoomChargeEffectPos);
                        missileEffect.transform.DOMove(bl.transform.position, 0.4f, false);
                        Helper.GD().audioSourcePlayer.PlayWithName("TigerFire");
                        Helper.DW(0.4f,()=> {
                            Destroy(missileEffect);
                            bl.BlockCount = 4;
                        });
                    });
                    missileDelay = missileDelay + 0.4f;
                }


                Helper.DW(2.5f, () =>
                {
                    Destroy(randomBoomChargeEffect);
                });
                // Cleaning, the state reset and the completion callback all happen in this last
                // step, so the booster isn't finished until it runs.
                Helper.DW(3.6f, () =>
                {
                    foreach (Block block in bombList)
                    {
                        CleanAblock(block);
                    }
                    Destroy(randomBoomEffect);
                    Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                    if (Helper.GD().currentUsingBoosterCompletedCommand != null)
                    {
                        Helper.GD().currentUsingBoosterCompletedCommand();
                    }
                });
                break;
            // Sucks up to 20 eligible blocks into a growing hole. Each block gets its own start
            // offset in BoosterEffectSuckABlock, and all of them are removed in one final step.
            case BoosterType.BoosterType_BlueCandy:
                List<Block> allSurvivingBlocks = _blockDic.Values.ToList();
                int needRemoveMaxCount = 20;
                List<Block> orderedBlocks = new List<Block>();
                int surviveCount = allSurvivingBlocks.Count();
                GameObject holeBlackHole = Helper.UC().GetBoosterRainbowCandyEffect();
                holeBlackHole.transform.DOScale(2f, 0.6f);

                AudioSource holeSound = Helper.GD().audioSourcePlayer.PlayWithName("BlockHole");
                
                if(holeSound != null)
                {
                    holeSound.DOFade(0.6f,1.5f);
                    holeSound.DOPitch(2,1.5f);
                }
                // Start offsets grow by a shrinking step: 0.28 for the first pick and 0.26 for the
                // next, giving 0.68, 0.94, 1.18 and so on. The step reaches 0 at the fifteenth
                // pick and turns negative after it, so offsets peak at 2.5 (picks 14 and 15) and
                // fall to 2.2 by the twentieth.
                float indexBase = 0.4f;
                float intervals = 0.3f;
                float maxIndex = 0;
                Helper.GD().gamePlayState = GamePlayState.PlayingBoosterEffect;
                do
                {
                    isNotFinish = false;
                    // Uses the same draw-and-discard scheme as the random bomb. Ineligible draws
                    // are removed and surviveCount tracks the list size; a picked block stays in
                    // the list until it is drawn again and fails the Contains test.
                    while (surviveCount > 0)
                    {
                        int index = UnityEngine.Random.Range(0, allSurvivingBlocks.Count());
                        Block b = allSurvivingBlocks[index];
                        if (IsCandyBall(b.Type) || Helper.IsObstacleType(b.Type) || Helper.IscollectType(b.Type))
                        {
                            if (b.State == BlockState.Normal || b.State == BlockState.Suspend)
                            {
                                // Blocks already charged to BlockCount 4, 5 or 6 are left for
                                // their own effect.
                                if (!b.blockIsInGroup && !orderedBlocks.Contains(b) && b.BlockCount != 4 && b.BlockCount != 5 && b.BlockCount != 6)
                                {
                                    orderedBlocks.Add(b);
                                    isNotFinish = true;
                                    needRemoveMaxCount--;
                                    intervals-=0.02f;
                                    indexBase+= intervals;
                                    // InDisappear takes the block out of Normal, so the fall step,
                                    // match scans and other pickers ignore it while it is being
                                    // sucked in.
                                    b.State = BlockState.InDisappear;
                                    StartCoroutine(BoosterEffectSuckABlock(b, holeBlackHole.transform.position, indexBase));
                                    if (indexBase > maxIndex) maxIndex = indexBase;
                                    break;
                                }
                            }
                        }
                        allSurvivingBlocks.Remove(b);
                        surviveCount--;
                    }
                }
                while (needRemoveMaxCount > 0 && isNotFinish);

                // The finale is handed to Helper.DW with maxIndex + 1, which is 3.5 when 14 or
                // more blocks were picked. It shrinks the hole, fades the sound, removes the
                // picked blocks, restores normal play and then calls DoGameCompletedCheck.
                Helper.DW(maxIndex+1f, () => {
                    holeBlackHole.transform.DOScale(0, 0.6f);
                    if (holeSound != null)
                    {
                        holeSound.DOFade(0, 0.6f);
                        holeSound.DOPitch(0, 0.6f);
                    }
                    Helper.DW(0.6f,()=> {
                        Helper.GD().audioSourcePlayer.StopWithName("BlockHole");
                        Destroy(holeBlackHole.gameObject);
                    });

                    // Removal happens while the state is still PlayingBoosterEffect, so PraiseWork
                    // inside RemoveBlockFromStage doesn't count these blocks.
                    foreach (Block block in orderedBlocks)
                    {
                        RemoveBlockFromStage(block);
                    }
                    Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                    if (Helper.GD().currentUsingBoosterCompletedCommand != null)
                    {
                        Helper.GD().currentUsingBoosterCompletedCommand();
                    }
                    DoGameCompletedCheck();
                });
                break;

        }
    }
    /// <summary>
    /// Hook called after the blue-candy booster; the base version does nothing.
    /// </summary>
    protected virtual void DoGameCompletedCheck() { }

    /// <summary>
    /// Animates only the block's sprite into the hole. The Block stays in _blockDic until the
    /// booster's final step removes it.
    /// </summary>
    public IEnumerator BoosterEffectSuckABlock(Block blockUnit, Vector3 target, float delay)
    {
        yield return new WaitForSeconds(delay);
        SpriteRenderer spSp = blockUnit._sprite.GetComponent<SpriteRenderer>();
        GameObject blockSp = blockUnit._sprite.gameObject;
        // Removing the Animator keeps it from driving the sprite while the curves below set
        // position, scale and rotation.
        Destroy(blockSp.GetComponent<Animator>());
        Vector3 from = blockSp.transform.position;
        // The Popup sorting layer draws the sprite (order 3) and its effect icon (order 2) above
        // the board during the flight.
        spSp.sortingLayerName = "Popup";
        spSp.sortingOrder = 3;
        if (blockUnit._effectIconSprite.gameObject.activeSelf)
        {
            SpriteRenderer sp = blockUnit._effectIconSprite.GetComponent<SpriteRenderer>();
            sp.sortingLayerName = "Popup";
            sp.sortingOrder = 2;
        }

        // dis is half the straight-line distance, and speed is dis / 0.7, so every flight lasts
        // 0.7 s regardless of distance.
        float dis = ((Vector2)(target - from)).magnitude / 2.0f;
        GameData.Instance.UiController.showScoreLabelAt(blockSp.transform.position, 20, blockUnit.Type, true,"Booster",4);
        // Each sucked block adds 20 points when its flight starts after its delay, so the score
        // rises with the animation.
        Helper.GC().CurrentPlayerScore += 20;
        float speed = dis / 0.7f; //arbitrary speed
        float time = dis / speed;
        AnimationCurve curveX = AnimationCurve.EaseInOut(0, from.x, time, target.x);
        AnimationCurve curveY = AnimationCurve.EaseInOut(0, from.y, time, target.y);
        // The rotation reaches a random 90 to 359 degrees at 80% of the flight. The scale holds at
        // 1 until 65% and shrinks to 0 at the end.
        AnimationCurve rotationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(time * 0.8f, UnityEngine.Random.Range(90, 360)));
        AnimationCurve curveScale = new AnimationCurve(new Keyframe(time * 0.65f, 1f), new Keyframe(time, 0f));
        float startTime = Time.time;
        float disCovered = 0;

        Vector3 heading = from - target;
        float distance = heading.magnitude;
        Vector3 direction = heading / distance;

        // The extra key at 70% bends the path. It lies halfway between the target and the start,
        // turned about z by dis times 7 to 12 degrees; dis 2 gives 14 to 24 degrees.
        Vector3 direction1 = Quaternion.AngleAxis(dis * UnityEngine.Random.Range(7, 13), new Vector3(0, 0, 1)) * direction;
        Vector3 newHeading = direction1 * distance / 2.0f;
        Vector3 newOffset = newHeading + target;
        curveX.AddKey(time * 0.7f, newOffset.x);
        curveY.AddKey(time * 0.7f, newOffset.y);

        // disCovered always ends up equal to the time since startTime, so the curves are sampled
        // by elapsed time and the loop ends on the first frame past the flight time.
        while (disCovered < time)
        {
            float distan = (Time.time - startTime) - disCovered;
            disCovered += distan;
            blockSp.transform.position = new Vector3(curveX.Evaluate(disCovered), curveY.Evaluate(disCovered), 0);
            blockSp.transform.localScale = new Vector3(curveScale.Evaluate(disCovered), curveScale.Evaluate(disCovered));
            blockSp.transform.eulerAngles = new Vector3(0, 0, rotationCurve.Evaluate(disCovered));
            yield return new WaitForEndOfFrame();
        }
        // Hook that receives the block's type and ice type; the base version does nothing.
        SuckHoldCollectWork(blockUnit.Type, blockUnit.BlockIceType);
    }
    protected virtual void SuckHoldCollectWork(BlockType bType, IceType blockIceType) { }
    /// <summary>
    /// Checks every frame until layer 0's current state has the given name. There is no timeout.
    /// </summary>
    public IEnumerator waitForAnimComplete(string name, Animator anim, Action act)
    {
        yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).IsName(name));
        act();
    }

    /// <summary>
    /// Only type1 to type7 count as candy.
    /// </summary>
    public bool IsCandyBall(BlockType bType)
    {
        bool isCandyBall = false;

        if (bType == BlockType.type1 || bType == BlockType.type2 || bType == BlockType.type3 || bType == BlockType.type4
            || bType == BlockType.type5 || bType == BlockType.type6 || bType == BlockType.type7)
        {
            isCandyBall = true;
        }

        return isCandyBall;
    }
    /// <summary>
    /// Cleans one block on its own CleanController with true as the second StartClean argument, as
    /// the effect and booster paths do. The match cleaning in BlockCleaningWork calls StartClean
    /// without it.
    /// </summary>
    void CleanAblock(Block block)
    {
        CleanController cleanController = new CleanController();
        block.State = BlockState.Cleaning;
        cleanController.AddNeedCleanBlock(block);
        block._cleanController = cleanController;
        cleanController.StartClean(this, true);
    }

    /// <summary>
    /// Start calls this twice: the false pass builds the fixed, non-random blocks, and the true
    /// pass rolls the random ones.
    /// </summary>
    void InitBlock(LevelUnitData selectedLvdata, bool isAddRandomBlock)
    {
        // Bottom row first: the no-match roll skips blocks with nothing under them yet (isOnAir).
        for (int row = 1; row <= selectedLvdata.maxRowAndColumn.row; row++)
        {
            for (int column = 1; column < selectedLvdata.maxRowAndColumn.column + 1; column++)
            {
                SquareBlock sb = selectedLvdata.squareBlockList[column].listItem[row];
                if (sb.blockData.type != BlockType.empty)
                {
                    // For random cells, GetBlockRandomType picks the type, and the ice type too
                    // when the cell has no ice. It rerolls so the board doesn't start with a ready
                    // match.
                    if (sb.blockData.type == BlockType.random && isAddRandomBlock)
                    {
                        Block block = CreateBlock(sb);
                        GetBlockRandomType(block);
                        // Assigning Type to itself runs the property setter once with the final
                        // rolled type.
                        block.Type = block.Type;
                        if (sb.blockData.iceType != IceType.none)
                        {
                            block.BlockIceType = sb.blockData.iceType;
                        }
                        // Only blocks that still have no ice after the roll are marked
                        // isRandomBlock.
                        if(block.BlockIceType == IceType.none)
                        {
                            block.isRandomBlock = true;
                        }
                        // Ice types ice4, ice5 and ice6 set BlockCount to 4, 5 and 6, the counts
                        // that TriggerOnEffectBlcok fires during happy time.
                        if (sb.blockData.iceType == IceType.ice4)
                        {
                            block.BlockCount = 4;
                        }
                        if (sb.blockData.iceType == IceType.ice5)
                        {
                            block.BlockCount = 5;
                        }
                        if (sb.blockData.iceType == IceType.ice6)
                        {
                            block.BlockCount = 6;
                        }
                        block.State = BlockState.Normal;
                        if (sb.blockData.type == BlockType.stone || sb.blockData.type == BlockType.collect2 || sb.blockData.type == BlockType.collect3
                             || sb.blockData.type == BlockType.cookie1 || sb.blockData.type == BlockType.cookie2 || sb.blockData.type == BlockType.cookie3
                             || sb.blockData.type == BlockType.cookie4 || sb.blockData.type == BlockType.cookie5 || sb.blockData.type == BlockType.mysteryItem)
                        {
                            block.State = BlockState.Suspend;
                        }
                    }
                    else if (sb.blockData.type != BlockType.random && !isAddRandomBlock)
                    {
                        Block block = CreateBlock(sb);
                        // Fixed blocks copy the cell's block data whole instead of rolling a type.
                        block.BlockData = sb.blockData;
                        if (sb.blockData.iceType == IceType.ice4)
                        {
                            block.BlockCount = 4;
                        }
                        if (sb.blockData.iceType == IceType.ice5)
                        {
                            block.BlockCount = 5;
                        }
                        if (sb.blockData.iceType == IceType.ice6)
                        {
                            block.BlockCount = 6;
                        }
                        block.State = BlockState.Normal;
                        // Stones, collect2 and collect3, cookies and mystery items start as
                        // Suspend, which the fall step skips, so they stay where the level places
                        // them. DoWorkAfterCalmDown still counts Suspend as settled.
                        if (sb.blockData.type == BlockType.stone || sb.blockData.type == BlockType.collect2 || sb.blockData.type == BlockType.collect3
                             || sb.blockData.type == BlockType.cookie1 || sb.blockData.type == BlockType.cookie2 || sb.blockData.type == BlockType.cookie3
                             || sb.blockData.type == BlockType.cookie4 || sb.blockData.type == BlockType.cookie5 || sb.blockData.type == BlockType.mysteryItem)
                        {
                            block.State = BlockState.Suspend;
                        }
                    }
                }
            }
        }

        // at some delay time, clean blocks if posible
        Helper.DW(3.3f, () =>
        {
            // Each of the two passes from Start hands a full-board BlockCleaningWork to Helper.DW
            // with 3.3f.
            BlockCleaningWork();
        });
    }

    /// <summary>
    /// Instantiates under the controller at the cell's local position and copies the cell's ice
    /// type. It sets neither Type nor State; the caller does that.
    /// </summary>
    Block CreateBlock(SquareBlock sb)
    {
        Block block = (Instantiate(_blockPrefabs, transform)).GetComponent<Block>();
        block.Pos = sb.pos;
        block.transform.localPosition = getBlockRealPosByPos(block.Pos.column, block.Pos.row);
        block.BlockIceType = sb.blockData.iceType;
        return block;
    }

    /// <summary>
    /// Tries the randomRateDic keys in random order, without repeats, until the block would not
    /// complete a group of three or more. The rate values themselves are not used here.
    /// </summary>
    protected void GetBlockRandomType(Block block)
    {
        List<string> blockList = new List<string>(randomBlockTypeList);
        do
        {
            int index = UnityEngine.Random.Range(0, blockList.Count());
            int[] blockTypeByIceTypeList = GetChoiseBlockTypeByKeyStr(blockList[index]);
            // Once a roll has given the block an ice type other than none, later rerolls keep that
            // ice and change only the type.
            block.SetBlockTypeWithoutChangeColor((BlockType)blockTypeByIceTypeList[0]);
            if (block.BlockIceType == IceType.none)
            {
                block.BlockIceType = (IceType)blockTypeByIceTypeList[1];
            }
            blockList.RemoveAt(index);
            // When every key has been tried, the last roll stays even if it completes a match; the
            // break skips the match test for it.
            if (blockList.Count() == 0)
            {
                Debug.Log("error break");
                break;
            }
        }
        while (GetBlockNeedCleanList(block).Count() > 2);
    }

    /// <summary>
    /// True only for a cell that has a tile and that tile is not a none tile; cells off the grid
    /// return false.
    /// </summary>
    public bool IsTileHadAt(int col, int row)
    {
        bool result = false;
        string key = getBlockPosStr(col, row);
        if (_tileDic.ContainsKey(key))
        {
            result = !_tileDic[key].IsNoneTile;
        }
        return result;
    }

    /// <summary>
    /// spawn next group
    /// </summary>
    public void SpawnNextGroup()
    {
        // Reset so the new playing group can be kept once.
        hitGroupFirstTouch = false;
        // The type is rolled first. On the first call it becomes the playing group's type; on
        // later calls it becomes the new preview's.
        int type = (int)GetGroupType();
        // The first call builds the playing group, the preview and a keep-slot placeholder. The
        // placeholder uses the preview's type with its block sprites hidden, so the keep panel
        // looks empty.
        if (!gameStarted)
        {
            gameStarted = true;

            nextGroup = (Instantiate(_groupPrefabArr[type], transform)).GetComponent<Group>();
            nextGroup.transform.localPosition = GroupStartPositionFormLevelData;
            nextGroup.GroupState = GroupState.start;
            nextGroup.GroupType = (GroupType)type;
            // The playing group stays disabled if play isn't normal when it is created.
            if (Helper.GD().gamePlayState != GamePlayState.GamePlayNormal)
            {
                nextGroup.GetComponent<Group>().enabled = false;
            }

            type = (int)GetGroupType();
            previewGroup = (Instantiate(_groupPrefabArr[type], transform)).GetComponent<Group>();
            previewGroup.transform.localPosition = GroupPreviewPositionFromLevelData;
            previewGroup.GetComponent<Group>().enabled = false;
            previewGroup.GroupState = GroupState.preview;
            previewGroup.GroupType = (GroupType)type;

            stayGroup = (Instantiate(_groupPrefabArr[type], transform)).GetComponent<Group>();
            stayGroup.transform.localPosition = GroupStayPositionFromLevelData;
            stayGroup.GetComponent<Group>().enabled = false;
            stayGroup.GroupState = GroupState.stay;
            stayGroup.GroupType = (GroupType)type;

            for (int i = 0; i < stayGroup.transform.childCount; i++)
            {
                Block _tmpBlock = stayGroup.transform.GetChild(i).GetComponent<Block>();
                _tmpBlock._sprite.GetComponent<SpriteRenderer>().enabled = false;
            }

            // The next-panel frame is created once, above the top row.
            GameObject _tmpGroupNextPanelBox = Instantiate(_groupNextPanelBox, transform);
            _tmpGroupNextPanelBox.transform.localPosition = new Vector2(0.58f, GameData.SD().maxRowAndColumn.row * GameData.blockSize.height + 0.66f);
        }
        else
        {
            // Later calls move the preview to the start slot and make it the playing group,
            // enabling it only in normal play, then create a fresh preview of the rolled type.
            previewGroup.transform.localPosition = GroupStartPositionFormLevelData;
            nextGroup = previewGroup;
            nextGroup.GroupState = GroupState.start;
            if (Helper.GD().gamePlayState == GamePlayState.GamePlayNormal)
            {
                nextGroup.GetComponent<Group>().enabled = true;
            }
            previewGroup = (Instantiate(_groupPrefabArr[type], transform)).GetComponent<Group>();
            previewGroup.GroupType = (GroupType)type;
            previewGroup.transform.localPosition = GroupPreviewPositionFromLevelData;
            previewGroup.GetComponent<Group>().enabled = false;
            previewGroup.GroupState = GroupState.preview;
        }
    }

    /// <summary>
    /// Gets the group type.
    /// </summary>
    /// <returns>The group type.</returns>
    GroupType GetGroupType()
    {
        // Treats groupTypeRateDic's entries as back-to-back percentage ranges and returns the
        // entry whose range holds rand. The keys are group type numbers written as strings.
        List<string> typeNameList = GameData.SD().groupTypeRateDic.dictionary.Keys.ToList();
        int rand = UnityEngine.Random.Range(0, 100);
        float baseValue = 0;
        GroupType _type = GroupType.groupType1;
        for (int i = 0; i < typeNameList.Count(); i++)
        {
            string groupStrType = typeNameList[i];
            GroupType groupTypeUnit = (GroupType)int.Parse(groupStrType);
            float percentValue = GameData.SD().groupTypeRateDic.dictionary[groupStrType];
            // Both ends are inclusive and checked in key order. With rates {"0": 30, "1": 70}, a
            // roll of 30 picks type 0 and 31 to 99 pick type 1. If the rates don't cover the roll,
            // groupType1 is returned.
            if (rand <= baseValue + percentValue && rand >= baseValue)
            {
                _type = groupTypeUnit;
                break;
            }
            baseValue += percentValue;
        }
        return _type;
    }




    /// <summary>
    /// Handles a tap on the keep panel. The first keep parks the playing group and spawns the next
    /// one; later keeps swap the playing group with the kept one.
    /// </summary>
    public void CheckGroupIsHit()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // RaycastAll finds the panel even under other colliders. Every hit is scanned, but
            // hitGroupFirstTouch lets only the first matching one act.
            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity);
            if (hits.Length > 0)
            {
                List<RaycastHit2D> hitList = hits.ToList();

                for (int i = 0; i < hitList.Count(); i++)
                {
                    if (hitList[i].collider.gameObject.tag == "groupStayPanel" && nextGroup.enabled)
                    {
                        if (!hitGroupFirstTouch)
                        {
                            if (!hasKeptGroup)
                            {
                                // The placeholder from the first spawn is deactivated, not
                                // destroyed.
                                stayGroup.gameObject.SetActive(false);
                                nextGroup.transform.localPosition = stayGroup.transform.localPosition;
                                // Except for groupType3, the three checks run one after another: a
                                // group at 90 degrees turns to 180, then 270, then 0, so any
                                // quarter-turn ends at 0. Each child turns the other way, so its
                                // world orientation stays the same.
                                if (nextGroup.GroupType != GroupType.groupType3)
                                {
                                    if ((int)nextGroup.transform.eulerAngles.z == 90)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }
                                    if ((int)nextGroup.transform.eulerAngles.z == 180)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }

                                    if ((int)nextGroup.transform.eulerAngles.z == 270)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }
                                }

                                // Disabled while parked, as PauseGame does with the playing group;
                                // SpawnNextGroup then promotes the preview.
                                nextGroup.GetComponent<Group>().enabled = false;
                                stayGroup = nextGroup;
                                stayGroup.GroupState = GroupState.stay;
                                SpawnNextGroup();
                                hasKeptGroup = true;
                                stayGroup.ResetBlockState();

                                Helper.GD().audioSourcePlayer.PlayWithName("Keep");
                            }
                            else
                            {
                                if (nextGroup.GroupType != GroupType.groupType3)
                                {
                                    if ((int)nextGroup.transform.eulerAngles.z == 90)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }
                                    if ((int)nextGroup.transform.eulerAngles.z == 180)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }

                                    if ((int)nextGroup.transform.eulerAngles.z == 270)
                                    {
                                        nextGroup.transform.Rotate(0, 0, 90);
                                        foreach (Transform child in nextGroup.transform)
                                        {
                                            child.transform.Rotate(0, 0, -90);
                                        }
                                    }
                                }
                                // Swap: the playing group, unrotated as above, goes to the keep
                                // slot. The kept group moves to the start slot and is enabled, and
                                // the two exchange roles and GroupState values.
                                nextGroup.transform.localPosition = stayGroup.transform.localPosition;
                                stayGroup.transform.localPosition = GroupStartPositionFormLevelData;
                                nextGroup.GetComponent<Group>().enabled = false;
                                Group theSaveGroup = nextGroup;
                                nextGroup = stayGroup;
                                nextGroup.GetComponent<Group>().enabled = true;
                                stayGroup = theSaveGroup;
                                nextGroup.GroupState = GroupState.start;
                                stayGroup.GroupState = GroupState.stay;
                                stayGroup.ResetBlockState();

                                Helper.GD().audioSourcePlayer.PlayWithName("Keep");
                            }
                        }
                        hitGroupFirstTouch = true;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Columns must be within 1 to max and rows above 0. There is no upper row limit, so cells
    /// above the grid, where groups spawn, count as inside.
    /// </summary>
    public bool CheckInsideBG(BlockPos pos)
    {
        return (pos.column >= 1 && pos.column <= GameData.SD().maxRowAndColumn.column && pos.row > 0);
    }

    /// <summary>
    /// Moves a block from the key of its current Pos to newPos. Any other block stored at newPos
    /// loses its entry, and the old key comes from Pos, so this must run before Pos changes.
    /// </summary>
    public void UpdateBlockDicKey(Block block, BlockPos newPos)
    {
        string key = getBlockPosStr(block.Pos.column, block.Pos.row);
        if (_blockDic.ContainsKey(key))
        {
            _blockDic.Remove(key);
        }
        string newKey = getBlockPosStr(newPos.column, newPos.row);
        if (_blockDic.ContainsKey(newKey))
        {
            _blockDic.Remove(newKey);
        }
        _blockDic.Add(newKey, block);
    }

    /// <summary>
    /// Unlike UpdateBlockDicKey, this leaves any entry under the block's current Pos in place.
    /// </summary>
    public void ForceUpdateBlockDicKey(Block block, BlockPos newPos)
    {
        string newKey = getBlockPosStr(newPos.column, newPos.row);
        if (_blockDic.ContainsKey(newKey))
        {
            _blockDic.Remove(newKey);
        }
        _blockDic.Add(newKey, block);
    }


    /// <summary>
    /// Builds the key for a cell: column 3, row 7 gives "3,7". Both _blockDic and _tileDic use it.
    /// </summary>
    public static string getBlockPosStr(int column, int row)
    {
        return column + "," + row;
    }

    /// <summary>
    /// Converts a world point to a cell. With a block width of 1, local x 2.0 gives (int)(2 + 0.5 +
    /// 1) = 3, the column that getBlockRealPosByPos centres at x 2. The cast truncates toward zero.
    /// </summary>
    public BlockPos getBlockPosByRealPos(Vector2 pos)
    {
        Vector2 posInBg = transform.InverseTransformPoint(pos);
        return new BlockPos((int)(posInBg.x / GameData.blockSize.width + GameData.blockSize.width / 2 + 1),
                            (int)(posInBg.y / GameData.blockSize.height + GameData.blockSize.height / 2 + 1));
    }

    /// <summary>
    /// A cell's local position is (column - 1) widths and (row - 1) heights, so cell (1,1) sits at
    /// the origin.
    /// </summary>
    public static Vector2 getBlockRealPosByPos(int column, int row)
    {
        return new Vector2(column * GameData.blockSize.width - GameData.blockSize.width, row * GameData.blockSize.height - GameData.blockSize.height);
    }

    /// <summary>
    /// Called every frame from Update.
    /// </summary>
    public void ChangeBlockToFall()
    {
        ChangeBlockToFallDelay();
    }

    /// <summary>
    /// Moves every Normal or Falling block one step down per frame and lands it when it can go no
    /// further. A landing block is checked for matches on its own.
    /// </summary>
    public void ChangeBlockToFallDelay()
    {
        // Iterates a copy, so changes to _blockDic made while blocks move or clean don't disturb
        // the loop.
        Dictionary<string, Block> _blockDicTmp = new Dictionary<string, Block>(_blockDic);
        List<Block> blist = _blockDicTmp.Values.ToList();
        foreach (Block b in blist)
        {
            if (b.State == BlockState.Normal || b.State == BlockState.Falling)
            {
                BlockPos newPos = new BlockPos() { column = b.Pos.column, row = b.Pos.row - 1 };
                bool isTileNone = _tileDic.ContainsKey(getBlockPosStr(newPos.column, newPos.row)) && _tileDic[getBlockPosStr(newPos.column, newPos.row)].IsNoneTile;
                // GetCeilRowOfColumn gives the row just above the column's top tile. A drop-down
                // block at or above that row keeps falling whatever is under it, which carries new
                // drops down through the area above the grid. A column with no tiles gives -1, so
                // drop-down blocks there keep falling.
                bool isColumnInLimit = b.Pos.row < GetCeilRowOfColumn(b.Pos.column);
                if ((GetBlockInDictionary(b.Pos.column, b.Pos.row - 1, _blockDic) == null && b.Pos.row > 1 && !isTileNone) ||
                    (!isColumnInLimit && b.IsDropDownBlock))
                {
                    b.State = BlockState.Falling;
                    if (b.IsDropDownBlock)
                    {
                        // Drop-down blocks move half a block height per frame; all others move a
                        // full block height.
                        b.transform.position += new Vector3(0, -GameData.blockSize.height * 0.5f, 0);
                    }
                    else
                    {
                        b.transform.position += new Vector3(0, -GameData.blockSize.height, 0);
                    }

                    // The cell is recomputed from the new world position rather than by
                    // decrementing the row, so a half step changes Pos only when it crosses a cell
                    // boundary.
                    b.Pos = getBlockPosByRealPos(b.transform.position);
                }
                else
                {
                    if (b.State == BlockState.Falling)
                    {
                        // Only types whose number is below 7 play the landing animation.
                        if ((int)b.Type < 7)
                        {
                            b.DropDownAnim();
                        }
                        b.State = BlockState.Normal;
                        List<Block> tmp = new List<Block>();
                        tmp.Add(b);
                        // Only the landed block is checked, so a match forms as soon as it
                        // settles.
                        BlockCleaningWork(tmp);
                    }


                }
            }
        }
    }

    /// <summary>
    /// Returns null for an empty cell or one outside the grid.
    /// </summary>
    public Block GetBlockInDictionary(int column, int row, Dictionary<string, Block> blockdic)
    {
        string key = getBlockPosStr(column, row);
        return blockdic.ContainsKey(key) ? _blockDic[key] : null;
    }

    /// <summary>
    /// Scans the given blocks, or every board block when null. Each group of three or more
    /// connected same-type blocks goes to a new CleanController.
    /// </summary>
    public void BlockCleaningWork(List<Block> blockListValue = null)
    {
        List<Block> blockList;
        if (blockListValue == null)
        {
            blockList = _blockDic.Values.ToList();
        }
        else
        {
            blockList = blockListValue;
        }


        for (int i = 0; i < blockList.Count(); i++)
        {
            Block _value = blockList[i];
            if (_value.State == BlockState.Normal || _value.State == BlockState.Cleaning)
            {
                // Blocks over an empty or falling cell are skipped so a match isn't cleared before
                // the column settles. ChangeBlockToFallDelay checks each block again when it stops
                // falling.
                if (!isOnAir(_value))
                {
                    List<Block> tmpBlockList = GetBlockNeedCleanList(_value);
                    // More than 2 means the block plus at least two connected neighbours of its
                    // type, e.g. a row of three.
                    if (tmpBlockList.Count() > 2)
                    {
                        // At least one Normal, plain block has to take part. A group made only of
                        // collect or obstacle types, or only of blocks already Cleaning, is not
                        // cleaned. This also keeps an already cleaning group from being queued
                        // again when a later member is scanned.
                        bool hasNormalBlock = false;
                        foreach (Block b in tmpBlockList)
                        {
                            if (b.State == BlockState.Normal && !Helper.IscollectType(b.Type) && !Helper.IsObstacleType(b.Type))
                            {
                                hasNormalBlock = true;
                                break;
                            }
                        }

                        CleanController cleanController = new CleanController();
                        for (int i2 = tmpBlockList.Count() - 1; i2 >= 0; i2--)
                        {
                            Block block = tmpBlockList[i2];
                            if (hasNormalBlock)
                            {
                                block.CleanAnim();
                                block._cleanController = cleanController;
                                block.State = BlockState.Cleaning;
                                cleanController.AddNeedCleanBlock(block);
                            }
                        }
                        // StartClean runs even when hasNormalBlock is false; the controller then
                        // holds no blocks.
                        cleanController.StartClean(this);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Flood fill over four-way neighbours of the same type. The list grows while the for loop
    /// walks it, and each found block is removed from a copy of the board so it is added only once.
    /// Same-type blocks at (2,1), (3,1) and (4,1), found from (3,1), give a list of three. The
    /// starting block is not filtered by state or isOnAir.
    /// </summary>
    List<Block> GetBlockNeedCleanList(Block block)
    {
        Dictionary<string, Block> _blockDicTmp = new Dictionary<string, Block>(_blockDic);
        List<Block> needCleanBlockList = new List<Block>();
        needCleanBlockList.Add(block);
        _blockDicTmp.Remove(getBlockPosStr(block.Pos.column, block.Pos.row));

        for (int i = 0; i < needCleanBlockList.Count(); i++)
        {
            Block blockUnit = needCleanBlockList[i];
            List<Block> tmpList = GetSameTypeBlockFromSurronding(blockUnit, _blockDicTmp);
            if (tmpList.Count() > 0)
            {
                needCleanBlockList.AddRange(tmpList);
            }
        }

        return needCleanBlockList;
    }

    /// <summary>
    /// Neighbours above, below, left and right are compared with the starting block's Type.
    /// </summary>
    List<Block> GetSameTypeBlockFromSurronding(Block block, Dictionary<string, Block> blockDic)
    {
        BlockPos blockPos = block.Pos;

        List<Block> outPutBlockList = new List<Block>();
        Block b1 = GetBlockInDictionary(blockPos.column, blockPos.row + 1, blockDic);
        Block b2 = GetBlockInDictionary(blockPos.column, blockPos.row - 1, blockDic);
        Block b3 = GetBlockInDictionary(blockPos.column - 1, blockPos.row, blockDic);
        Block b4 = GetBlockInDictionary(blockPos.column + 1, blockPos.row, blockDic);

        CheckBlockAndAddToList(b1, outPutBlockList, block.Type, blockDic);
        CheckBlockAndAddToList(b2, outPutBlockList, block.Type, blockDic);
        CheckBlockAndAddToList(b3, outPutBlockList, block.Type, blockDic);
        CheckBlockAndAddToList(b4, outPutBlockList, block.Type, blockDic);

        return outPutBlockList;
    }

    /// <summary>
    /// A block is on air when it is Normal, above row 1, and the cell below is empty or holds a
    /// Falling block. A block resting on a none tile never is, and neither is a block in any other
    /// state.
    /// </summary>
    bool isOnAir(Block block)
    {
        BlockPos newPos = new BlockPos() { column = block.Pos.column, row = block.Pos.row - 1 };
        bool isUpBlockTileNone = _tileDic.ContainsKey(getBlockPosStr(newPos.column, newPos.row)) && _tileDic[getBlockPosStr(newPos.column, newPos.row)].IsNoneTile;
        bool isOnAir = false;
        Block upBlock = GetBlockInDictionary(block.Pos.column, block.Pos.row - 1, _blockDic);
        bool isUpBlockInFalling = upBlock == null || (upBlock != null && upBlock.State == BlockState.Falling);
        if (!isUpBlockTileNone)
        {
            isOnAir = (block.State == BlockState.Normal && isUpBlockInFalling && block.Pos.row > 1);
        }
        return isOnAir;
    }

    /// <summary>
    /// A neighbour joins only if it has the same Type, is Normal or Cleaning, and isn't on air.
    /// Once added it leaves blockDic, so the flood fill can't take it twice.
    /// </summary>
    void CheckBlockAndAddToList(Block block, List<Block> blist, BlockType type, Dictionary<string, Block> blockDic)
    {
        if (block != null && block.Type == type && isBlockOnCleaningConbine(block) && !isOnAir(block))
        {
            blist.Add(block);
            string key = getBlockPosStr(block.Pos.column, block.Pos.row);
            if (blockDic.ContainsKey(key))
            {
                blockDic.Remove(key);
            }
        }
    }

    bool isBlockOnCleaningConbine(Block block)
    {
        return block.State == BlockState.Normal || block.State == BlockState.Cleaning;
    }

    /// <summary>
    /// Unregisters, hides and destroys the block. PraiseWork runs even for a null block, so every
    /// call feeds the combo praise during normal play.
    /// </summary>
    public virtual void RemoveBlockFromStage(Block block)
    {
        if (block)
        {
            removeBlockFromDic(block, _blockDic);
            block.gameObject.SetActive(false);
            Destroy(block.gameObject);
        }
        PraiseWork();
    }

    /// <summary>
    /// Finds the block by value, so it works even when the block's Pos no longer matches its key.
    /// Only the first matching entry is removed.
    /// </summary>
    public virtual void removeBlockFromDic(Block block, Dictionary<string, Block> dic)
    {
        if (dic.ContainsValue(block))
        {
            KeyValuePair<string, Block> tmp = dic.First(kvp => kvp.Value == block);
            dic.Remove(tmp.Key);
        }
    }

    /// <summary>
    /// Collects collect and obstacle blocks in the four neighbouring cells and switches them to
    /// Cleaning at once, so a later call for a nearby cell won't return them again.
    /// </summary>
    public List<Block> GetNeedRemoveSurroundObstacle(BlockPos pos)
    {
        List<Block> obstacleList = new List<Block>();
        checkAndGetObstacle(pos.column, pos.row + 1, ref obstacleList);
        checkAndGetObstacle(pos.column, pos.row - 1, ref obstacleList);
        checkAndGetObstacle(pos.column - 1, pos.row, ref obstacleList);
        checkAndGetObstacle(pos.column + 1, pos.row, ref obstacleList);
        return obstacleList;
    }

    void checkAndGetObstacle(int column, int row, ref List<Block> obstacleList)
    {
        Block block = GetBlockInDictionary(column, row, _blockDic);
        if (block)
        {
            if (Helper.IsObstacleType(block.Type) || Helper.IscollectType(block.Type))
            {
                if ((block.State == BlockState.Normal || block.State == BlockState.Suspend))
                {
                    block.State = BlockState.Cleaning;
                    obstacleList.Add(block);
                }
            }
        }
    }

    /// <summary>
    /// All the given blocks share one controller, with true passed to StartClean as in CleanAblock.
    /// </summary>
    public void CleanBlocks(List<Block> blocks)
    {
        CleanController cleanController = new CleanController();
        foreach (Block block in blocks)
        {
            block.State = BlockState.Cleaning;
            cleanController.AddNeedCleanBlock(block);
            block._cleanController = cleanController;
        }
        cleanController.StartClean(this, true);
    }

    /// <summary>
    /// _effectCount rises here and falls later through ReduceEffectCount(0.5f), so
    /// DoWorkAfterCalmDown and isGameCalmDown wait at least half a second after each effect.
    /// </summary>
    public void BlockEffectWork(Block block, BlockEffect effect)
    {
        BlockPos pos = block.Pos;
        if (block == null) return;
        _effectCount++;
        switch (effect)
        {
            case BlockEffect.Boom:
                GameObject boomEffect = Helper.UC().GetBoomEffect();
                boomEffect.transform.position = block.transform.position;
                // The particle colour is taken from scoreColorArr by block type number; types
                // beyond the array get a random colour.
                int index = (int)block.Type;
                if (index >= Helper.UC().scoreColorArr.Length)
                {
                    index = UnityEngine.Random.Range(0, Helper.UC().scoreColorArr.Length);
                }
                for (int i = 0; i < boomEffect.transform.childCount; i++)
                {
                    GameObject child = boomEffect.transform.GetChild(i).gameObject;
                    ParticleSystem.MainModule main = child.GetComponent<ParticleSystem>().main;
                    main.startColor = new ParticleSystem.MinMaxGradient(Helper.UC().scoreColorArr[index]);
                }
                Helper.DW(0.8f,()=> {
                    Destroy(boomEffect.gameObject);
                });

                // Every cell of the 3 x 3 square around the block, centre included, is cleaned
                // through RemoveEffectBlock after 0.2 s. Cells off the grid find no block.
                for (int i = pos.column - 1; i <= pos.column + 1; i++)
                {
                    for (int j = pos.row - 1; j <= pos.row + 1; j++)
                    {
                        BlockPos newPos = new BlockPos(i, j);
                        IconMoveWork(block, newPos, BlockEffect.Boom);
                    }
                }

                Helper.GD().audioSourcePlayer.PlayWithName("Boom");
                StartCoroutine(ReduceEffectCount(0.5f));
                break;
            case BlockEffect.Star:
                List<BlockPos> targetPosList = new List<BlockPos>();
                // The candidates are the 7 x 7 square around the block minus its own cell, 48
                // cells in all.
                for (int i = pos.column - 3; i <= pos.column + 3; i++)
                {
                    for (int j = pos.row - 3; j <= pos.row + 3; j++)
                    {
                        if (i == block.Pos.column)
                        {
                            if (j == block.Pos.row)
                            {
                                continue;
                            }
                        }
                        targetPosList.Add(new BlockPos(i, j));
                    }
                }
                Helper.GD().audioSourcePlayer.PlayWithName("Star");
                GameObject fireBallCharageEffect = Helper.UC().GetFireBallChargeEffect();
                fireBallCharageEffect.transform.position = block.transform.position;
                int shootNum = 8;
                float oTime = 0;
                // One random sign per burst, so all the fireballs curve to the same side.
                int rFactor = UnityEngine.Random.Range(0, 2);
                int rott = 1;
                if(rFactor == 0)
                {
                    rott = -1;
                }
                // Up to 8 fireballs go to random candidates that hold a Normal or Suspend block
                // outside the playing group. Empty or ineligible cells are dropped without using a
                // shot.
                while (shootNum > 0 && targetPosList.Count() > 0)
                {
                    int targetIndex = UnityEngine.Random.Range(0, targetPosList.Count);
                    BlockPos tPos = targetPosList[targetIndex];

                    Block targetBlock = GetBlockInDictionary(tPos.column, tPos.row, _blockDic);
                    if (targetBlock != null)
                    {
                        if (!targetBlock.Pos.IsEqualPos(block.Pos))
                        {
                            if (targetBlock.State == BlockState.Normal || targetBlock.State == BlockState.Suspend)
                            {
                                if (!targetBlock.blockIsInGroup)
                                {
                                    shootNum--;
                                    StartCoroutine(ShootFireBallToTarget(block.transform.position, targetBlock.transform.position, tPos, rott));
                                }
                            }
                        }
                    }
                    targetPosList.RemoveAt(targetIndex);
                }
                // oTime stays 0, so the charge effect is handed to Helper.DW with 0.2f.
                Helper.DW(oTime + 0.2f, () => {
                    Destroy(fireBallCharageEffect.gameObject);
                });
                StartCoroutine(ReduceEffectCount(0.5f));
                break;
            case BlockEffect.Cross:
                GameObject crossEffect = Helper.UC().GetBlockCrossEffect();
                crossEffect.transform.position = block.transform.position;
                Helper.GD().audioSourcePlayer.PlayWithName("Cross");
                Helper.DW(1.2f, () =>
                {
                    crossEffect.gameObject.SetActive(false);
                });
                // The whole row is taken, including the block's own cell, and then the whole
                // column without it, so the centre is queued only once.
                for (int i = 1; i <= GameData.SD().maxRowAndColumn.column; i++)
                {
                    BlockPos newPos = new BlockPos(i, pos.row);
                    IconMoveWork(block, newPos, BlockEffect.Cross);
                }
                for (int i = 1; i <= GameData.SD().maxRowAndColumn.row; i++)
                {
                    BlockPos newPos = new BlockPos(pos.column, i);
                    if (!newPos.IsEqualPos(block.Pos))
                    {
                        IconMoveWork(block, newPos, BlockEffect.Cross);
                    }
                }
                StartCoroutine(ReduceEffectCount(0.5f));
                break;
        }
    }

    /// <summary>
    /// Flies a fireball along a curved path for 0.45 s, since speed is the distance divided by
    /// 0.45. On arrival it cleans whatever eligible block is in the target cell, which may not be
    /// the block it aimed at.
    /// </summary>
    IEnumerator ShootFireBallToTarget(Vector3 from, Vector3 target, BlockPos pos, int offestFactor)
    {
        float dis = ((Vector2)(target - from)).magnitude;
        float speed = dis / 0.45f; //arbitrary speed
        float time = dis / speed;
        AnimationCurve curveX = AnimationCurve.EaseInOut(0, from.x, time, target.x);
        AnimationCurve curveY = AnimationCurve.EaseInOut(0, from.y, time, target.y);
        float startTime = Time.time;
        float disCovered = 0;
        GameObject fireBall = Helper.UC().GetAFireBall(from);

        Vector3 heading = target - from;
        float distance = heading.magnitude;
        Vector3 direction = heading / distance;
        // Two extra keys bend the path. At 23% of the time there is a point at the full distance,
        // turned by dis times 10 degrees; at 45% there is one at the distance plus a fifth of dis,
        // turned by dis times 5. For dis 2 and offestFactor 1, that is 20 degrees at length 2 and
        // 10 degrees at 2.4.
        Vector3 direction1 = Quaternion.AngleAxis(dis * 10 * offestFactor, new Vector3(0, 0, 1)) * direction;
        Vector3 direction2 = Quaternion.AngleAxis(dis * 5 * offestFactor, new Vector3(0, 0, 1)) * direction;
        Vector3 newHeading = direction1 * distance;
        Vector3 newHeading2 = direction2 * (distance+dis*0.2f);
        Vector3 newOffset = newHeading + from;
        Vector3 newOffset2 = newHeading2 + from;
        curveX.AddKey(time * 0.23f, newOffset.x);
        curveY.AddKey(time * 0.23f, newOffset.y);
        curveX.AddKey(time * 0.45f, newOffset2.x);
        curveY.AddKey(time * 0.45f, newOffset2.y);
        // Same elapsed-time sampling as in BoosterEffectSuckABlock.
        while (disCovered < time)
        {
            float distan = (Time.time - startTime) - disCovered;
            disCovered += distan;
            fireBall.transform.position = new Vector3(curveX.Evaluate(disCovered), curveY.Evaluate(disCovered), 0);
            yield return new WaitForEndOfFrame();
        }
        Destroy(fireBall.gameObject);

        Block blockEffect = GetBlockInDictionary(pos.column, pos.row, _blockDic);
        if (blockEffect != null)
        {
            if (blockEffect.State == BlockState.Normal || blockEffect.State == BlockState.Suspend)
            {
                if (!blockEffect.blockIsInGroup)
                {
                    CleanController cleanController = new CleanController();
                    blockEffect.State = BlockState.Cleaning;
                    blockEffect.isHitByEffect = true;
                    cleanController.AddNeedCleanBlock(blockEffect);
                    blockEffect._cleanController = cleanController;
                    cleanController.StartClean(this, true);
                }
            }

        }
    }


    /// <summary>
    /// Only the target cell is used. Every call queues RemoveEffectBlock 0.2 s later, whatever the
    /// effect type.
    /// </summary>
    void IconMoveWork(Block block, BlockPos targetPos, BlockEffect type = BlockEffect.Boom)
    {
        StartCoroutine(RemoveEffectBlock(0.2f, targetPos));
    }
   
    /// <summary>
    /// Reads the cell again after the delay and cleans the block there if it is Normal or Suspend
    /// and outside the playing group. An empty cell does nothing.
    /// </summary>
    IEnumerator RemoveEffectBlock(float delayTime, BlockPos pos)
    {
        yield return new WaitForSeconds(delayTime);
        Block blockEffect = GetBlockInDictionary(pos.column, pos.row, _blockDic);
        if (blockEffect)
        {
            if (blockEffect.State == BlockState.Normal || blockEffect.State == BlockState.Suspend)
            {
                if (!blockEffect.blockIsInGroup)
                {
                    CleanController cleanController = new CleanController();
                    blockEffect.State = BlockState.Cleaning;
                    blockEffect.isHitByEffect = true;
                    cleanController.AddNeedCleanBlock(blockEffect);
                    blockEffect._cleanController = cleanController;
                    cleanController.StartClean(this, true);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the icon, then cleans the Normal block in the cell unless it is collect2 or
    /// collect3. Unlike RemoveEffectBlock, it doesn't set Cleaning before StartClean.
    /// </summary>
    IEnumerator RemoveIconAndBlock(BlockEffectIcon icon, float delayTime, BlockPos pos)
    {
        yield return new WaitForSeconds(delayTime);
        icon.gameObject.SetActive(false);
        Destroy(icon.gameObject);
        Block blockEffect = GetBlockInDictionary(pos.column, pos.row, _blockDic);
        if (blockEffect && blockEffect.State == BlockState.Normal && blockEffect.Type != BlockType.collect2 
            && blockEffect.Type != BlockType.collect3)
        {
            CleanController cleanController = new CleanController();
            blockEffect.isHitByEffect = true;
            cleanController.AddNeedCleanBlock(blockEffect);
            blockEffect._cleanController = cleanController;
            cleanController.StartClean(this, true);
        }
    }

    /// <summary>
    /// True only when the cell itself has a none tile; newPos is the same cell.
    /// </summary>
    public bool CheckBlockIsBeingSurrounedByTile(BlockPos pos)
    {
        BlockPos newPos = new BlockPos()
        {
            column = pos.column,
            row = pos.row
        };
        return _tileDic.ContainsKey(getBlockPosStr(newPos.column, newPos.row)) && _tileDic[getBlockPosStr(newPos.column, newPos.row)].IsNoneTile;
    }

    /// <summary>
    /// Each call drops random blocks into random columns during normal play, then schedules itself
    /// again after GetDropDownTime, whatever the state.
    /// </summary>
    public void BlockDropDown()
    {
        if (GameData.Instance.gamePlayState == GamePlayState.GamePlayNormal)
        {
            // Random.Range with ints excludes the upper bound, so a dropDownNum of (2, 5) drops 2
            // to 4 blocks.
            int dropNum = UnityEngine.Random.Range(GameData.SD().dropDownNum.x, GameData.SD().dropDownNum.y);

            List<SquareBlock> dropBlockList = new List<SquareBlock>();

            for (int i = 0; i < dropNum; i++)
            {
                int randCol = UnityEngine.Random.Range(1, GameData.SD().maxRowAndColumn.column + 1);
                int tileRow = -1;   //first row of tile col
                int blockRow = -2;  //first row of block binafter tile
                int diff = 0;
                // Scans the column from the top. tileRow becomes one above the highest real tile,
                // and blockRow counts the cells from that tile down to the first block, or down to
                // row 1. A top tile at row 9 with the first block at row 5 gives tileRow 10 and
                // blockRow 4; a block in the top tile's own cell gives 0. A column without tiles
                // keeps tileRow at -1.
                for (int k = GameData.maxColumnAndRow.row-1; k >= 1; k--)
                {
                    if(tileRow!= -1)
                    {
                        diff++;
                    }

                    if (IsTileHadAt(randCol, k) && tileRow == -1)
                    {
                        tileRow = k + 1;
                        if (blockRow == -2)
                        {
                            blockRow = -1;
                        }
                    }
                    if (GetBlockInDictionary(randCol, k, _blockDic) || k == 1)
                    {
                        if(blockRow == -1)
                        {
                            blockRow = diff;
                        }                        
                    }
                }
                BlockPos newPos = new BlockPos(randCol, tileRow);
                // Blocks dropped earlier in this batch at the same cell push the new one a row
                // higher.
                foreach(SquareBlock s in dropBlockList)
                {
                    if (s.pos.IsEqualPos(newPos))
                    {
                        newPos = new BlockPos(newPos.column, newPos.row + 1);
                    }
                }
                // A drop needs a spawn row above 1 and enough room. With blockRow 4 a column takes
                // at most three drops per batch; with blockRow 0 or 1 it takes none. Columns
                // without tiles fail the row > 1 test.
                if (newPos.row > 1 && newPos.row -tileRow < blockRow-1)
                {
                    SquareBlock squareBlock = new SquareBlock(-1, -1);
                    squareBlock.pos = newPos;
                    squareBlock.blockData.type = BlockType.random;
                    squareBlock.blockData.iceType = IceType.none;
                    int rand = UnityEngine.Random.Range(0, 100);
                    float baseValue = 0;
                    // dropRateDic maps "blockType:iceType" keys to percentages laid end to end in
                    // key order. rand in [base, base + rate) selects a key: rates of 20 and 30
                    // cover 0 to 19 and 20 to 49. If no range holds rand, the block stays random
                    // and gets an obstacle type below.
                    foreach (string key in GameData.SD().dropRateDic.dictionary.Keys)
                    {
                        float percentValue = GameData.SD().dropRateDic.dictionary[key];
                        if (rand < baseValue + percentValue && rand >= baseValue)
                        {
                            int[] blockTypeIceTypeArr = GetChoiseBlockTypeByKeyStr(key);
                            int blockType = blockTypeIceTypeArr[0];
                            int iceType = blockTypeIceTypeArr[1];
                            squareBlock.blockData.type = (BlockType)blockType;
                            squareBlock.blockData.iceType = (IceType)iceType;
                        }
                        baseValue = baseValue + percentValue;
                    }

                    Block block = CreateBlock(squareBlock);
             
                    if (squareBlock.blockData.type == BlockType.random)
                    {
                        // Random drops become one of eight obstacle types, chosen to avoid a
                        // match, with the none ice from the square block.
                        GetObstacleRandomType(block);

                        block.Type = block.Type;
                    }
                    else
                    {
                        block.Type = squareBlock.blockData.type;
                        block.BlockIceType = squareBlock.blockData.iceType;
                        if (squareBlock.blockData.iceType == IceType.ice4)
                        {
                            block.BlockCount = 4;
                        }
                        if (squareBlock.blockData.iceType == IceType.ice5)
                        {
                            block.BlockCount = 5;
                        }
                        if (squareBlock.blockData.iceType == IceType.ice6)
                        {
                            block.BlockCount = 6;
                        }
                    }

                    block.State = BlockState.Normal;
                    // IsDropDownBlock makes ChangeBlockToFallDelay move the block half a cell per
                    // frame, including through the area above the column's top tile.
                    block.IsDropDownBlock = true;
                    dropBlockList.Add(squareBlock);

                    Helper.GD().audioSourcePlayer.PlayWithName("Drop");
                }
            }
        }
        Invoke("BlockDropDown", GetDropDownTime());
    }
    /// <summary>
    /// The float overload of Random.Range includes both ends, so a dropDownTime of (5, 10) gives
    /// any delay from 5 to 10 s for Invoke.
    /// </summary>
    protected float GetDropDownTime()
    {
        LevelUnitData selectedLvdata = GameData.Instance.selectedLvdata;
        return UnityEngine.Random.Range((float)selectedLvdata.dropDownTime.x, (float)selectedLvdata.dropDownTime.y);
    }

    /// <summary>
    /// Uses the same reroll scheme as GetBlockRandomType over a fixed list of eight obstacle types.
    /// If every type would match, the last one tried stays.
    /// </summary>
    void GetObstacleRandomType(Block block)
    {
        List<BlockType> obstacleList = new List<BlockType>();
        obstacleList.Add(BlockType.cookie1);
        obstacleList.Add(BlockType.cookie2);
        obstacleList.Add(BlockType.cookie3);
        obstacleList.Add(BlockType.cookie4);
        obstacleList.Add(BlockType.cookie5);
        obstacleList.Add(BlockType.stone);
        obstacleList.Add(BlockType.blueIce);
        obstacleList.Add(BlockType.iceLeafs);
        List<BlockType> blockList = new List<BlockType>(obstacleList);
        do
        {
            int index = UnityEngine.Random.Range(0, blockList.Count());
            block.SetBlockTypeWithoutChangeColor(blockList[index]);
            blockList.RemoveAt(index);
            if (blockList.Count() == 0)
            {
                break;
            }
        }
        while (GetBlockNeedCleanList(block).Count() > 2);

    }

    /// <summary>
    /// get the first ceil row of the column
    /// if there is no tile hand, return -1
    /// </summary>
    /// <returns>ceil row of column</returns>
    /// <param name="col">Col.</param>
    public int GetCeilRowOfColumn(int col)
    {
        // Scans from the top row down. With the highest real tile at row 9 of 10, it returns 10.
        int result = -1;
        for (int i = GameData.SD().maxRowAndColumn.row; i > 0; i--)
        {
            if (IsTileHadAt(col, i))
            {
                result = i + 1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the key format used by the rate dictionaries: blockType 3 and iceType 0 give "3:0".
    /// </summary>
    public static string GetChoiseBlockTypeKeyByType(int blockType, int iceType)
    {
        return (blockType + ":" + iceType);
    }

    /// <summary>
    /// Reverses GetChoiseBlockTypeKeyByType: "3:0" gives [3, 0]. A part that isn't a number makes
    /// Convert.ToInt32 throw a FormatException.
    /// </summary>
    public static int[] GetChoiseBlockTypeByKeyStr(string key)
    {
        return Array.ConvertAll<string, int>(key.Split(':'), Convert.ToInt32);
    }


    /// <summary>
    /// Alpha-composites overlay over img, pixel by pixel, into a new ARGB32 texture without
    /// mipmaps. Both textures must be readable for GetPixels, and overlay needs at least as many
    /// pixels as img.
    /// </summary>
    public static Texture2D MergeTextures(Texture2D img, Texture2D overlay)
    {
        Color[] imgPix = img.GetPixels();
        Color[] overlayPix = overlay.GetPixels();

        for (int i = 0; i < imgPix.Length; i++)
        {
            // Each colour is the overlay times its alpha plus img times the rest, and alpha is the
            // overlay alpha plus img alpha times the rest. Half-transparent red over opaque white
            // gives (1, 0.5, 0.5) with alpha 1.
            float red = (overlayPix[i].r * overlayPix[i].a) +
            (imgPix[i].r * (1f - overlayPix[i].a));
            float green = (overlayPix[i].g * overlayPix[i].a) +
            (imgPix[i].g * (1f - overlayPix[i].a));
            float blue = (overlayPix[i].b * overlayPix[i].a) +
            (imgPix[i].b * (1f - overlayPix[i].a));
            float alpha = overlayPix[i].a + (imgPix[i].a * (1 - overlayPix[i].a));
            imgPix[i] = new Color(red, green, blue, alpha);
        }

        Texture2D outPut = new Texture2D(img.width, img.height, TextureFormat.ARGB32, false);

        outPut.SetPixels(imgPix);
        outPut.Apply();

        return outPut;
    }


    /// <summary>
    /// While the move num greater than zero, do certain times changes and force to create block
    /// When the trigger is close, determine which kind bonus should be awarded
    /// </summary>
    public void HappyTimeSequence()
    {
        // Runs through HappyTimeWork once the board is calm. With moves left, it first fires every
        // charged block, then refills the board and turns the remaining moves into charged blocks.
        // FinalTrigger waits for the moves to reach zero and ends the level.
        GameData.Instance.UiController.HappyTimeLabelWork();

        Helper.DW(1f, () => {
            Helper.GD().audioSourcePlayer.PlayWithName("GreatJob");
        });

        if (CurrentPlayerMoveNum > 0)
        {
            StartCoroutine(TriggerOnEffectBlcok(3f));
            StartCoroutine(ForceCreateBlockWork());
        }
        StartCoroutine(FinalTrigger());
    }
    /// <summary>
    /// Fires charged blocks one at a time. The first Normal block with BlockCount from 4 up is
    /// cleaned, and the next scan runs 0.5 s later. When none is left, looping mode keeps polling
    /// every 0.5 s during happy time; otherwise it sets isFirstTriggerFinish, which
    /// ForceCreateBlockWork waits for.
    /// </summary>
    protected IEnumerator TriggerOnEffectBlcok(float delay, bool isLoop = false)
    {
        yield return new WaitForSeconds(delay);
        bool isNotDone = false;

        List<Block> blockList = _blockDic.Values.ToList();
        for (int i = blockList.Count() - 1; i >= 0; i--)
        {
            Block b = blockList[i];
            if (b.State == BlockState.Normal)
            {
                if (b.BlockCount == 4 || b.BlockCount == 5 || b.BlockCount >= 6)
                {
                    CleanController cleanController = new CleanController();
                    b.isHitByEffect = true;
                    cleanController.AddNeedCleanBlock(b);
                    b._cleanController = cleanController;
                    cleanController.StartClean(this, true);
                    StartCoroutine(TriggerOnEffectBlcok(0.5f, isLoop));
                    isNotDone = true;
                    break;
                }
            }
        }

        if (!isNotDone)
        {
            if (isLoop && _gd.gamePlayState == GamePlayState.InHappyTime)
            {
                StartCoroutine(TriggerOnEffectBlcok(0.5f, isLoop));
            }
            else
            {
                isFirstTriggerFinish = true;
            }
        }
    }
    /// <summary>
    /// Sets the block's state after the delay.
    /// </summary>
    protected IEnumerator SetBlockStateTo(Block block, BlockState state, float delay)
    {
        yield return new WaitForSeconds(delay);
        block.State = state;
    }
    /// <summary>
    /// After the first trigger pass, waits for calm, then fills the empty cells with candy and
    /// starts HappyTimeDelayWork. Each retry of DoWorkAfterCalmDown goes through setCoroutine,
    /// which stops the previously tracked coroutine and stores the new one.
    /// </summary>
    private IEnumerator ForceCreateBlockWork()
    {
        yield return new WaitUntil(() => isFirstTriggerFinish == true);
        Action calmDownWork = () =>
        {
            StartCoroutine(HappyTimeCreatBlock(0f, true));
            HappyTimeDelayWork();
        };

        Action<Coroutine> setCoroutine = co =>
        {
            if (forceCreateBlockCoroutine != null)
            {
                StopCoroutine(forceCreateBlockCoroutine);
            }
            forceCreateBlockCoroutine = co;
        };
        setCoroutine(StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 0.5f)));
    }

    /// <summary>
    /// Waits until every move is spent, including those spent by HappyTimeEffect. It then starts
    /// the looping trigger and hands ShowLevelCompleteDelay to Helper.DW with 1f.
    /// </summary>
    private IEnumerator FinalTrigger()
    {
        yield return new WaitUntil(() => CurrentPlayerMoveNum <= 0);
        StartCoroutine(TriggerOnEffectBlcok(0.8f, true));
        Helper.DW(1f, () =>
        {
            StartCoroutine(ShowLevelCompleteDelay());
        });
    }

    /// <summary>
    /// Waits until no block with a nonzero BlockCount remains. Once the board is calm, it sets
    /// LevelComplete and hands the complete effect to Helper.DW.
    /// </summary>
    private IEnumerator ShowLevelCompleteDelay()
    {
        yield return new WaitUntil(() =>
        {
            bool hasNonZeroCount = false;

            foreach (Block b in _blockDic.Values.ToList())
            {
                if (b.BlockCount != 0)
                {
                    hasNonZeroCount = true;
                    break;
                }
            }

            return !hasNonZeroCount;
        });
        Action calmDownWork = () =>
        {
            // LevelComplete ends the looping TriggerOnEffectBlcok, which keeps polling only while
            // the state is InHappyTime.
            Helper.GD().gamePlayState = GamePlayState.LevelComplete;
            Helper.DW(1f, () =>
            {
                Helper.UC().ShowLevelCompleteEffect();
            });
        };
        Action<Coroutine> setCoroutine = co =>
        {
            if (showLevelCompleteEffectCoroutine != null)
            {
                StopCoroutine(showLevelCompleteEffectCoroutine);
            }
            showLevelCompleteEffectCoroutine = co;
        };
        setCoroutine(StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 1f)));

    }

    /// <summary>
    /// Turns each remaining move into one HappyTimeEffect, 0.2 s apart. With 5 moves left they run
    /// at 0.2, 0.4, 0.6, 0.8 and 1.0 s, and the count goes 4, 3, 2, 1, 0. It shares
    /// happyTimeCoroutine with HappyTimeWork.
    /// </summary>
    private void HappyTimeDelayWork()
    {
        Action calmDownWork = () =>
        {
            int count = CurrentPlayerMoveNum;
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                index++;
                StartCoroutine(HappyTimeEffect(index * 0.2f));
            }
        };
        Action<Coroutine> setCoroutine = co =>
        {
            if (happyTimeCoroutine != null)
            {
                StopCoroutine(happyTimeCoroutine);
            }
            happyTimeCoroutine = co;
        };
        setCoroutine(StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 0.4f)));
    }

    /// <summary>
    /// Spends one move, then charges one random plain candy to BlockCount 6. Charged blocks,
    /// obstacles, collect types and covered ice types are skipped; if no block qualifies, the move
    /// is spent anyway. The move setter raises no failure here because the state is InHappyTime.
    /// </summary>
    private IEnumerator HappyTimeEffect(float delay)
    {
        yield return new WaitForSeconds(delay);
        CurrentPlayerMoveNum--;
        Helper.GD().audioSourcePlayer.PlayWithName("CreateBoom");
        List<Block> blockList = _blockDic.Values.ToList();
        while (blockList.Any())
        {
            int index = UnityEngine.Random.Range(0, blockList.Count());
            Block randomBlock = blockList[index];
            if (randomBlock.State == BlockState.Normal
                && randomBlock.BlockCount != 4 && randomBlock.BlockCount != 5 && randomBlock.BlockCount != 6
                && !Helper.IsObstacleType(randomBlock.Type)
                && !Helper.IscollectType(randomBlock.Type)
                && randomBlock.BlockIceType != IceType.coverChoco
                && randomBlock.BlockIceType != IceType.coverBubble
                &&randomBlock.BlockIceType != IceType.coverDoubleBubble
                )
            {
                randomBlock.BlockCount = 6;
                break;
            }
            blockList.Remove(randomBlock);
        }
    }

    /// <summary>
    /// Enters happy time. If the playing group is active, its blocks are removed from the board;
    /// HappyTimeSequence then runs once the board is calm.
    /// </summary>
    public void HappyTimeWork()
    {
        GameData.Instance.gamePlayState = GamePlayState.InHappyTime;
        if (nextGroup.enabled)
        {
            nextGroup.gameObject.SetActive(false);
            Block[] list = nextGroup.transform.GetComponentsInChildren<Block>();
            foreach (Block b in list)
            {
                // Each of the playing group's blocks is unregistered before it is destroyed, so
                // later board scans don't find it.
                removeBlockFromDic(b, _blockDic);
                Destroy(b.gameObject);
            }
            if (nextGroup.ghostGroup != null)
            {
                Destroy(nextGroup.ghostGroup.gameObject);
            }
        }

        Action<Coroutine> setCoroutine = co =>
        {
            if (happyTimeCoroutine != null)
            {
                StopCoroutine(happyTimeCoroutine);
            }
            happyTimeCoroutine = co;
        };
        setCoroutine(StartCoroutine(DoWorkAfterCalmDown(HappyTimeSequence, setCoroutine, 0.3f)));
    }
    /// <summary>
    /// Waits for the delay, then runs act if no effect is counted and every board block is Normal
    /// or Suspend. Otherwise it starts itself again with 0.5 s and reports the new coroutine
    /// through setCoroutine. A board that settles 1.2 s after a call with delay 0.3 is checked at
    /// 0.3 and 0.8 s, and act runs at 1.3 s.
    /// </summary>
    protected IEnumerator DoWorkAfterCalmDown(Action act, Action<Coroutine> setCoroutine, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        bool isDone = false;
        if (_effectCount <= 0)
        {
            bool stateNotCalmDown = false;
            foreach (Block b in _blockDic.Values)
            {
                if (b.State != BlockState.Normal && b.State != BlockState.Suspend)
                {
                    stateNotCalmDown = true;
                    break;
                }
            }

            if (!stateNotCalmDown)
            {
                isDone = true;
                act();
            }
        }

        if (!isDone)
        {
            setCoroutine(StartCoroutine(DoWorkAfterCalmDown(act, setCoroutine, 0.5f)));
        }
    }


    /// <summary>
    /// Same test as DoWorkAfterCalmDown, without waiting. BlockIsCalmDown returns true for a block
    /// that hasn't settled, so any such block makes the result false.
    /// </summary>
    public bool isGameCalmDown()
    {
        bool b = false;
        if (_effectCount <= 0)
        {
            bool stateNotCalmDown = false;
            foreach (Block blockUnit in _blockDic.Values)
            {
                if (BlockIsCalmDown(blockUnit))
                {
                    stateNotCalmDown = true;
                    break;
                }
            }
            if (!stateNotCalmDown)
            {
                b = true;
            }
        }
        return b;
    }

    /// <summary>
    /// True when the block is in any state other than Normal or Suspend.
    /// </summary>
    protected virtual bool BlockIsCalmDown(Block blockUnit)
    {
        return (blockUnit.State != BlockState.Normal && blockUnit.State != BlockState.Suspend);
    }

    private IEnumerator SetGamePlayState(GamePlayState playState, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        GameData.Instance.gamePlayState = playState;
    }

    /// <summary>
    /// Balances the increment in BlockEffectWork half a second later.
    /// </summary>
    private IEnumerator ReduceEffectCount(float delay)
    {
        yield return new WaitForSeconds(delay);
        _effectCount--;
    }
    /// <summary>
    /// Runs BlockCleaningWork on the given list, or on the whole board, after the delay.
    /// </summary>
    public IEnumerator BlockCleaningWorkDelay(List<Block> blockListValue = null, float delayTime = 0f)
    {
        yield return new WaitForSeconds(delayTime);
        BlockCleaningWork(blockListValue);
    }

    /// <summary>
    /// Set in Start; the happy-time and completion code reads the play state through it.
    /// </summary>
    protected GameData _gd;
    private Coroutine forceCreateBlockCoroutine;
    private Coroutine happyTimeCoroutine;

    /// <summary>
    /// Does nothing unless isHappyTimeCreatBlock is true. Otherwise it fills every empty cell that
    /// isn't a none tile with a new Normal candy that grows from scale 0 to full size over 0.5 s.
    /// Cells without a tile entry count as not none and are filled too.
    /// </summary>
    protected IEnumerator HappyTimeCreatBlock(float delayTime, bool isHappyTimeCreatBlock = false)
    {
        if (delayTime > 0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        if (isHappyTimeCreatBlock)
        {
            for (int column = 1; column <= GameData.SD().maxRowAndColumn.column; column++)
            {
                for (int row = 1; row <= GameData.SD().maxRowAndColumn.row; row++)
                {
                    string key = getBlockPosStr(column, row);
                    if (!_blockDic.ContainsKey(key))
                    {
                        if (!CheckTileNone(key))
                        {
                            BlockPos pos = new BlockPos(column, row);
                            Block block = (Instantiate(_blockPrefabs, transform)).GetComponent<Block>();
                            // Pos is set before the type roll so GetBlockNeedCleanList sees the
                            // new block's neighbours.
                            block.Pos = pos;
                            block.State = BlockState.Normal;
                            block.BlockIceType = IceType.none;
                            GetHappyTimeCreateBlockRandomType(block);
                            block.Type = block.Type;
                            block.transform.localPosition = getBlockRealPosByPos(pos.column, pos.row);
                            block.transform.localScale = Vector3.zero;
                            block.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false for keys missing from _tileDic, unlike IsTileHadAt.
    /// </summary>
    private bool CheckTileNone(string key)
    {
        bool isNone = false;
        if (_tileDic.ContainsKey(key))
        {
            isNone = _tileDic[key].IsNoneTile;
        }
        return isNone;
    }

    /// <summary>
    /// Rerolls among the seven candy types until the block doesn't complete a match, keeping the
    /// last type tried if every one would.
    /// </summary>
    private void GetHappyTimeCreateBlockRandomType(Block block)
    {
        List<BlockType> candyList = new List<BlockType>();
        candyList.Add(BlockType.type1);
        candyList.Add(BlockType.type2);
        candyList.Add(BlockType.type3);
        candyList.Add(BlockType.type4);
        candyList.Add(BlockType.type5);
        candyList.Add(BlockType.type6);
        candyList.Add(BlockType.type7);
        List<BlockType> blockList = new List<BlockType>(candyList);
        do
        {
            int index = UnityEngine.Random.Range(0, blockList.Count());
            block.SetBlockTypeWithoutChangeColor(blockList[index]);
            blockList.RemoveAt(index);
            if (blockList.Count() == 0)
            {
                break;
            }
        }
        while (GetBlockNeedCleanList(block).Count() > 2);
        return;
    }

    /// <summary>
    /// Runs act after the delay on one of this component's coroutines and returns that coroutine,
    /// so callers can stop it.
    /// </summary>
    public Coroutine DoActionWithDelay(float delay, Action act)
    {
        return StartCoroutine(ActionWithDelay(delay, act));
    }
    public IEnumerator ActionWithDelay(float delay, Action act)
    {
        yield return new WaitForSeconds(delay);
        act();
    }

    /// <summary>
    /// Returns false as soon as one position is outside the columns or at row 0 or below, sits on a
    /// none tile within the grid rows, or is held by a block not parented to the given transform.
    /// Blocks of the group being tested therefore don't block it. Rows above the grid skip the tile
    /// check.
    /// </summary>
    public bool CheckIsValidPosition(List<Vector2> blockPosList, Transform transform)
    {
        foreach (Vector2 pos in blockPosList)
        {
            BlockPos blockPos = getBlockPosByRealPos(pos);
            if (!CheckInsideBG(blockPos))
            {
                return false;
            }
            else
            {
                if (blockPos.row <= GameData.SD().maxRowAndColumn.row && CheckBlockIsBeingSurrounedByTile(blockPos))
                {
                    return false;
                }
                else
                {
                    string key = getBlockPosStr(blockPos.column, blockPos.row);
                    if (_blockDic.ContainsKey(key) && _blockDic[key].transform.parent != transform)
                    {
                        return false;

                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Does nothing while the state is OutRange. Otherwise it spawns the next group once the board
    /// is calm, unless the preview wouldn't fit at the start slot.
    /// </summary>
    public void SpawnNextGroupBeforeNoEffect()
    {
        if (GameData.Instance.gamePlayState != GamePlayState.OutRange)
        {
            Action calmDownWork = () =>
            {
                // The preview moves to the start slot only long enough to read its blocks' world
                // positions, then goes back. Both fit checks test those saved positions.
                previewGroup.transform.localPosition = GroupStartPositionFormLevelData;
                List<Vector2> grouBlockList = new List<Vector2>();
                for (int i = 0; i < previewGroup.transform.childCount; i++)
                {

                    Block _tmpBlock = previewGroup.transform.GetChild(i).GetComponent<Block>();
                    grouBlockList.Add(_tmpBlock.transform.position);
                }
                previewGroup.transform.localPosition = GroupPreviewPositionFromLevelData;
                if (CheckIsValidPosition(grouBlockList, previewGroup.transform))
                {
                    SpawnNextGroup();
                }
                else
                {
                    // A blocked start slot is checked once more through Helper.DW with 0.2f. If it
                    // is still blocked while moves remain and the level popup is hidden, the state
                    // becomes OutRange and no group spawns. The next move-count change with moves
                    // left then shows the out-of-range panel.
                    Helper.DW(0.2f, () =>
                    {
                        bool isOutRange = false;
                        if (previewGroup != null)
                        {
                            if (!CheckIsValidPosition(grouBlockList, previewGroup.transform))
                            {
                                if (CurrentPlayerMoveNum > 0 && !Helper.UC().levelSelectedPopup.isActiveAndEnabled)
                                {
                                    isOutRange = true;
                                    GameData.Instance.gamePlayState = GamePlayState.OutRange;
                                }
                            }
                        }
                        if (!isOutRange)
                        {
                            SpawnNextGroup();
                        }
                    });
                }
            };
            Action<Coroutine> setCoroutine = co =>
            {
                if (spawnNextGroupBeforeNoEffectCoroutine != null)
                {
                    StopCoroutine(spawnNextGroupBeforeNoEffectCoroutine);
                }
                spawnNextGroupBeforeNoEffectCoroutine = co;
            };
            setCoroutine(StartCoroutine(DoWorkAfterCalmDown(calmDownWork, setCoroutine, 0.2f)));
        }
    }
    /// <summary>
    /// Acts only when the state is already Pause, so callers set the state first. ResemeGame
    /// likewise needs GamePlayNormal.
    /// </summary>
    public void PauseGame()
    {
        if (GameData.Instance.gamePlayState == GamePlayState.Pause)
        {
            nextGroup.GetComponent<Group>().enabled = false;
        }
    }
    public void ResemeGame()
    {
        if (GameData.Instance.gamePlayState == GamePlayState.GamePlayNormal)
        {
            nextGroup.GetComponent<Group>().enabled = true;
        }
    }

    /// <summary>
    /// Parent for the hammer animations, taken from Helper.UC().effectLayer in Start.
    /// </summary>
    public GameObject _effectLayer;
    public bool isAllCollect = false;

    /// <summary>
    /// Set by the move setter on the first one-move drop, so the life is taken only once per level.
    /// </summary>
    public bool isMadeFirstMove = false;
    /// <summary>
    /// Set by the non-looping TriggerOnEffectBlcok when no charged blocks remain;
    /// ForceCreateBlockWork waits on it.
    /// </summary>
    bool isFirstTriggerFinish = false;
    /// <summary>
    /// Number of block effects still running; BlockEffectWork raises it and ReduceEffectCount
    /// lowers it.
    /// </summary>
    protected int _effectCount = 0;
    private Coroutine showLevelCompleteEffectCoroutine;
    private Coroutine spawnNextGroupBeforeNoEffectCoroutine;
    List<string> randomBlockTypeList;
    /// <summary>
    /// The first block picked by the switch booster, or null when none is waiting.
    /// </summary>
    Block blockWaitingForSwitch;
    /// <summary>
    /// Selection markers of the switch booster, destroyed on a swap or a cancel.
    /// </summary>
    List<GameObject> switchSelectEffectList = new List<GameObject>();

    /// <summary>
    /// Keeps SwitchToGameCompleteState to a single pending completion check.
    /// </summary>
    bool isSwitchToGameCompleteState = false;

    /// <summary>
    /// Hands isGameCalmDown and the follow-up to Helper.DE. The follow-up starts happy time only
    /// from normal play or a pending failure, giving back one life if the count is below
    /// MAX_LIFE_NUM. In any other state it clears the guard and calls itself again to register a
    /// fresh check.
    /// </summary>
    public void SwitchToGameCompleteState()
    {
        if (!isSwitchToGameCompleteState)
        {
            isSwitchToGameCompleteState = true;
            Helper.DE(isGameCalmDown, () =>
            {
                if (_gd.gamePlayState == GamePlayState.GamePlayNormal || _gd.gamePlayState == GamePlayState.PendingLevelFailed)
                {
                    if (Helper.GD().LifeNum < GameData.MAX_LIFE_NUM)
                    {
                        Helper.GD().LifeNum++;
                    }
                    HappyTimeWork();
                }
                else
                {
                    isSwitchToGameCompleteState = false;
                    SwitchToGameCompleteState();
                }
            });
        }
    }


    /// <summary>
    /// praiseCnt counts board removals in normal play, and praiseCntCorotine is the pending
    /// ResetPraiseCnt that reads the count.
    /// </summary>
    private Coroutine praiseCntCorotine;
    private int currentPraiseNum = 0;
    private int praiseCnt = 0;
    bool isShowPraiseTx = false;
    /// <summary>
    /// Every call stops the pending reset. Only in normal play does it count the removal and start
    /// a new 0.6 s window, so a removal outside normal play cancels the pending praise without
    /// clearing the count.
    /// </summary>
    private void PraiseWork()
    {
        if (praiseCntCorotine != null)
        {
            StopCoroutine(praiseCntCorotine);
        }
        if (RightForPraise())
        {
            praiseCnt++;
            praiseCntCorotine = StartCoroutine(ResetPraiseCnt(0.6f));
        }
    }
    bool RightForPraise()
    {
        return Helper.GD().gamePlayState == GamePlayState.GamePlayNormal;
    }
    /// <summary>
    /// An empty string shows nothing, and playAudioAct is not called. This is how counts under 7
    /// end without praise.
    /// </summary>
    private void ShowPraiseTxWork(string praiseStr, Action playAudioAct)
    {
        if (!string.Equals(praiseStr, string.Empty))
        {
            Helper.UC().ShowPraiseTxt(praiseStr);
            playAudioAct();
            isShowPraiseTx = true;
            Helper.DW(0.5f, () => {
                isShowPraiseTx = false;
            });
        }
    }
    /// <summary>
    /// Runs once removals pause for 0.6 s. 7 to 9 removals give "Bravo!", 10 to 13 give "Amazing"
    /// and 14 or more give "Awesome", each with its sound, unless a praise is still showing. The
    /// count resets either way, so 8 quick removals and then a pause show "Bravo!".
    /// </summary>
    private IEnumerator ResetPraiseCnt(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        string praiseStr = string.Empty;
        Action playAudioAct = null;
        if (praiseCnt >= 7 && praiseCnt <= 9)
        {
            praiseStr = "Bravo!";
            playAudioAct = () => {
                Helper.DW(0.3f, () => {
                    Helper.GD().audioSourcePlayer.PlayWithName("Bravo");
                });
            };
        }
        else if (praiseCnt > 9 && praiseCnt <= 13)
        {
            praiseStr = "Amazing";
            playAudioAct = () => {
                Helper.DW(0.3f, () => {
                    Helper.GD().audioSourcePlayer.PlayWithName("Amazing");
                });
            };
        }
        else if (praiseCnt > 13)
        {
            praiseStr = "Awesome";
            playAudioAct = () => {
                Helper.DW(0.3f, () => {
                    Helper.GD().audioSourcePlayer.PlayWithName("Awesome");
                });
            };
        }
        if (!isShowPraiseTx && RightForPraise())
        {
            ShowPraiseTxWork(praiseStr, playAudioAct);
        }
        praiseCnt = 0;
        currentPraiseNum = 0;
    }

    /// <summary>
    /// While the button is held, moveHand follows the pointer. A press shows it and tweens its
    /// scale to 0.8 over 0.1 s; a release sets the scale back to 1 and hides it.
    /// </summary>
    void MoveHandWork()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Helper.UC().moveHand.gameObject.SetActive(true);
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Helper.UC().moveHand.transform.position = pos;
            Helper.UC().moveHand.gameObject.transform.DOScale(new Vector2(0.8f, 0.8f), 0.1f);
        }
        if (Helper.UC().moveHand.gameObject.activeSelf)
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Helper.UC().moveHand.transform.position = pos;
        }
        if (Input.GetMouseButtonUp(0))
        {
            Helper.UC().moveHand.gameObject.transform.localScale = new Vector2(1, 1);
            Helper.UC().moveHand.gameObject.SetActive(false);
        }
    }
}
