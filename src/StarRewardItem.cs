/*
 * One star-reward entry shows a booster amount and a star cost, and lets the player claim the
 * booster once the panel's collected stars reach the cost. Init renders the locked, claimable or
 * claimed state from rewardPanel's star count and starRewardGetDic. GetBtnClick records the claim
 * under itemID, adds the boosters and re-renders.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class StarRewardItem : MonoBehaviour
{
    public Text itemAmoutTx;
    public Text starAmoutTx;
    public Text getButtonTx;
    public GameObject getButton;
    public Image itemImg;
    public Image getButtonImg;
    public Sprite getButtonLockSp;
    public int itemAmout;

    public int starAmout;
    public BoosterType itemBoosterType;
    [HideInInspector]
    public Sprite normalBtnSp;
    public Color buttonTxDisableColor;
    [HideInInspector]
    public Color buttonTxNormalColor;
    public StarRewardPanel rewardPanel;

    public int itemID;
    /// <summary>
    /// Keeps the button's starting sprite and outline colour so Init can restore them when the item
    /// becomes claimable.
    /// </summary>
    private void Start()
    {
        normalBtnSp = getButtonImg.sprite;
        buttonTxNormalColor = getButtonTx.gameObject.GetComponent<Outline>().effectColor;
    }

    private void OnEnable()
    {
        // Init is passed together with the panel's isInitComplete test, because Init reads
        // currentGetedStarNum, which the panel sets in its own OnEnable.
        Helper.DE(() => rewardPanel.isInitComplete, Init);
    }

    private void Init()
    {
        itemAmoutTx.text = "+" + itemAmout.ToString();
        starAmoutTx.text = "x" + starAmout.ToString();
        Sprite itemSp = Helper.GD().GetBoosterSpByType(itemBoosterType);
        itemImg.sprite = itemSp;
        var curStar = rewardPanel.currentGetedStarNum;
        var isGeted = Helper.SV().starRewardGetDic.ContainsKey(itemID);
        getButtonTx.text = (LocalizedString)"Get!";
        // A claimed item shows Geted! even when stars suffice, and an unclaimed item below the
        // cost shows locked. In both cases the button gets the lock sprite, stops animating and is
        // reset to scale 1.
        if (curStar < starAmout || isGeted)
        {
            if (isGeted)
            {
                getButtonTx.text = (LocalizedString)"Geted!";
            }
            else
            {
                getButtonTx.text = (LocalizedString)"locked";
            }

            getButtonTx.gameObject.GetComponent<Outline>().effectColor = buttonTxDisableColor;
            getButtonImg.sprite = getButtonLockSp;
            getButton.GetComponent<Ricimi.AnimatedButton>().enabled = false;
            getButton.GetComponent<Animator>().enabled = false;
            getButton.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            getButtonTx.gameObject.GetComponent<Outline>().effectColor = buttonTxNormalColor;
            getButtonImg.sprite = normalBtnSp;
            getButton.GetComponent<Ricimi.AnimatedButton>().enabled = true;
            getButton.GetComponent<Animator>().enabled = true;
        }
        
    }

    public void GetBtnClick()
    {
        // The itemID key blocks a second claim; the stored value itself is not read here.
        if (!Helper.SV().starRewardGetDic.ContainsKey(itemID))
        {
            Helper.SV().starRewardGetDic[itemID] = true;
            var itemCount = Helper.GD().GetBoosterNumByType(itemBoosterType);
            // A negative count is treated as 0: with -1 stored and itemAmout 3, the new count is
            // 3.
            itemCount = itemCount < 0 ? 0 : itemCount;
            Helper.GD().SetBoosterNumByType(itemBoosterType, itemCount + itemAmout);
            getButtonTx.text = (LocalizedString)"Geted";
            // Re-rendering replaces the label with Geted! and shows the button locked.
            Init();
        }
    }
}
