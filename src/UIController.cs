/*
 * Runs the in-level UI of a block-clearing game: score and praise popups, the star bar, level
 * start, complete and fail sequences, effect prefabs, and booster buttons. Start calls Init
 * through Helper.DE; Init subscribes three handlers to Helper.GD() commands, which OnDisable
 * removes, and pauses play. It then shows the how-to panel on a first visit to level 1, or hooks
 * the target description's disable to the player guides and the pre-level boosters. Those boosters
 * set isUsingMagicCandyBooster, isUsingBlockFallSpeedSlowBooster and isKeepPanelTime, which decide
 * who resumes play and which boosters QuitGameBtnClick refunds. In-level boosters go through
 * BoosterBtnClick, which raises the button and board above the dim and stores callbacks in
 * Helper.GD(); BoosterFinish undoes every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ricimi;
using UnityEngine.Rendering;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Events;

/// <summary>
/// Most fields are scene references set in the inspector; the bool flags further down carry
/// per-level booster state that Init, the CheckAndUse methods and QuitGameBtnClick read and write,
/// so they must stay in step with the booster counts they consume.
/// </summary>
public class UIController : MonoBehaviour
{
    public Text moveTxt;//剩余步數
    public Text scoreTxt;//目前分數
    public GameObject scoreUnitTxPrefab;//點消分數產生
    /// <summary>
    /// Both showScoreLabelAt and ShowCleanEffectAt index this array by (int)BlockType, so entry
    /// order has to match the enum order; types beyond the array fall back to a random entry.
    /// </summary>
    public Color[] scoreColorArr;//點消分數顏色陣列
    public Text levelNumTxt;//關卡數顯示
    /// <summary>
    /// StarLight nulls each slot once it lights, so ValueChangeCheck lights each star only once per
    /// level; ValueChangeCheck reads indexes 0 to 2, so the array needs at least three entries.
    /// </summary>
    public Image[] starArr;//星星圖片
    public GameObject[] collectTxArr;//底部牆塊目標文字
    public GameObject[] collectImgArr;//底部牆塊目標圖片
    public GameObject[] collectTriksArr;//底部牆塊完成的勾勾
    public Text targetScoreTxt;//目標分數描述
    public GameObject blockCleanParticleEffectPrefab;//隔板清除例子效果
    public GameObject targetScoreDescriptionTx;//目標分數描述物件
    public GameObject targetCollectDescriptionTx;//目標收集描述物件
    public GameObject targetDescriptionContainer;//目標訊息視窗
    /// <summary>
    /// The dim object carries its own Canvas; ShowDimAtLayer and BoosterBtnClick move it between
    /// sorting layers so it covers different parts of the UI.
    /// </summary>
    public GameObject dimScreen;//畫面灰色，遮住所有可以按的地方
    public GameObject HappyTimeLab;//Happy Time文字
    public GameObject LevelCompleteSign;//過關動畫文字
    public GameObject LevelCompletePanel;//過關動畫結語視窗
    public GameObject blockSquareBG;//消除畫面範圍
    public GameObject TopPanel;//關卡訊息條
    public GameObject BottomPanel;//目標訊息條
    public GameObject OutOfMovePanel;//設定面板
    public GameObject OutOfRangePanle;//消除畫面範圍之外
    public GameObject LevelFailedPanel;//關卡失敗視窗
    public GameObject LevelFailedSign;//關卡失敗文字
    public GameObject[] optionMenuBtnArr;//通用功能按鈕們，停止、設定、求救
    public Button optionBtn;//停止、繼續
    /// <summary>
    /// These buttons are disabled at the start of Init and only re-enabled once the intro, the
    /// guide or the pre-level boosters are done.
    /// </summary>
    public Button[] buttomBtnArr;//底部功能按鈕們
    public bool isOptionBtnUnfold;//通用功能按鈕是否打開

    private bool isShowChatBubbel;//關卡動畫是否已經執行
    public Image StarBarFillAmount;//收集星星條
    public Sprite StarYellow;//黄星星圖案
    public GameObject QuitGamePanel;//要求回到關卡選擇界面面板
    public LevelSelectedPopup levelSelectedPopup;//關卡資訊視窗
    public BuyLivesPanel buyLivesPanel;
    public BuyCoinShopPanel buyCoinShopPanel;
    private bool isGiveUp;//放棄遊戲
    public GameObject effectLayer;//粒子効果圖層
    public GameObject blockBoomEffect;//方塊爆炸效果
    public GameObject blockFireBallEffect;//火球效果
    public GameObject blockFireBallChargeEffect;//放火球蓄力效果
    public GameObject blockCrossEffect;//十字方塊消除效果
    public BoosterShop boosterShop;//使用到道具提示
    public BoosterLockPanel boosterLockPanel;//解鎖道具視窗
    public GameObject hammerAniPrefabs;//攜帶錘子的神秘动物圖形
    public GameObject hammerExplosionEffect;//槌子方塊消除效果
    public GameObject hammerBoosterDescription;//槌子道具使用提示
    public GameObject switchParticlEffectPrefabs;//交換器道具效果
    public GameObject SwitchSelectParticleEffectPrefabs;//交換器選擇道具效果
    public GameObject randomBoomEffect;//隨機爆炸道具效果
    public GameObject randomBoomMissileEffect;//隨機炸彈道具砲彈效果
    public GameObject randomBoomChargeEffct;//隨機炸彈道具蓄力效果
    public GameObject rainbowCandyEffect;//彩虹糖道具效果
    public GameObject boosterBtnClickEffect;//點擊道具按鈕效果
    /// <summary>
    /// Created lazily on the first hammer or switch use and afterwards only toggled with SetActive,
    /// so one instance is shared by both boosters.
    /// </summary>
    private GameObject boosterLightBtnClick;//出現實際點品道具按下的地方
    public GameObject blockFallSpeedSlowEffect;//方格掉落变慢道具效果
    public GameObject magicCandyBoosterEffect;//魔法糖道具效果
    public GameObject coverBubbleEffect;//冰泡消除效果
    public GameObject coverDoubleBubbleEffect;//雙層冰泡消除效果
    public GameObject coverChocoEffect;//巧克力覆蓋方塊消除效果
    public GameObject cookieEffect1;//餅乾單層被消除
    public GameObject cookieEffect2;//餅乾多層被消除
    public GameObject cookieEffect3;//雙層餅乾消除單層後的效果
    public GameObject cookieEffect4;//BOSS最後一塊餅乾被消除
    public GameObject cookieEffect5;//BOSS身體被消除
    public GameObject stoneEffect;//石頭方塊消除效果
    public GameObject woodEffect;//木頭方塊消除效果
    public GameObject woodLeafsEffect;//木頭方塊消除效果附帶树叶
    public GameObject mysteryItemEffect;//神秘方塊變更效果
    public HowToPlayPanel howToPanel;//開場遊戲玩法介紹
    public PlayerGuildeScript playerGuide;//動物助手介紹道具
    public GameObject rewardsLabelTxtPrefab;//讚道具，Tasty文字預置物
    public bool isShowGuid;//道具教學出現中
    /// <summary>
    /// These three flags are set by the CheckAndUse methods at level start; when any of them is
    /// true, Init leaves resuming play to that booster's delayed callback.
    /// </summary>
    public bool isUsingBlockFallSpeedSlowBooster;//使用中方塊掉落變慢
    public bool isUsingMagicCandyBooster;//使用中魔法糖
    /// <summary>
    /// Set to false when the magic candy starts and back to true by the 1.5 second callback that
    /// resumes play.
    /// </summary>
    public bool isUsingMagicCandyBoosterDelay = false;//檢查魔法動畫是否結束，因為整個動畫結束是會刪除
    public bool isKeepPanelTime = false;//方格保持道具摧毀計時
    public GameObject keepPanelPrefab;//方格保持道具效果
    public GameObject hammerDes;//鎚子道具說明文字
    public GameObject switchDes;//交換器道具說明文字
    public AddMoveEffect addMoveEffect;//+5Moves文字
    public GameObject ipadScaleItems;//ipad螢幕變更UI物件
    public GameObject iphonexCover;//iphonex橘色框
    public GameObject moveHand;//引導使用道具手和箭頭
    public MessageNoticePanel messageNoticePanel;//引導道具獲得、關卡通知視窗

    /// <summary>
    /// Subscribed to showMessageNoticePanelCommand in Init; it fills the text before activating the
    /// panel.
    /// </summary>
    private void ShowMessageNotcicePanelHandler(string msg)
    {
        messageNoticePanel.messageTx.text = msg;
        messageNoticePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns a score label as a child of this object at the given screen position, tints it and
    /// its outline by block type, and can move it onto its own sorting layer.
    /// </summary>
    public void showScoreLabelAt(Vector2 realPos, int score, BlockType type, bool isAdjustLayer = false, string layerName = "", int layerOrder = 0)
    {
        //instantiate score label
        Text t = Instantiate(scoreUnitTxPrefab, transform).GetComponent<Text>();
        t.text = score.ToString();
        int colorIndex = (int)type;
        // Only the else branch uses this random value, which lies in 0 to Length-3 because
        // Random.Range excludes its upper bound. Example with 6 colors: type 2 gives 6 > 3, so it
        // uses color 2; type 5 gives 6 > 6, false, so it uses a random color 0 to 3.
        colorIndex = UnityEngine.Random.Range(0, (scoreColorArr.Length - 2));
        if (scoreColorArr.Length > ((int)type + 1))
        {
            t.color = scoreColorArr[(int)type];
        }
        else
        {
            t.color = scoreColorArr[colorIndex];
        }
        // The outline is set to the chosen color, so the label keeps one color across both
        // components.
        t.gameObject.GetComponent<Outline>().effectColor = t.color;

        t.rectTransform.position = new Vector2(realPos.x, realPos.y);
        // An added Canvas with overrideSorting lets the label draw on the requested layer and
        // order, whatever the order of the parent canvas.
        if (isAdjustLayer)
        {
            Canvas c = t.gameObject.AddComponent<Canvas>();
            c.overrideSorting = true;
            c.sortingLayerName = layerName;
            c.sortingOrder = layerOrder;
        }
        //for ipad scale anchor
        if (Helper.GD().deviceType == DeviceType.Ipad)
        {
            // The larger font offsets the 0.75 scale that Start applies to ipadScaleItems on iPad.
            t.GetComponent<Text>().fontSize = 60;
        }
    }
    /// <summary>
    /// The praise label appears at 45% of the board width and 70% of the board height, both
    /// computed from GameData.blockSize and maxRowAndColumn; with a block width of 1 and 9 columns,
    /// x is 4.05.
    /// </summary>
    public void ShowPraiseTxt(string str)
    {
        GameObject praiseLabel = Instantiate(rewardsLabelTxtPrefab, transform);
        // Position is in world units taken from the board size, not in canvas pixels.
        praiseLabel.transform.position = new Vector2(GameData.blockSize.width * GameData.SD().maxRowAndColumn.column * 0.45f, GameData.SD().maxRowAndColumn.row * GameData.blockSize.height * 0.7f);
        praiseLabel.GetComponent<Text>().text = str;
        //for ipad scale anchor
        if (Helper.GD().deviceType == DeviceType.Ipad)
        {
            praiseLabel.GetComponent<Text>().fontSize = 105;
        }
    }
    // Use this for initialization
    void Start()
    {
        //initial play music
        Helper.GD().PlayBGMPlaying();
        // Init is not called directly: it is handed to Helper.DE together with a condition that
        // Helper.GD() is not null.
        Helper.DE(
            delegate () { return Helper.GD() != null; },
            delegate () { Init(); }
        );

        //for ipad scale anchor
        if (Helper.GD().deviceType == DeviceType.Ipad)
        {
            // iPad gets smaller UI items and a larger orthographic size; iPhone X below gets its
            // own camera size, moved top and bottom panels and the cover frame.
            ipadScaleItems.transform.localScale = new Vector3(0.75f, 0.75f);
            Camera.main.orthographicSize = 12.04f;
        }
        //for iphone-x adaptation
        if(Helper.GD().deviceType == DeviceType.IphoneX)
        {
            Camera.main.orthographicSize = 11.8f;
            TopPanel.transform.localPosition = new Vector3(0, 1105.672f);
            BottomPanel.transform.localPosition = new Vector3(-512f, -1200f);
            iphonexCover.SetActive(true);
        }
        //the arnalytics event of start leve
        AnalyticsEvent.LevelStart(Helper.GD().SelectedLevelNum);
    }
    /// <summary>
    /// Sets up the level start: resets the star bar, locks the bottom buttons, subscribes handlers
    /// and pauses play, then picks one of two start paths that each decide when play resumes and
    /// the buttons unlock.
    /// </summary>
    public void Init()
    {
        // Resetting the fill to 0 lets the ValueChangeCheck thresholds count from the start of
        // this level.
        StarBarFillAmount.fillAmount = 0.0f;
        //關卡一開始功能欄都設為不可按
        foreach (Button b in buttomBtnArr)
        {
            b.interactable = false;
        }
        // These three subscriptions are paired with the unsubscriptions in OnDisable; adding a
        // handler here means removing it there as well.
        Helper.GD().showBuyBoosterPanelCommand += ShowBuyBoosterPanelHander;
        Helper.GD().showBuyCoinPanelCommand += ShowBuyCoinPanel;
        Helper.GD().showMessageNoticePanelCommand += ShowMessageNotcicePanelHandler;


        //遊戲先停下來，同時道具啟用標示
        Helper.GD().gamePlayState = GamePlayState.Pause;
        // Play stays paused until a guide, a booster callback or the branch below sets
        // GamePlayNormal and calls ResemeGame.
        Helper.GC().PauseGame();
        // Unity's overloaded equality makes this false once the component has been destroyed.
        if (this != null)
        {
            //出現遊戲玩法介紹畫面
            if (Helper.GD().SelectedLevelNum == 1 && !Helper.SV().showPlayerGuideRecordDic.ContainsKey((int)PlayerGuideType.helpBtnTeach))
            {
                ShowDimAtLayer();
                // Assigned with =, so any earlier closeAct is replaced. Inside, PlayerGuideWork
                // runs first because it assigns playerGuide.closeAct with =; the += afterwards
                // then appends the button unlock instead of being overwritten.
                howToPanel.closeAct = delegate ()
                {
                    PlayerGuideWork();
                    playerGuide.closeAct += delegate ()
                    {
                        SetBottomBtnInteractable(true);
                    };
                    HideDim();
                };
                howToPanel.gameObject.SetActive(true);
            }
            else//過關動畫
            {
                // The whole level-start sequence is stored as the OnDisableAct of an ObjectHolder
                // added to the target description container.
                targetDescriptionContainer.AddComponent<ObjectHolder>().OnDisableAct = delegate ()
                {
                    // Skips all work once this controller has been destroyed.
                    if (this != null)
                    {
                        // isShowGuid is true only when PlayerGuideWork opened a guide that this
                        // save has not shown yet.
                        isShowGuid = PlayerGuideWork();
                        //沒有玩家教學那就直接進入遊戲
                        if (!isShowGuid)
                        {
                            // Magic candy has to be checked first: the slow-fall and keep-panel
                            // checks read isUsingMagicCandyBooster to choose how they resume play.
                            CheckAndUseMagicCandyBooster();
                            CheckAndUseBlokFallSlowBooster();
                            CheckAndUseKeepPanelBooster();
                            // Play resumes here only when none of the three boosters was used,
                            // because each used booster schedules its own resume after 1.2 or 1.5
                            // seconds.
                            if (!isKeepPanelTime && !isUsingBlockFallSpeedSlowBooster && !isUsingMagicCandyBooster)
                            {
                                Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                                Helper.GC().ResemeGame();
                            }
                            if (isUsingMagicCandyBooster)
                            {
                                // With the magic candy running, the buttons unlock in a callback
                                // passed to Helper.DW with 1.2f, the same figure at which the
                                // candy effect is destroyed.
                                Helper.DW(1.2f, delegate ()
                                {
                                    SetBottomBtnInteractable(true);
                                });
                            }
                            else
                            {
                                SetBottomBtnInteractable(true);
                            }
                        }
                        if (isShowGuid)
                        {
                            // With a guide open, the booster checks move into the guide's
                            // closeAct; += keeps the closeAct from PlayerGuideWork, which sets
                            // GamePlayNormal, and runs after it.
                            playerGuide.closeAct += delegate ()
                            {
                                //延遲一下，避免過關和玩家教學時間一起觸發
                                Helper.DW(0.1f, delegate ()
                                {
                                    Helper.DE(delegate ()
                                    {
                                        // The condition passed to Helper.DE tests for
                                        // GamePlayNormal, which the earlier closeAct from
                                        // PlayerGuideWork sets.
                                        return Helper.GD().gamePlayState == GamePlayState.GamePlayNormal;
                                    }, delegate ()
                                    {
                                        CheckAndUseMagicCandyBooster();
                                        CheckAndUseBlokFallSlowBooster();
                                        CheckAndUseKeepPanelBooster();
                                        if (isUsingMagicCandyBooster)
                                        {
                                            Helper.DW(1.2f, delegate ()
                                            {
                                                SetBottomBtnInteractable(true);
                                            });
                                        }
                                        else
                                        {
                                            SetBottomBtnInteractable(true);
                                        }
                                    });
                                });
                                //遊戲時間胡若沒有被道具打斷，那就是可以遊戲，所以解除玩家停止點擊和恢復遊戲時間
                                if (!isKeepPanelTime && !isUsingBlockFallSpeedSlowBooster && !isUsingMagicCandyBooster)
                                {
                                    Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                                    Helper.GC().ResemeGame();
                                    SetBottomBtnInteractable(true);
                                }
                            };
                        }
                    }
                };
            }
        }
    }
    /// <summary>
    /// 取消和解除底部功能欄點擊可能性
    /// </summary>
    private void SetBottomBtnInteractable(bool Interactable)
    {
        // Applies one interactable value to every bottom button; Init, the guide callbacks and
        // HelpBtnClick call it to lock and unlock the bar.
        foreach (Button b in buttomBtnArr)
        {
            b.interactable = Interactable;
        }
    }
    /// <summary>
    /// 檢查和使用道具方格掉落變慢
    /// </summary>
    private void CheckAndUseBlokFallSlowBooster()
    {
        //檢查數量和是否使用道具
        int blockFallSlowNum = Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow);
        // The booster counts as used only if at least one is owned and it was checked; otherwise
        // the flag is reset to false, so it reflects the latest check.
        bool blockFallSlowStatue = Helper.GD().GetBoosterIsCheckByType(BoosterType.BoosterType_BlockFallSlow);
        if (blockFallSlowNum > 0 && blockFallSlowStatue)
        {
            isUsingBlockFallSpeedSlowBooster = true;
        }
        else
        {
            isUsingBlockFallSpeedSlowBooster = false;
        }
        if (isUsingBlockFallSpeedSlowBooster)
        {
            //使用道具道具數量-１
            Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow) - 1));
            //播放慢速道具效果並刪除道具效果
            GameObject blockFallSpeedSlowEffects = Instantiate(blockFallSpeedSlowEffect, effectLayer.transform);
            blockFallSpeedSlowEffects.transform.position = new Vector2(4.09f, 6.0f);
            Helper.GD().audioSourcePlayer.PlayWithName("Slow");
            //進入如果有做魔法糖道具特效那方格回復掉落就廷遲時間播放，反之就直接回復掉落
            if (isUsingMagicCandyBooster)
            {
                Helper.GC().DoActionWithDelay(1.2f, delegate ()
                {
                    Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                    Helper.GC().ResemeGame();
                    Destroy(blockFallSpeedSlowEffects);
                });
            }
            else
            {
                Helper.GC().DoActionWithDelay(1.2f, delegate ()
                {
                    Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                    Helper.GC().ResemeGame();
                    Destroy(blockFallSpeedSlowEffects);
                });
            }
        }
    }

    /// <summary>
    /// 檢查和使用魔法糖道具
    /// </summary>
    private void CheckAndUseMagicCandyBooster()
    {
        //檢查數量和是否使用道具
        int magicCandyNum = Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_MagicCandy);
        bool magicCandyStatue = Helper.GD().GetBoosterIsCheckByType(BoosterType.BoosterType_MagicCandy);
        if (magicCandyNum > 0 && magicCandyStatue)
        {
            isUsingMagicCandyBooster = true;
        }
        else
        {
            isUsingMagicCandyBooster = false;
        }
        if (isUsingMagicCandyBooster)
        {
            //暫停整個遊戲
            Helper.GD().gamePlayState = GamePlayState.Pause;
            // The game is paused again here even though Init already paused it, so the candy
            // effect always plays over a stopped board.
            Helper.GC().PauseGame();
            // Consumes one magic candy by writing back the current count minus one; the guard
            // above ensures the count is at least 1.
            Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_MagicCandy, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_MagicCandy) - 1));
            GameObject magicCandy = GetMagicCandyEffect();
            // The effect is a child of blockSquareBG, so this local position sits 0.66 above the
            // top row; with 9 rows of height 1 that is y = 9.66.
            magicCandy.transform.localPosition = new Vector2(0.58f, (GameData.SD().maxRowAndColumn.row * GameData.blockSize.height + 0.66f));
            isUsingMagicCandyBoosterDelay = false;
            Helper.GD().audioSourcePlayer.PlayWithName("Magic");
            // The effect is destroyed after 1.2 seconds and play resumes after 1.5 seconds, so the
            // board restarts only once the effect is gone.
            Helper.GC().DoActionWithDelay(1.5f, delegate ()
            {
                isUsingMagicCandyBoosterDelay = true;
                Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                Helper.GC().ResemeGame();
            });
            //刪除效果
            Helper.GC().DoActionWithDelay(1.2f, delegate ()
            {
                Destroy(magicCandy);
            });
        }
    }
    /// <summary>
    /// 遊戲玩法介紹按鈕功能
    /// </summary>
    public void HelpBtnClick()
    {
        // Locks the bottom bar, dims on the Popup layer and pauses before the chain how-to panel,
        // then player guide, then resume is wired.
        SetBottomBtnInteractable(false);//取消底部功能欄按鈕的點擊
        ShowDimAtLayer("Popup");
        Helper.GD().gamePlayState = GamePlayState.Pause;
        Helper.GC().PauseGame();
        // Both closeActs are assigned with =, replacing whatever Init or PlayerGuideWork set;
        // closing the guide now resumes play and unlocks the bottom bar.
        howToPanel.closeAct = delegate ()
        {
            playerGuide.gameObject.SetActive(true);
            HideDim();
        };
        playerGuide.closeAct = delegate ()
        {
            Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;//重新開始遊戲
            Helper.GC().ResemeGame();
            SetBottomBtnInteractable(true);//解除底部功能欄按鈕的點擊
        };
    }
    /// <summary>
    /// 檢查和使用方格保持不死道具
    /// </summary>
    /// <param name="isPause"></param>
    private void CheckAndUseKeepPanelBooster(bool isPause = false)
    {
        //檢查數量和是否使用道具
        int keepPanelNum = Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_KeepPanel);
        // Like the other pre-level boosters, it requires a positive count and the checked flag.
        bool keepPanelStatue = Helper.GD().GetBoosterIsCheckByType(BoosterType.BoosterType_KeepPanel);
        if (keepPanelNum > 0 && keepPanelStatue)
        {
            // The isKeepPanelTime guard makes the booster consume at most once per level, even
            // though the keep guide path and Init's booster checks can both call this method.
            if (isKeepPanelTime == false)
            {
                GameObject keepPanelEf = Instantiate(keepPanelPrefab, blockSquareBG.transform);//播放槽道具存在不死的效果物件
                // The effect sits two columns in from the right edge and 0.66 above the top row;
                // with block width 1, 9 columns and 9 rows that is (7.38, 9.66).
                keepPanelEf.transform.localPosition = new Vector2((GameData.blockSize.width * (GameData.SD().maxRowAndColumn.column - 2) + 0.38f), (GameData.SD().maxRowAndColumn.row * GameData.blockSize.height + 0.66f));
                Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_KeepPanel, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_KeepPanel) - 1));//道具數量-１
                isKeepPanelTime = true;
                Helper.GD().audioSourcePlayer.PlayWithName("Keep");
                //如果暫停就不會回復魔法糖效果
                if (isUsingMagicCandyBooster)
                {
                    Helper.GC().DoActionWithDelay(1.2f, delegate ()
                    {
                        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                        Helper.GC().ResemeGame();
                    });
                }
                //反之就會回復魔法糖效果
                else if(!isPause)
                {
                    Helper.GC().DoActionWithDelay(1.2f, delegate()
                    {
                        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                        Helper.GC().ResemeGame();
                    });
                }
            }
        }
    }
    /// <summary>
    /// 玩家教學
    /// </summary>
    /// <returns>是否有進行教學</returns>
    public bool PlayerGuideWork()
    {
        // Returns true only if a guide was opened on this call.
        bool isActed = false;//沒有是玩家教學過關
        // The keys are copied to a list and compared with the current level; dictionary keys are
        // unique, so at most one entry matches.
        List<int> keyList = Helper.GD().playGuildeSettingData.Keys.ToList<int>();
        int currentLevel = Helper.GD().SelectedLevelNum;
        //關卡要符合寫於玩家教學的陣列
        foreach (int i in keyList)
        {
            if (currentLevel == i)
            {
                PlayerGuideType guideType = Helper.GD().playGuildeSettingData[i];
                // The record stored in Helper.SV() makes each guide type appear only once per
                // save.
                if (!Helper.SV().showPlayerGuideRecordDic.ContainsKey((int)guideType))
                {
                    // Reaching a guide level unlocks that level's booster before the guide opens.
                    Helper.GD().UnlockBoosterWithLevel(currentLevel);
                    Helper.SV().showPlayerGuideRecordDic[(int)guideType] = true;
                    //教學結束就繼續遊戲
                    playerGuide.closeAct = delegate()
                    {
                        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                        Helper.GC().ResemeGame();
                    };
                    playerGuide.guideType = guideType;
                    playerGuide.gameObject.SetActive(true);
                    //保持圖示特別叫出來早介紹
                    if (guideType == PlayerGuideType.keepGuideUnlocked)
                    {
                        Helper.GD().gamePlayState = GamePlayState.Pause;
                        Helper.GC().PauseGame();
                        CheckAndUseKeepPanelBooster(true);
                    }
                    isActed = true;
                }
            }
        }

        return isActed;
    }
    /// <summary>
    /// 购买道具回调
    /// </summary>
    /// <param name="boosterType"></param>
    private void ShowBuyBoosterPanelHander(BoosterType boosterType)
    {
        // The booster type is set before the shop panel is activated.
        boosterShop.bType = boosterType;
        boosterShop.gameObject.SetActive(true);
    }
    /// <summary>
    /// 购买糖果回调
    /// </summary>
    private void ShowBuyCoinPanel()
    {
        buyCoinShopPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Removes the three handlers Init added; removing a handler that was never added leaves a C#
    /// event unchanged, so this is harmless if Init never ran.
    /// </summary>
    private void OnDisable()
    {
        Helper.GD().showBuyBoosterPanelCommand -= ShowBuyBoosterPanelHander;
        Helper.GD().showBuyCoinPanelCommand -= ShowBuyCoinPanel;
        Helper.GD().showMessageNoticePanelCommand -= ShowMessageNotcicePanelHandler;
    }
    /// <summary>
    /// 星星條達到不同階段會亮起來動畫
    /// </summary>
    /// <param name="star"></param>
    private void StarLight(ref Image star)
    {
        // Swaps in the yellow sprite, then a DOTween sequence scales the star to 1.5 over 0.25
        // seconds and back to 1 over another 0.25 seconds.
        star.sprite = StarYellow;
        Sequence s = DOTween.Sequence();
        s.Append(star.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.25f));
        s.Append(star.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f));
        // Through ref this clears the starArr slot, not the Image; the star stays on screen, but
        // the null checks in ValueChangeCheck skip it from then on.
        star = null;
    }
    /// <summary>
    /// 星星條功能
    /// </summary>
    public void ValueChangeCheck()
    {
        // The three thresholds 0.48, 0.64 and 0.99 are checked independently. If the fill jumps
        // from 0.3 to 1.0 in one call, all three stars light in order and _currentStarNum ends at
        // 3.
        if (StarBarFillAmount.fillAmount > 0.48 && starArr[0] != null)
        {
            StarLight(ref starArr[0]);
            Helper.GD()._currentStarNum = 1;
        }
        if (StarBarFillAmount.fillAmount > 0.64 && starArr[1] != null)
        {
            StarLight(ref starArr[1]);
            Helper.GD()._currentStarNum = 2;
        }
        if (StarBarFillAmount.fillAmount > 0.99 && starArr[2] != null)
        {
            StarLight(ref starArr[2]);
            Helper.GD()._currentStarNum = 3;
        }
    }
    public void HappyTimeLabelWork()
    {
        // An open booster lock panel is closed and play resumed first, so Happy Time does not
        // start behind it.
        if (boosterLockPanel.isActiveAndEnabled)
        {
            boosterLockPanel.gameObject.SetActive(false);
            dimScreen.SetActive(false);
            ResemeTotalGame();
        }
        // The dim goes on the Stage layer and the bottom bar is locked while the Happy Time label
        // shows.
        ShowDimAtLayer("Stage");
        HappyTimeLab.SetActive(true);
        //然底部按鈕不可按
        foreach (Button b in buttomBtnArr)
            b.interactable = false;
    }
    /// <summary>
    /// Happy Time之類的閃動文字都會用到灰色遮網，調整到不同層可以產生不同效果
    /// </summary>
    /// <param name="layer"></param>
    public void ShowDimAtLayer(string layer = "Dim")
    {
        // The layer name changes where the dim draws relative to other canvases; the default is
        // Dim.
        dimScreen.GetComponent<Canvas>().sortingLayerName = layer;
        dimScreen.SetActive(true);
    }
    /// <summary>
    /// 關閉灰色遮罩
    /// </summary>
    public void HideDim()
    {
        dimScreen.SetActive(false);
    }
    /// <summary>
    /// 確定消除和由於消除導致覆蓋清除的效果
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="type"></param>
    /// <param name="blockIceType"></param>
    public void ShowCleanEffectAt(Vector2 pos, BlockType type, IceType blockIceType)
    {
        // Uncovered candy balls that are not obstacles get a pooled particle tinted by block type.
        // Everything else goes down the chain, where cover types are tested before block types, so
        // a covered block shows its cover effect. Types that match no branch show nothing.
        if (Helper.GC().IsCandyBall(type) && blockIceType != IceType.coverBubble && blockIceType != IceType.coverDoubleBubble && blockIceType != IceType.coverChoco && !Helper.IsObstacleType(type))
        {
            // The ObjectHolder is added on every spawn and destroyed in its own callback before
            // despawn, so a reused pooled object gets one fresh holder each time.
            GameObject g = SimplePool.Spawn(blockCleanParticleEffectPrefab, pos, Quaternion.identity);
            g.AddComponent<ObjectHolder>().OnDisableAct = delegate ()
            {
                Destroy(g.GetComponent<ObjectHolder>());
                SimplePool.Despawn(g);
            };
            // MainModule is a struct, but setting startColor on it writes through to the particle
            // system; the Spark child must exist or Find returns null.
            ParticleSystem.MainModule m = g.GetComponent<ParticleSystem>().main;
            ParticleSystem.MainModule m2 = g.transform.Find("Spark").GetComponent<ParticleSystem>().main;
            int colorIndex = (int)type;
            // Unlike showScoreLabelAt, the fallback here draws from the full array. With 6 colors,
            // type 7 gets a random index from 0 to 5.
            if (colorIndex >= scoreColorArr.Length)
            {
                colorIndex = UnityEngine.Random.Range(0, scoreColorArr.Length);
            }
            m.startColor = scoreColorArr[colorIndex];
            m2.startColor = scoreColorArr[colorIndex];
        }
        else if (blockIceType == IceType.coverBubble)
        {
            Instantiate(coverBubbleEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("IceCover");
        }
        else if (blockIceType == IceType.coverDoubleBubble)
        {
            Instantiate(coverDoubleBubbleEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("DubbleIce");
        }
        else if (blockIceType == IceType.coverChoco)
        {
            Instantiate(coverChocoEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("ChocoCover");
        }
        else if (type == BlockType.cookie1)
        {
            Instantiate(cookieEffect1, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Cookie");
        }
        else if (type == BlockType.cookie2)
        {
            Instantiate(cookieEffect2, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Cookie1");
        }
        else if (type == BlockType.cookie3)
        {
            Instantiate(cookieEffect3, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Cookie");
        }
        else if (type == BlockType.cookie4)
        {
            Instantiate(cookieEffect4, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Cookie1");
        }
        else if (type == BlockType.cookie5)
        {
            Instantiate(cookieEffect5, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Cookie");
        }
        else if (type == BlockType.stone)
        {

            Instantiate(stoneEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Stone");
        }
        else if (type == BlockType.blueIce)
        {
            Instantiate(woodEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Ice");
        }
        else if (type == BlockType.iceLeafs)
        {
            Instantiate(woodLeafsEffect, pos, Quaternion.identity);
            Helper.GD().audioSourcePlayer.PlayWithName("Leaf");
        }
        else if (type == BlockType.mysteryItem)
        {
            // Mystery items only play a sound here; their visual comes from GetMysteryEffect.
            Helper.GD().audioSourcePlayer.PlayWithName("Mystery");
        }
    }
    /// <summary>
    /// 通過關卡後
    /// </summary>
    public void ShowLevelCompleteEffect()
    {
        // The board and both panels run their DOTweenAnimation before the sign and panel appear.
        blockSquareBG.GetComponent<DOTweenAnimation>().DOPlay();
        TopPanel.GetComponent<DOTweenAnimation>().DOPlay();
        BottomPanel.GetComponent<DOTweenAnimation>().DOPlay();
        // The score is saved and uploaded to the leaderboard only when it beats the stored high
        // score for this level.
        int HighScore = Helper.GC().CurrentPlayerScore;

        if (HighScore > Helper.SV().GetHighScore(Helper.GD().SelectedLevelNum))
        {
            Helper.SV().SetHighScore(Helper.GD().SelectedLevelNum, HighScore);
            Helper.GS().UploadCurrentLevelLeaderboard(Helper.GD().SelectedLevelNum, HighScore);
        }
        //先是調整消除畫面變小
        Action moveTomid = delegate ()
        {
            ShowDimAtLayer();
            LevelCompleteSign.gameObject.SetActive(true);
            Helper.GD().audioSourcePlayer.PlayWithName("WinEffect");
        };
        // The sign appears 0.3 seconds in and the result panel 3.2 seconds in; the panel callback
        // also completes the level on the map, reports analytics and saves.
        Helper.DW(0.3f, moveTomid);
        //再是出現過關結語
        Action showLevelCompletePanel = delegate ()
        {
            // The null check skips all panel work, including completing the level and saving, if
            // the panel has been destroyed by then.
            if (LevelCompletePanel != null)
            {
                LevelCompletePanel.SetActive(true);
                LevelCompletePanel.transform.FindDeepChild("ResultScoreNum").GetComponent<Text>().text = Helper.GC().CurrentPlayerScore.ToString();
                LevelCompletePanel.transform.FindDeepChild("LevelNum").GetComponent<Text>().text = levelNumTxt.text;
                //星星陸續出現
                if (Helper.GD()._currentStarNum == 1)
                {
                    Helper.GD().audioSourcePlayer.PlayWithName("Star1");
                }
                if (Helper.GD()._currentStarNum == 2)
                {
                    Helper.GD().audioSourcePlayer.PlayWithName("Star1");
                    Helper.GC().DoActionWithDelay(0.5f, delegate ()
                    {
                        Helper.GD().audioSourcePlayer.PlayWithName("Star2");
                    });
                }
                if (Helper.GD()._currentStarNum == 3)
                {
                    Helper.GD().audioSourcePlayer.PlayWithName("Star1");
                    Helper.GC().DoActionWithDelay(0.5f, delegate ()
                    {
                        Helper.GD().audioSourcePlayer.PlayWithName("Star2");
                    });
                    Helper.GC().DoActionWithDelay(1.0f, delegate ()
                    {
                        Helper.GD().audioSourcePlayer.PlayWithName("Star3");
                    });
                }
                //開啟下一關
                LevelsMap.CompleteLevel(Helper.GD().SelectedLevelNum, Helper.GD()._currentStarNum);
                //發送關卡完成狀態
                AnalyticsEvent.LevelComplete(Helper.GD().SelectedLevelNum);
                //儲存步數
                Helper.GD().SaveGameData();
            }
        };
        Helper.DW(3.2f, showLevelCompletePanel);
    }
    /// <summary>
    /// 沒有剩餘步數後
    /// </summary>
    public void ShowOutOfMovePanel()
    {
        ShowDimAtLayer();
        OutOfMovePanel.SetActive(true);
    }
    /// <summary>
    /// 當消除畫面範圍外之後
    /// </summary>
    public void ShowOutOfRangePanel()
    {
        ShowDimAtLayer();
        OutOfRangePanle.SetActive(true);
    }
    /// <summary>
    /// 關卡失敗後
    /// </summary>
    public void ShowLevelFailedEffect()
    {
        // The LevelFailed state is set before any animation starts.
        Helper.GD().gamePlayState = GamePlayState.LevelFailed;
        blockSquareBG.GetComponent<DOTweenAnimation>().DOPlay();
        TopPanel.GetComponent<DOTweenAnimation>().DOPlay();
        BottomPanel.GetComponent<DOTweenAnimation>().DOPlay();
        //先是調整消除畫面變小
        Action moveTomid = delegate ()
        {
            ShowDimAtLayer();
            LevelFailedSign.gameObject.SetActive(true);
            LevelFailedSign.GetComponent<DOTweenAnimation>().DOPlay();
            //播放失敗語音
            Helper.GC().DoActionWithDelay(2.95f, delegate ()
            {
                Helper.GD().audioSourcePlayer.PlayWithName("Back");
            });
        };
        // The sign appears at 0.3 seconds, the Back sound 2.95 seconds after that, and the fail
        // panel with the Lose2 sound at 3.8 seconds.
        Helper.DW(0.3f, moveTomid);
        //在出現失敗視窗
        Action showLevelFailedPanel = delegate ()
        {
            if (LevelFailedPanel != null)
            {
                LevelFailedPanel.SetActive(true);
                LevelFailedPanel.transform.FindDeepChild("ResultScoreNum").GetComponent<Text>().text = Helper.GC().CurrentPlayerScore.ToString();
                LevelFailedPanel.transform.FindDeepChild("LevelNum").GetComponent<Text>().text = levelNumTxt.text;
                Helper.GD().audioSourcePlayer.PlayWithName("Lose2");
            }
        };
        // Unlike the complete path, SaveGameData below runs at once and not inside the delayed
        // panel callback.
        Helper.DW(3.8f, showLevelFailedPanel);
        //紀錄步數功能
        Helper.GD().SaveGameData();
    }
    /// <summary>
    /// 返回地圖
    /// </summary>
    public void CloseBtnClick()
    {
        // Goes back to the Map scene with a 0.5 second black transition.
        Transition.LoadLevel("Map", 0.5f, Color.black);
    }
    /// <summary>
    /// 再次開始按鈕
    /// </summary>
    public void ResemeTotalGame()
    {
        // Re-enables the option button and resets its OptionBtnPanel to folded with the pause icon
        // showing before resuming play.
        optionBtn.interactable = true;
        //关闭‘继续’及‘后退’选项
        OptionBtnPanel optionBtnPanel = optionBtn.transform.parent.GetComponent<OptionBtnPanel>();
        // This writes the flag on OptionBtnPanel, not the isOptionBtnUnfold field of this class.
        optionBtnPanel.isOptionBtnUnfold = false;
        optionBtnPanel.pauseIcon.SetActive(true);
        optionBtnPanel.backIcon.SetActive(false);

        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
        Helper.GC().ResemeGame();
    }
    /// <summary>
    /// 暫停遊戲
    /// </summary>
    public void PauseTotalGame()
    {
        Helper.GD().gamePlayState = GamePlayState.Pause;
        Helper.GC().PauseGame();
    }
    /// <summary>
    /// 結束遊戲視窗
    /// </summary>
    public void QuitGameBtnClick()
    {
        // The Popup dim is shown in both branches.
        ShowDimAtLayer("Popup");
        // Only after the first move does it ask for confirmation and pause; before that it leaves
        // at once.
        if (Helper.GC().isMadeFirstMove == true)//确认玩家已落子了才会问玩家是否退出。
        {
            optionBtn.interactable = false;
            QuitGamePanel.SetActive(true);

            Helper.GD().gamePlayState = GamePlayState.Pause;
            Helper.GC().PauseGame();
        }
        else//没落子就不管，直接退出去
        {
            // Leaving before the first move refunds each pre-level booster this level consumed,
            // based on its flag; a keep-panel count that dropped from 3 to 2 goes back to 3.
            Transition.LoadLevel("Map", 0.5f, Color.black);
            //如果有任何特殊效果在進行且玩家放棄，那道具效果要在這裡歸回
            if (isKeepPanelTime)
            {
                Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_KeepPanel, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_KeepPanel) + 1));
            }
            if (isUsingBlockFallSpeedSlowBooster)
            {
                Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_BlockFallSlow) + 1));
            }
            if (isUsingMagicCandyBooster)
            {
                Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_MagicCandy, (Helper.GD().GetBoosterNumByType(BoosterType.BoosterType_MagicCandy) + 1));
            }
        }
    }
    public void RepeatGame()
    {
        // act reopens the level popup for the same level, with its close button leading back to
        // the map.
        System.Action act = () =>
        {
            levelSelectedPopup.selectedLevelNum = Helper.GD().SelectedLevelNum;
            levelSelectedPopup.gameObject.SetActive(true);
            levelSelectedPopup.closeBtnClickAct = () => CloseBtnClick();
        };

        // With no lives left, the buy panel opens first; its success callback clears itself, so a
        // later purchase will not reopen the popup a second time.
        if(Helper.GD().LifeNum <= 0)
        {
            buyLivesPanel.gameObject.SetActive(true);
            buyLivesPanel.buySuccessAct = () =>
            {
                buyLivesPanel.buySuccessAct = null;
                buyLivesPanel.gameObject.SetActive(false);
                act();
            };
        }
        else
        {
            act();
        }

    }
    public void GotoNextGame()
    {
        // When isMapCharacterWalk is set, isNextBtnClick is raised and the Map scene loads;
        // otherwise the popup opens for the next level number, current plus one.
        if (Helper.GD().isMapCharacterWalk)//玩家教学时就按就檢查進地圖後直接進入關卡選單
        {
            Helper.GD().isNextBtnClick = true;
            Transition.LoadLevel("Map", 0.5f, Color.black);
        }
        else
        {
            levelSelectedPopup.selectedLevelNum = Helper.GD().SelectedLevelNum + 1;
            levelSelectedPopup.gameObject.SetActive(true);
        }
    }
    public void playBlockEffctBoomEffectAt(Vector2 position)
    {
        // Spawned at the origin from the pool, then parented to the effect layer and moved;
        // setting transform.parent keeps the world pose.
        GameObject boomEffect = SimplePool.Spawn(blockBoomEffect, Vector2.zero, Quaternion.identity);
        boomEffect.transform.parent = effectLayer.transform;
        boomEffect.transform.position = position;
        // When disabled, the effect removes its holder and returns itself to SimplePool.
        boomEffect.AddComponent<ObjectHolder>().OnDisableAct = delegate ()
        {
            Destroy(boomEffect.GetComponent<ObjectHolder>());
            SimplePool.Despawn(boomEffect);
        };

    }

    public GameObject GetBoomEffect()
    {
        // The Get methods that use Instantiate return new objects that this class does not pool or
        // destroy.
        return Instantiate(blockBoomEffect, effectLayer.transform);
    }
    public GameObject GetAFireBall(Vector3 pos)
    {
        GameObject fireball = Instantiate(blockFireBallEffect, pos, Quaternion.identity);
        fireball.transform.SetParent(effectLayer.transform);
        return fireball;
    }
    public GameObject GetFireBallChargeEffect()
    {
        return Instantiate(blockFireBallChargeEffect, effectLayer.transform);
    }
    public GameObject GetMysteryEffect()
    {
        return Instantiate(mysteryItemEffect, effectLayer.transform);
    }
    /// <summary>
    /// The cross effect is pooled and despawns itself on disable, like the boom effect; the caller
    /// sets its position.
    /// </summary>
    public GameObject GetBlockCrossEffect()
    {
        GameObject crossEffect = SimplePool.Spawn(blockCrossEffect, Vector2.zero, Quaternion.identity);
        crossEffect.transform.parent = effectLayer.transform;
        crossEffect.AddComponent<ObjectHolder>().OnDisableAct = delegate ()
        {
            Destroy(crossEffect.GetComponent<ObjectHolder>());
            SimplePool.Despawn(crossEffect);
        };
        return crossEffect;
    }

    /// <summary>
    /// Handles a click on an in-level booster button; it opens the lock panel, the shop, or starts
    /// the booster, or cancels one still waiting for a tap.
    /// </summary>
    public void BoosterBtnClick(BoosterBtn boosterBtn)
    {
        //info booster type and swtich active dim boosbtn

        if ((Helper.GD().gamePlayState == GamePlayState.usingBooster || Helper.GD().gamePlayState == GamePlayState.GamePlayNormal) && Helper.GC().isGameCalmDown())
        {
            BoosterType boosterType = boosterBtn.boosterType;
            // The state switches to usingBooster at once; the lock and shop branches then
            // overwrite it with Pause.
            Helper.GD().gamePlayState = GamePlayState.usingBooster;
            // A locked booster opens the lock panel with the dim on the Booster layer, order 1,
            // and pauses play.
            if (boosterBtn.isLock)
            {
                boosterLockPanel.boosterType = boosterType;
                boosterLockPanel.gameObject.SetActive(true);
                Canvas c = dimScreen.GetComponent<Canvas>();
                c.sortingLayerName = "Booster";
                c.sortingOrder = 1;
                dimScreen.SetActive(true);
                Helper.GD().gamePlayState = GamePlayState.Pause;
                Helper.GC().PauseGame();
            }
            else if (!boosterBtn.itemNumTx.IsActive() && !boosterBtn.isUsing)
            {
                // A hidden count label on a booster not in use leads to the shop, set up the same
                // way as the lock panel.
                boosterShop.bType = boosterType;
                boosterShop.gameObject.SetActive(true);
                Canvas c = dimScreen.GetComponent<Canvas>();
                c.sortingLayerName = "Booster";
                c.sortingOrder = 1;
                dimScreen.SetActive(true);
                Helper.GD().gamePlayState = GamePlayState.Pause;
                Helper.GC().PauseGame();
            }
            else
            {
                // The count comes from parsing the button's label; int.Parse throws if the label
                // does not hold an integer.
                if (int.Parse(boosterBtn.itemNumTx.text) > 0 || boosterBtn.isUsing)
                {

                    if (!boosterBtn.isUsing)
                    {
                        //用道具方法
                        //info to User altas to booster
                        boosterBtn.isUsing = true;
                        // The button gets its own Canvas at Booster order 1 and a
                        // GraphicRaycaster, because a nested canvas needs one to take clicks; the
                        // dim sits beneath at order 0.
                        Canvas c = boosterBtn.gameObject.AddComponent<Canvas>();
                        c.overrideSorting = true;
                        c.sortingLayerName = "Booster";
                        c.sortingOrder = 1;
                        boosterBtn.gameObject.AddComponent<GraphicRaycaster>();

                        //canvas dim button,so let dim on the button
                        Canvas c2 = dimScreen.GetComponent<Canvas>();
                        c2.sortingLayerName = "Booster";
                        c2.sortingOrder = 0;
                        dimScreen.SetActive(true);

                        // The board is lifted above the dim at order 2 for every booster except
                        // BlueCandy.
                        if (boosterBtn.boosterType != BoosterType.BoosterType_BlueCandy)
                        {
                            SortingGroup sg = blockSquareBG.AddComponent<SortingGroup>();
                            sg.sortingLayerName = "Booster";
                            sg.sortingOrder = 2;
                        }



                        // The new count is the label value minus one; a label of 3 stores 2.
                        Helper.GD().SetBoosterNumByType(boosterBtn.boosterType, (int.Parse(boosterBtn.itemNumTx.text) - 1));
                        // More-moves also shows the +moves effect and raises the move counter
                        // above the dim.
                        if (boosterBtn.boosterType == BoosterType.BoosterType_MoreGroup)
                        {
                            addMoveEffect.gameObject.SetActive(true);
                            Canvas c_pic = moveTxt.gameObject.AddComponent<Canvas>();
                            c_pic.overrideSorting = true;
                            c_pic.sortingLayerName = "Booster";
                            c_pic.sortingOrder = 2;
                            if(Helper.GD().deviceType == DeviceType.IphoneX)
                            {
                                addMoveEffect.transform.localPosition = new Vector3(0f, 144f);
                            }
                        }


                        // The completion callback stored in Helper.GD() runs BoosterFinish for
                        // this button.
                        Helper.GD().currentUsingBoosterCompletedCommand = delegate ()
                        {
                            BoosterFinish(boosterBtn);
                        };

                        // The next group's Group component is disabled while a booster runs;
                        // BoosterFinish re-enables it.
                        Helper.GC().nextGroup.GetComponent<Group>().enabled = false;
                        if (boosterBtn.boosterType == BoosterType.BoosterType_Hammer)
                        {
                            if (boosterLightBtnClick == null)
                            {
                                boosterLightBtnClick = Instantiate(boosterBtnClickEffect, effectLayer.transform);
                            }
                            else
                            {
                                boosterLightBtnClick.SetActive(true);
                            }
                            //defult position is iphone 4s
                            switch (Helper.GD().deviceType)
                            {
                                case DeviceType.Ipad:
                                    boosterLightBtnClick.transform.position = new Vector2(-0.2f, -2.61f);
                                    break;
                                case DeviceType.IphoneX:
                                    boosterLightBtnClick.transform.position = new Vector2(1.4f, -3.0f);
                                    break;
                                default:
                                    boosterLightBtnClick.transform.position = new Vector2(1.16f, -2.3f);
                                    break;
                            }
                            hammerDes.SetActive(true);
                        }
                        if (boosterBtn.boosterType == BoosterType.BoosterType_Switch)
                        {
                            if (boosterLightBtnClick == null)
                            {
                                boosterLightBtnClick = Instantiate(boosterBtnClickEffect, effectLayer.transform);
                            }
                            else
                            {
                                boosterLightBtnClick.SetActive(true);
                            }
                            //defult position is iphone 4s
                            switch (Helper.GD().deviceType)
                            {
                                case DeviceType.Ipad:
                                    boosterLightBtnClick.transform.position = new Vector2(2.72f, -2.61f);
                                    break;
                                case DeviceType.IphoneX:
                                    boosterLightBtnClick.transform.position = new Vector2(3.16f, -3.0f);
                                    break;
                                default:
                                    boosterLightBtnClick.transform.position = new Vector2(3.2f, -2.3f);
                                    break;
                            }
                            switchDes.SetActive(true);
                        }
                        // Hammer and Switch wait for a tap: currentUsingBoosterCommand forwards
                        // the tapped block and position to BoosterEffect. Other boosters call
                        // BoosterEffect with no target, passed to Helper.DW with 0.
                        if (boosterBtn.boosterType == BoosterType.BoosterType_Hammer || boosterBtn.boosterType == BoosterType.BoosterType_Switch)
                        {
                            Helper.GD().currentUsingBoosterCommand = delegate (Block block, Vector2 pos)
                            {
                                Helper.GC().BoosterEffect(boosterBtn.boosterType, block, pos);
                            };
                        }
                        else
                        {
                            Helper.DW(0, delegate ()
                            {
                                Helper.GC().BoosterEffect(boosterBtn.boosterType);
                            });
                        }


                    }
                    else if (Helper.GD().currentUsingBoosterCommand != null)//only a booster still waiting for its tap can be cancelled (not the running +moves)
                    {
                        //取消道具方法
                        BoosterFinish(boosterBtn);
                        //a null target also drops a first switch pick, so the next switch starts afresh
                        if (boosterBtn.boosterType == BoosterType.BoosterType_Switch) Helper.GC().BoosterEffect(boosterBtn.boosterType);
                        // The refund adds one to the value parsed from the label.
                        Helper.GD().SetBoosterNumByType(boosterBtn.boosterType, int.Parse(boosterBtn.itemNumTx.text) + 1);

                        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes each change made when a booster starts: extra canvases, raycaster, board
    /// SortingGroup, dim, disabled group and hints. Clearing both Helper.GD() callbacks ends the
    /// wait for a tap and stops a second completion call.
    /// </summary>
    private void BoosterFinish(BoosterBtn boosterBtn)
    {
        Destroy(boosterBtn.GetComponent<GraphicRaycaster>());
        Destroy(boosterBtn.GetComponent<Canvas>());
        Destroy(blockSquareBG.GetComponent<SortingGroup>());
        Destroy(moveTxt.gameObject.GetComponent<Canvas>());
        boosterBtn.isUsing = false;
        dimScreen.SetActive(false);
        Helper.GC().nextGroup.GetComponent<Group>().enabled = true;
        if(boosterLightBtnClick != null)
        {
            boosterLightBtnClick.SetActive(false);
        }
        hammerDes.SetActive(false);
        switchDes.SetActive(false);

        Helper.GD().currentUsingBoosterCommand = null;
        Helper.GD().currentUsingBoosterCompletedCommand = null;
    }

    public GameObject GetBoosterHammerExploreEffect()
    {
        return Instantiate(hammerExplosionEffect, effectLayer.transform);
    }
    public GameObject GetBoosterSwitchEffect()
    {
        return Instantiate(switchParticlEffectPrefabs, effectLayer.transform);
    }
    public GameObject GetBoosterSwitchSelectEffect()
    {
        return Instantiate(SwitchSelectParticleEffectPrefabs, effectLayer.transform);
    }
    public GameObject GetBoosterRandomBoomEffect()
    {
        return Instantiate(randomBoomEffect, effectLayer.transform);
    }
    public GameObject GetBoosterRandomBoomMissileEffect(Vector3 pos)
    {
        GameObject boosterRandomBoomMissle = Instantiate(randomBoomMissileEffect, pos, Quaternion.identity);
        boosterRandomBoomMissle.transform.SetParent(effectLayer.transform);
        return boosterRandomBoomMissle;
    }
    public GameObject GetBoosterRamdomBoomChargeEffect()
    {
        return Instantiate(randomBoomChargeEffct, effectLayer.transform);
    }
    public GameObject GetBoosterRainbowCandyEffect()
    {
        return Instantiate(rainbowCandyEffect, effectLayer.transform);
    }
    /// <summary>
    /// The magic candy effect is parented to blockSquareBG, so CheckAndUseMagicCandyBooster
    /// positions it in board-local units.
    /// </summary>
    public GameObject GetMagicCandyEffect()
    {
        return Instantiate(magicCandyBoosterEffect, blockSquareBG.transform);
    }
    /// <summary>
    /// Handles pre-level booster buttons: a negative count means locked and only logs, zero opens
    /// the shop, and a positive count toggles IsCheck. Nothing is consumed here; the CheckAndUse
    /// methods consume boosters at level start.
    /// </summary>
    public void BoosterBtnClick(LevelBoosterBtn bBtn)
    {
        BoosterType boosterType = bBtn.bType;

        int boosterNum = Helper.GD().GetBoosterNumByType(boosterType);
        if (boosterNum < 0)//物品未解鎖
        {
            Debug.Log("lock");
        }
        else if (boosterNum == 0)//物品數量不足
        {
            //道具購入視窗
            boosterShop.bType = boosterType;
            boosterShop.gameObject.SetActive(true);
        }
        else//直接使用道具
        {
            bBtn.IsCheck = !bBtn.IsCheck;
        }

    }

    /// <summary>
    /// Sets the Hammer, Switch, RandomBoom, BlueCandy and MoreGroup counts and the coin count to
    /// zero.
    /// </summary>
    public void TestBtnClickHammer()
    {
        Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_Hammer, 0);
        Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_Switch, 0);
        Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_RandomBoom, 0);
        Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_BlueCandy, 0);
        Helper.GD().SetBoosterNumByType(BoosterType.BoosterType_MoreGroup, 0);
        Helper.GD().SetCoinNum(0);
    }
}
