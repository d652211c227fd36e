// Panels shared by the Map and Level scenes. Build them in this order
// (popup, lives, coin shop, booster shop): the coin shop and booster shop look up the panels built before
// them under the same canvas, and all share the canvas' "Dim" object.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The popup before a level: its number, its goal and the three pre-level boosters; Play loads "Level".
    public static LevelSelectedPopup LevelPopup(Transform canvas)
    {
        // The popup is created inactive on the canvas.
        var p = Kit.Add<LevelSelectedPopup>("LevelSelectedPopup", canvas, false);
        var t = p.transform;
        p.levelNumTx = Kit.Text("levelNumTx", t);
        var goal = Kit.Add<GameStartGoalPanel>("GameStartGoalPanel", t);
        goal.targetFlower = Kit.Ui("targetFlower", goal.transform, false);
        goal.targetContainer = Kit.Ui("targetContainer", goal.transform, false);
        goal.targetScoreTx = Kit.Text("targetScoreTx", goal.targetContainer.transform);
        var collect = Kit.Ui("collectTargets", goal.transform, false);
        goal.collectTargetImgArr = new GameObject[3];
        goal.collectTargetTxArr = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            var slot = Kit.Ui("collectTarget" + i, collect.transform, false);
            goal.collectTargetImgArr[i] = Kit.Image("collectTargetImg" + i, slot.transform).gameObject;
            goal.collectTargetTxArr[i] = Kit.Text("collectTargetTx" + i, slot.transform).gameObject;
        }
        goal.collectDescription = Kit.Text("collectDescription", goal.transform, "Collect").gameObject;
        goal.collectDescription.SetActive(false);
        // Booster buttons are named from their enum value. "BoosterType_" is 12 characters long,
        // so BoosterType_MagicCandy becomes "MagicCandyBtn". MapGuidePanel looks the buttons up by
        // exactly these names.
        var types = new[] { BoosterType.BoosterType_KeepPanel, BoosterType.BoosterType_MagicCandy, BoosterType.BoosterType_BlockFallSlow };
        for (int i = 0; i < types.Length; i++)
        {
            var b = Kit.Add<LevelBoosterBtn>(types[i].ToString().Substring(12) + "Btn", t);
            // The three buttons sit in a row at y -150, with x at -200, 0 and 200 for i = 0, 1 and
            // 2.
            b.transform.localPosition = new Vector3(-200 + 200 * i, -150, 0);
            b.bType = types[i];
            b.tickIcon = Kit.Text("tickIcon", b.transform, "checked").gameObject;
            b.amout = Kit.Ui("amout", b.transform);
            Kit.Text("Text", b.amout.transform);
            b.plusSign = Kit.Text("plusSign", b.transform, "+").gameObject;
            b.lockSign = Kit.Text("lockSign", b.transform, "locked").gameObject;
            Kit.Wire(b.gameObject, b, "BoosterBtnClick");
        }
        // The Play button sits below the boosters, at y -400.
        Kit.Button("PlayBtn", t, p, "PlayBtnClick").transform.localPosition = new Vector3(0, -400, 0);
        Kit.Button("PopupCloseBtn", t, p, "CloseBtnClick");
        return p;
    }

    public static BuyLivesPanel BuyLives(Transform canvas)
    {
        var p = Kit.Add<BuyLivesPanel>("BuyLivesPanel", canvas, false);
        var t = p.transform;
        // PanelDim reuses the canvas' shared "Dim" object, so this panel and the coin shop switch
        // the same dim.
        p.dim = PanelDim(canvas);
        p.normalHeadline = Kit.Text("normalHeadline", t, "More lives");
        p.noMoreLivesHeadline = Kit.Text("noMoreLivesHeadline", t, "No more lives!");
        // The panel gets one image per possible life, named life0 up to MAX_LIFE_NUM - 1.
        p.livesImgArr = new Image[GameData.MAX_LIFE_NUM];
        for (int i = 0; i < p.livesImgArr.Length; i++) p.livesImgArr[i] = Kit.Image("life" + i, t);
        p.lifePrefab = Kit.Sprite("lifePrefab");
        p.lifeGreyPrefab = Kit.Sprite("lifeGreyPrefab");
        p.lifeAnim = Kit.Ui("lifeAnim", t, false);
        p.moreLifeTx = Kit.Text("moreLifeTx", t, "Next life in");
        p.nextLifeTimeTx = Kit.Text("nextLifeTimeTx", t);
        p.livesIsFullTx = Kit.Text("livesIsFullTx", t, "Your lives are full");
        p.CoinNumTx = Kit.Text("CoinNumTx", Kit.Button("LivesCoinBtn", t, p, "coinBtnClick").transform);
        p.priceTx = Kit.Text("priceTx", Kit.Button("BuyLivesBtn", t, p, "BuyLivesBtnClick").transform);
        Kit.Button("AskFriendsBtn", t, p, "AskFacebookFriendsBtnClick");
        var close = Kit.Button("LivesCloseBtn", t, p.gameObject, "SetActive", false);
        // Closing the panel hides both the panel and the shared dim.
        close.onClick.AddPersistentListener(p.dim, "SetActive", false);
        p.connectFacebookPanel = ConnectPanel(t);
        return p;
    }

    // closeBtnClick reads levelsMap, buylivesPanel and levelSelectedPopup: the ones under canvas, else
    // inactive placeholders (in the Level scene, which has no LevelsMap).
    public static BuyCoinShopPanel CoinShop(Transform canvas)
    {
        var p = Kit.Add<BuyCoinShopPanel>("BuyCoinShopPanel", canvas, false);
        var t = p.transform;
        p.dim = PanelDim(canvas);
        // Passing true makes GetComponentInChildren search inactive objects too, which matters
        // because the earlier panels were created inactive. A component that does not exist under
        // the canvas yet comes back as null.
        p.levelsMap = canvas.GetComponentInChildren<LevelsMap>(true);
        p.buylivesPanel = canvas.GetComponentInChildren<BuyLivesPanel>(true);
        p.levelSelectedPopup = canvas.GetComponentInChildren<LevelSelectedPopup>(true);
        p.coinContainer = Kit.Ui("coinContainer", t);
        p.coinTx = Kit.Text("shopCoinTx", p.coinContainer.transform);
        p.coinParticle = Kit.Ui("coinParticle", t, false);
        p.loadingIcon = Kit.Text("loadingIcon", t, "Loading...").gameObject;
        p.content = Kit.Ui("content", t);
        var c = p.content.transform;
        // There are six coin offers, and each passes its index i to BuyBtnClick. Offers 3..5 are
        // also stored in hidenItemArr at slots 0..2 (i - 3).
        p.priceTxArr = new Text[6];
        p.numberTxArr = new Text[6];
        p.hidenItemArr = new GameObject[3];
        for (int i = 0; i < 6; i++)
        {
            var item = Kit.Button("BuyCoinBtn" + i, c, p, "BuyBtnClick", i).transform;
            p.numberTxArr[i] = Kit.Text("numberTx" + i, item);
            p.priceTxArr[i] = Kit.Text("priceTx" + i, item);
            if (i >= 3) p.hidenItemArr[i - 3] = item.gameObject;
        }
        p.moreOfferBtnContainer = Kit.Ui("moreOfferBtnContainer", c);
        Kit.Button("MoreOfferBtn", p.moreOfferBtnContainer.transform, p, "MoreOfferBtnClick");
        p.wechatShareItem = Kit.Ui("wechatShareItem", c, false);
        p.shareGetCoinTx = Kit.Text("shareGetCoinTx", p.wechatShareItem.transform);
        Kit.Button("WechatShareBtn", p.wechatShareItem.transform, p, "WechatShareBtnClick");
        // The close button first calls closeBtnClick and then deactivates the shop.
        var close = Kit.Button("CoinShopCloseBtn", t, p, "closeBtnClick");
        close.onClick.AddPersistentListener(p.gameObject, "SetActive", false);
        p.purchaseResultPanel = ConnectPanel(t);
        return Kit.Fill(p);
    }

    public static BoosterShop BoosterShopPanel(Transform canvas)
    {
        var p = Kit.Add<BoosterShop>("BoosterShop", canvas, false);
        var t = p.transform;
        // The coin shop is found the same way as above, so CoinShop must have run on this canvas
        // before this method.
        p.coinShopPanel = canvas.GetComponentInChildren<BuyCoinShopPanel>(true);
        p.itemNameTx = Kit.Text("itemNameTx", t);
        p.itemDesTx = Kit.Text("itemDesTx", t);
        // The array holds a single image, so boosterSPArr has one entry.
        p.boosterSPArr = new[] { Kit.Image("boosterImg", t) };
        // Each of the three offers keeps its texts in one ArrayText: data[0] is the amount,
        // data[1] the percent and data[2] the coin price. Offer i calls BuyBooster(i).
        p.ietmDataArr = new ArrayText[3];
        for (int i = 0; i < 3; i++)
        {
            var item = Kit.Button("BuyBoosterBtn" + i, t, p, "BuyBooster", i).transform;
            p.ietmDataArr[i] = new ArrayText { data = new[] { Kit.Text("amountTx" + i, item), Kit.Text("percentTx" + i, item), Kit.Text("coinTx" + i, item) } };
        }
        p.coinExploreEffect = Kit.Ui("coinExploreEffect", t, false);
        Kit.Button("BoosterShopCloseBtn", t, p.gameObject, "SetActive", false);
        return Kit.Fill(p);
    }

    /// <summary>
    /// Finds a child named "Dim" under the canvas, or creates an inactive one if there is none. The
    /// first panel to call this creates the dim, and later panels reuse it.
    /// </summary>
    static GameObject PanelDim(Transform canvas)
    {
        var dim = canvas.Find("Dim");
        return dim != null ? dim.gameObject : Kit.Ui("Dim", canvas, false);
    }
}
