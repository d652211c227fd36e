/*
 * Shows the player's lives, coins and refill countdown, and sells a full refill for coins.
 * OnEnable subscribes to life and coin change events and draws both once; OnDisable unsubscribes
 * and calls disableCallBak. BuyLivesBtnClick spends LivesFullPrice to fill lives up to
 * MAX_LIFE_NUM, or asks for the coin shop when coins are short. Update rewrites the countdown text
 * while it is visible, but only when the string changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Analytics.Experimental;
using System.Collections.Generic;
using I2.Loc;

public class BuyLivesPanel : MonoBehaviour
{
    public Text CoinNumTx;
    public Text moreLifeTx;
    public Text nextLifeTimeTx;
    public Image[] livesImgArr;
    public GameObject lifeAnim;
    public Sprite lifeGreyPrefab;
    public Sprite lifePrefab;

    public System.Action disableCallBak;

    public Text normalHeadline;
    public Text noMoreLivesHeadline;
    public Text livesIsFullTx;

    public Text priceTx;
    /// <summary>
    /// Invoked after a successful refill so the opener can react.
    /// </summary>
    public System.Action buySuccessAct;

    public GameObject dim;

    public ConnectFacebookPanel connectFacebookPanel;

    private void CoinNumChangeHandler()
    {
        CoinNumTx.text = Helper.SV().coinNum.ToString();
    }

    /// <summary>
    /// Also refreshes the coin text, so one call redraws the whole panel.
    /// </summary>
    private void LifeNumChangeHandler()
    {
        CoinNumTx.text = Helper.SV().coinNum.ToString();

        bool isSetted = false;
        // Example: if MAX_LIFE_NUM were 5 and the player had 3 lives, icons 0 to 2 would be full
        // and icons 3 and 4 grey. The clock animation would go on icon 3, the first empty one.
        for (int i = 0; i < GameData.MAX_LIFE_NUM; i++)
        {
            Image lifeImg = livesImgArr[i];
            if (Helper.SV().lifeNum > i)
            {
                lifeImg.sprite = lifePrefab;
            }
            else 
            {
                if (isSetted == false)
                {
                    isSetted = true;

                    lifeImg = livesImgArr[i];

                    if (lifeAnim.activeSelf == false)
                    {
                        lifeAnim.SetActive(true);
                    }
                    // lifeImg is captured as the first empty icon, and its position is read only
                    // at the end of the frame.
                    StartCoroutine(SetClockAnimDelay(() =>
                        {
                            lifeAnim.transform.position = lifeImg.gameObject.transform.position;
                        }));
                }
                lifeImg.sprite = lifeGreyPrefab;
            }
        }

        if (Helper.SV().lifeNum < GameData.MAX_LIFE_NUM)
        {
            moreLifeTx.gameObject.SetActive(true);
            nextLifeTimeTx.gameObject.SetActive(true);
            livesIsFullTx.gameObject.SetActive(false);
        }
        else
        {
            lifeAnim.SetActive(false);
            moreLifeTx.gameObject.SetActive(false);
            nextLifeTimeTx.gameObject.SetActive(false);
            livesIsFullTx.gameObject.SetActive(true);
        }

        if (Helper.SV().lifeNum == 0)
        {
            noMoreLivesHeadline.gameObject.SetActive(true);
            normalHeadline.gameObject.SetActive(false);
        }
        else
        {
            normalHeadline.gameObject.SetActive(true);
            noMoreLivesHeadline.gameObject.SetActive(false); ;
        }
    }

    /// <summary>
    /// When not logged in, the connecting panel is shown and the login handler is registered. The
    /// ask call still runs at once in both cases.
    /// </summary>
    public void AskFacebookFriendsBtnClick()
    {
        if (Facebook.Unity.FB.IsLoggedIn == false)
        {
            connectFacebookPanel.State = ConectFacebookState.Connecting;
            connectFacebookPanel.gameObject.SetActive(true);
            Helper.GS().facebookLoginCompleteAct += FacebookLoginResultHandler;
        }

        Helper.GS().AskFacebookFriendLife();
    }

    /// <summary>
    /// Removes itself first so it runs once per login attempt. It then closes the panel on success
    /// or switches it to failed.
    /// </summary>
    public void FacebookLoginResultHandler()
    {
        Helper.GS().facebookLoginCompleteAct -= FacebookLoginResultHandler;
        if (connectFacebookPanel != null)
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                connectFacebookPanel.gameObject.SetActive(false);
            }
            else
            {
                connectFacebookPanel.State = ConectFacebookState.Failed;
            }
        }
    }

    IEnumerator SetClockAnimDelay(System.Action act)
    {
        yield return new WaitForEndOfFrame();
        act();
    }

    void OnEnable()
    {
        Helper.GD().lifeNumChangeAct += LifeNumChangeHandler;
        Helper.GD().coinNumChangeAct += CoinNumChangeHandler;

        LifeNumChangeHandler();
        CoinNumChangeHandler();

        priceTx.text = Helper.GD().LivesFullPrice.ToString();

        dim.SetActive(true);

        AnalyticsEvent.StoreOpened(StoreType.Soft, new Dictionary<string, object> { { "type", "live" } });
    }

    void OnDisable()
    {
        Helper.GD().lifeNumChangeAct -= LifeNumChangeHandler;
        Helper.GD().coinNumChangeAct -= CoinNumChangeHandler;

        if (disableCallBak != null)
        {
            disableCallBak();
        }
    }

    public void BuyLivesBtnClick()
    {
        // Having enough coins while lives are already full does nothing: no charge and no prompt.
        if (Helper.GD().GetCoinNum() >= Helper.GD().LivesFullPrice)
        {
            if (Helper.GD().LifeNum < GameData.MAX_LIFE_NUM)
            {
                Helper.GD().SetCoinNum(Helper.GD().GetCoinNum() - Helper.GD().LivesFullPrice);
                Helper.GD().LifeNum = GameData.MAX_LIFE_NUM;

                if (buySuccessAct != null)
                {
                    buySuccessAct();
                }

                Helper.GD().audioSourcePlayer.PlayWithName("LivesBuy");

                AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "live", 1, "0", 1, "live");
            }
        }
        else
        {
            if (Helper.GD().showBuyCoinPanelCommand != null)
            {
                Helper.GD().showBuyCoinPanelCommand();
            }
        }
    }

    public void coinBtnClick()
    {
        if (Helper.GD().showBuyCoinPanelCommand != null)
        {
            Helper.GD().showBuyCoinPanelCommand();
        }
    }

    void Update()
    {
        if (nextLifeTimeTx.gameObject.activeInHierarchy)
        {
            // Remaining seconds are LIFE_REFILL_TIME minus the elapsed countdown. For example,
            // 1800 - 1735 = 65 gives "01:05".
            int time = GameData.LIFE_REFILL_TIME - (int)Helper.SV().liveCountDownTime;
            string timeStr =
            string.Format((time / 60).ToString()).PadLeft(2, '0') + ":" +
                 string.Format((time % 60).ToString()).PadLeft(2, '0');
            // Assigns the text only when it differs, avoiding needless text updates each frame.
            if (!string.Equals(timeStr, nextLifeTimeTx.text))
            {
                nextLifeTimeTx.text = timeStr;
            }
        }
    }
}
