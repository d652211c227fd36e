/*
 * Runs the coin shop for the single booster type set in bType. OnEnable fills the name,
 * description, sprites and each offer row from the shop data, and dims the screen for some types.
 * OnDisable undoes the dim, hides the coin effect and restores normal play. BuyBooster spends
 * coins on one row and adds that row's count. It then either closes the shop or plays a coin
 * effect beside the row, and opens coinShopPanel instead when coins are short.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics.Experimental;
using System.Collections.Generic;
using I2.Loc;

public class BoosterShop : MonoBehaviour 
{
    public Text itemNameTx;
    public Text itemDesTx;
    public BoosterType bType;
    /// <summary>
    /// One entry per offer row, each with three Text slots in the same order as the shop data:
    /// count, percent, price.
    /// </summary>
    public ArrayText[] ietmDataArr;
    public Image[] boosterSPArr;

    /// <summary>
    /// Cached in OnEnable so BuyBooster reads the same rows that were displayed.
    /// </summary>
    private ArrayIntInt boosterData;

    public BuyCoinShopPanel coinShopPanel;

    public GameObject coinExploreEffect;


    void OnEnable()
    {
        AnalyticsEvent.StoreOpened(StoreType.Soft, new Dictionary<string, object> { { "type", "booster" } });

        LocalizedString itemName = Helper.GD().GetBoosterNameByType(bType);
        itemNameTx.text = itemName;

        LocalizedString itemDes = Helper.GD().GetBoosterDescriptionByType(bType);
        itemDesTx.text = itemDes;

        boosterData = Helper.GD().GetBoosterShopDataByType(bType);
        int count = boosterData.dataUnit.Length;

        // The number of rows comes from the data, so ietmDataArr needs at least that many entries.
        for (int i = 0; i < count; i++)
        {
            ArrayInt boosterDataArrayInt = boosterData.dataUnit[i];

            // Each data row is [count, percent, price]. For example, {3, -1, 100} shows "x3" and
            // "100" and leaves the percent text as it was.
            int num = boosterDataArrayInt.data[0];
            int precent = boosterDataArrayInt.data[1];
            int coinNum = boosterDataArrayInt.data[2];

            ArrayText itemDataArrayText = ietmDataArr[i];

            itemDataArrayText.data[0].text = "x" + num.ToString();
            if (precent != -1)
            {
                itemDataArrayText.data[1].text = precent.ToString();
            }
            itemDataArrayText.data[2].text = coinNum.ToString();

        }

        Sprite boosterSp = Helper.GD().GetBoosterSpByType(bType);

        foreach (Image boosterSp_sub in boosterSPArr)
        {
            boosterSp_sub.sprite = boosterSp;
            boosterSp_sub.SetNativeSize();
        }

        // Only these five types toggle the dim overlay. The same list is checked in OnDisable, so
        // the two must match.
        if (bType == BoosterType.BoosterType_Aidman || 
            bType == BoosterType.BoosterType_Switch || 
            bType == BoosterType.BoosterType_BlueCandy || 
            bType == BoosterType.BoosterType_MoreGroup || 
            bType == BoosterType.BoosterType_RandomBoom)
        {
            Helper.UC().dimScreen.SetActive(true);
        }
    }

    void OnDisable()
    {
        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;

        if (coinExploreEffect != null)
        {
            coinExploreEffect.SetActive(false);
        }

        if (bType == BoosterType.BoosterType_Aidman || 
            bType == BoosterType.BoosterType_Switch || 
            bType == BoosterType.BoosterType_BlueCandy || 
            bType == BoosterType.BoosterType_MoreGroup || 
            bType == BoosterType.BoosterType_RandomBoom)
        {
            Helper.UC().dimScreen.SetActive(false);
        }
    }

    /// <summary>
    /// index is the clicked offer row and selects the matching row of boosterData.
    /// </summary>
    public void BuyBooster(int index)
    {
        AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "booster", 1, index.ToString(), 1, "booster");

        ArrayInt arrayInt = boosterData.dataUnit[index];

        int coinNum = arrayInt.data[2];
        int addNum = arrayInt.data[0];

        // Example: with 250 coins and a row price of 100, the balance drops to 150 and the row's
        // count is added to this booster.
        if (Helper.SV().coinNum >= coinNum)
        {
            Helper.GD().SetCoinNum(Helper.GD().GetCoinNum() - coinNum);
            Helper.GD().SetBoosterNumByType(bType, Helper.GD().GetBoosterNumByType(bType) + addNum);

            // These three types are also flagged through SetBoosterIsCheckByType, and the shop
            // closes right after the purchase.
            if (bType == BoosterType.BoosterType_KeepPanel || bType == BoosterType.BoosterType_MagicCandy || bType == BoosterType.BoosterType_BlockFallSlow)
            {
                Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
                Helper.GD().SetBoosterIsCheckByType(bType, true);
                
                this.gameObject.SetActive(false);
            }
            else
            {
                // Rows 0 to 2 place the coin effect at fixed local positions beside each row. Any
                // other index buys with no effect or sound.
                if (index == 0)
                {
                    coinExploreEffect.gameObject.transform.localPosition = new Vector2(285f, 0f);
                    coinExploreEffect.SetActive(true);
                    Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
                }
                if (index == 1)
                {
                    coinExploreEffect.gameObject.transform.localPosition = new Vector2(285f, -160f);
                    coinExploreEffect.SetActive(true);
                    Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
                }
                if (index == 2)
                {
                    coinExploreEffect.gameObject.transform.localPosition = new Vector2(285f, -316f);
                    coinExploreEffect.SetActive(true);
                    Helper.GD().audioSourcePlayer.PlayWithName("CoinBuy");
                }
            }
        }
        else
        {
            coinShopPanel.gameObject.SetActive(true);
        }
    }
}
