/*
 * Sells coin packs through in-app purchase and shows the coin balance. Start hides the content
 * behind a loading icon until inAppPurchaser reports it is initialized. RefreshState then fills
 * prices from the store and amounts from InAppPurchaseNumber. BuyBtnClick maps a button index to a
 * product ID, subscribes the success and failure handlers and starts the purchase. Whichever
 * handler fires removes both subscriptions and updates the result panel; on success it also
 * credits coins and saves. A share button grants a one-time coin reward when the share reports
 * success.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using UnityEngine.Analytics.Experimental;
using I2.Loc;

public class BuyCoinShopPanel : MonoBehaviour
{
    public GameObject content;
    /// <summary>
    /// Extra offers, hidden on each enable and revealed by MoreOfferBtnClick.
    /// </summary>
    public GameObject[] hidenItemArr;
    public GameObject moreOfferBtnContainer;
    /// <summary>
    /// Invoked from OnDisable when set, so the opener is told the panel closed.
    /// </summary>
    public System.Action disableCallBak;

    public ConnectFacebookPanel purchaseResultPanel;

    public GameObject loadingIcon;

    public Text[] priceTxArr;
    public Text[] numberTxArr;

    public Text coinTx;
    public GameObject coinParticle;

    public GameObject coinContainer;

    public LevelsMap levelsMap;

    public BuyLivesPanel buylivesPanel;
    public LevelSelectedPopup levelSelectedPopup;

    public GameObject dim;

    public Text shareGetCoinTx;
    /// <summary>
    /// Coins granted for a successful share. The share item shows this amount.
    /// </summary>
    const int WECHAT_SHARE_COIN_NUM = 50;
    public GameObject wechatShareItem;

    void Start()
    {
        content.SetActive(false);

        coinContainer.SetActive(false);

        loadingIcon.SetActive(true);

        // When the purchaser is already initialized, the panel refreshes at once. Otherwise
        // RefreshState is handed to Helper.DE together with an initialization check.
        if (!Helper.GD().inAppPurchaser.IsInitialized())
        {
            Helper.DE(
                () =>
                {
                    return Helper.GD().inAppPurchaser.IsInitialized();
                }, RefreshState);
        }
        else
        {
            RefreshState();
        }

        coinTx.text = Helper.SV().coinNum.ToString();        

        // The share item shows only while the share reward is unclaimed and isChinese is set.
        if (!Helper.SV().isCoinShopShareToWechat && Helper.GD().isChinese)
        {
            wechatShareItem.SetActive(true);
        }
        else
        {
            wechatShareItem.SetActive(false);
        }
        shareGetCoinTx.text = "+ " + WECHAT_SHARE_COIN_NUM;
        AnalyticsEvent.StoreOpened(StoreType.Premium, null);
    }

    /// <summary>
    /// Indexes 0 to 5 of both text arrays line up with the six products and the Coin1 to Coin6
    /// amounts, so each array needs at least six entries.
    /// </summary>
    void RefreshState()
    {
        content.SetActive(true);

        coinContainer.SetActive(true);

        loadingIcon.SetActive(false);

        priceTxArr[0].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin1").metadata.localizedPriceString;
        priceTxArr[1].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin2").metadata.localizedPriceString;
        priceTxArr[2].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin3").metadata.localizedPriceString;
        priceTxArr[3].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin4").metadata.localizedPriceString;
        priceTxArr[4].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin5").metadata.localizedPriceString;
        priceTxArr[5].text = Purchaser.m_StoreController.products.WithID("com.talrezo.coin6").metadata.localizedPriceString;

        LocalizedString coinsText = "Coins";
        // Example: if Coin1 were 100, this text would read "+ 100 " followed by the localized
        // word.
        numberTxArr[0].text = "+ " + InAppPurchaseNumber.Coin1 + " " + (string)coinsText;
        numberTxArr[1].text = "+ " + InAppPurchaseNumber.Coin2 + " " + (string)coinsText;
        numberTxArr[2].text = "+ " + InAppPurchaseNumber.Coin3 + " " + (string)coinsText;
        numberTxArr[3].text = "+ " + InAppPurchaseNumber.Coin4 + " " + (string)coinsText;
        numberTxArr[4].text = "+ " + InAppPurchaseNumber.Coin5 + " " + (string)coinsText;
        numberTxArr[5].text = "+ " + InAppPurchaseNumber.Coin6 + " " + (string)coinsText;
    }

    /// <summary>
    /// Runs on every show, so the extra offers collapse again even after being expanded.
    /// </summary>
    void OnEnable()
    {
        moreOfferBtnContainer.gameObject.SetActive(true);
        foreach (GameObject item in hidenItemArr)
        {
            item.SetActive(false);
        }

        coinParticle.SetActive(false);

        coinTx.text = Helper.SV().coinNum.ToString();
    }

    void OnDisable()
    {
        if (disableCallBak != null)
        {
            disableCallBak();
        }
    }

    public void MoreOfferBtnClick()
    {
        foreach (GameObject item in hidenItemArr)
        {
            item.SetActive(true);
        }

        moreOfferBtnContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Indexes outside 0 to 5 leave productID empty, so nothing is bought.
    /// </summary>
    public void BuyBtnClick(int index)
    {
        string productID = string.Empty;
        switch (index)
        {
            case 0:
                productID = "com.talrezo.coin1";
                break;
            case 1:
                productID = "com.talrezo.coin2";
                break;
            case 2:
                productID = "com.talrezo.coin3";
                break;
            case 3:
                productID = "com.talrezo.coin4";
                break;
            case 4:
                productID = "com.talrezo.coin5";
                break;
            case 5:
                productID = "com.talrezo.coin6";
                break;
            default:
                break;
        }

        if (!string.Equals(productID, string.Empty))
        {
            purchaseResultPanel.gameObject.SetActive(true);
            purchaseResultPanel.State = ConectFacebookState.Connecting;

            // Both handlers are added for this purchase only. Each handler removes both when
            // called, so only the first reported result is handled.
            Helper.GD().inAppPurchaser.purchaseSucceedAct += BuyProductSucced;
            Helper.GD().inAppPurchaser.purchaseFailedAct += BuyProductFailed;

            Helper.GD().inAppPurchaser.BuyProductID(productID);
        }
    }

    public void BuyProductSucced(string productID)
    {
        Helper.GD().inAppPurchaser.purchaseSucceedAct -= BuyProductSucced;
        Helper.GD().inAppPurchaser.purchaseFailedAct -= BuyProductFailed;

        purchaseResultPanel.State = ConectFacebookState.Success;

        // An unrecognized product ID adds 0 coins but still marks success and saves.
        int addCoinNum = 0;

        switch (productID)
        {
            case "com.talrezo.coin1":
                addCoinNum = InAppPurchaseNumber.Coin1;
                break;
            case "com.talrezo.coin2":
                addCoinNum = InAppPurchaseNumber.Coin2;
                break;
            case "com.talrezo.coin3":
                addCoinNum = InAppPurchaseNumber.Coin3;
                break;
            case "com.talrezo.coin4":
                addCoinNum = InAppPurchaseNumber.Coin4;
                break;
            case "com.talrezo.coin5":
                addCoinNum = InAppPurchaseNumber.Coin5;
                break;
            case "com.talrezo.coin6":
                addCoinNum = InAppPurchaseNumber.Coin6;
                break;
            default:
                break;
        }

        Helper.GD().SetCoinNum(Helper.GD().GetCoinNum() + addCoinNum);

        AnalyticsEvent.Custom("iap_purchase", new Dictionary<string, object>
        {
            {"CoinNum", addCoinNum}
        });

        // The balance text, coin particles and sound are passed to Helper.DW with 0.3f rather than
        // updated here.
        Helper.DW(0.3f, () =>
        {
            string str = Helper.SV().coinNum.ToString();
            coinTx.text = str;
            coinParticle.SetActive(true);
            Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
        });

        Helper.GD().SaveGameData();
    }

    public void BuyProductFailed()
    {
        Helper.GD().inAppPurchaser.purchaseSucceedAct -= BuyProductSucced;
        Helper.GD().inAppPurchaser.purchaseFailedAct -= BuyProductFailed;

        purchaseResultPanel.State = ConectFacebookState.Failed;
    }


    /// <summary>
    /// Map clicks stay off while the lives panel is still open. The dim stays on if either popup
    /// remains open; otherwise turning it off is passed to Helper.DW with 0.28f.
    /// </summary>
    public void closeBtnClick()
    {
        if (buylivesPanel.isActiveAndEnabled)
        {
            levelsMap.IsClickEnabled = false;
        }
        else
        {
            levelsMap.IsClickEnabled = true;
        }

        if (buylivesPanel.isActiveAndEnabled || levelSelectedPopup.isActiveAndEnabled)
        {
            dim.SetActive(true);
        }
        else
        {
            Helper.DW(0.28f, () =>
            {
                dim.SetActive(false);
            });
        }
    }

    /// <summary>
    /// On success the reward is marked claimed before coins are added, so the item stays hidden on
    /// later opens. On failure only a notice is shown and no coins are granted.
    /// </summary>
    public void WechatShareBtnClick()
    {
        Helper.SM().ShareCoinShopWechatMoment((bool isSucess) =>
            {
                if (isSucess)
                {
                    Helper.SV().isCoinShopShareToWechat = true;
                    wechatShareItem.SetActive(false);
                    Helper.GD().showMessageNoticePanelCommand("" + "恭喜你！分享成功！奖励你" + WECHAT_SHARE_COIN_NUM + "金币");
                    Helper.GD().SetCoinNum(Helper.GD().GetCoinNum() + WECHAT_SHARE_COIN_NUM);


                    Helper.DW(0.3f, () =>
                        {
                            string str = Helper.SV().coinNum.ToString();
                            coinTx.text = str;
                            coinParticle.SetActive(true);
                            Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
                        });
                }
                else
                {
                    Helper.GD().showMessageNoticePanelCommand("" + "分享失败，请再次尝试！");
                }
            }
        );
    }
}
