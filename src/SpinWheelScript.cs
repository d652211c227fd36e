/*
 * Drives a daily prize wheel. A spin picks one of eight slots at random, rotates the wheel along
 * AnimationCurve to that slot's angle plus a full turn, then shows and grants the matching
 * booster. SpinBtnClick starts DoSpin only when no spin is running. The result hides the tip
 * texts, shows the prize panel and clears isSpinWheelEnable, and ClaimPrizeBtnClick later closes
 * the prize view. OnEnable uses that same flag to decide whether the spin button appears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class SpinWheelScript : MonoBehaviour
{
    public AnimationCurve AnimationCurve;
    public GameObject claimPrizeBtn;
    public GameObject spinBtn;
    public GameObject prizeItem;
    public Text prizeName;
    public Image prizeImage;
    public Text tipTx;
    public Text spinWheelTx;
    public GameObject closeBtn;
    public GameObject spinWheelObj;
    public GameObject Bg;
    public GameObject starEffect;

    /// <summary>
    /// True while DoSpin runs; blocks a second spin.
    /// </summary>
    bool m_spinning;
    private bool isClaimPrize;
    public void SpinBtnClick(GameObject btn)
    {
        if (!m_spinning)
        {
            tipTx.gameObject.SetActive(true);
            spinWheelTx.gameObject.SetActive(true);

            btn.SetActive(false);
            closeBtn.SetActive(false);
            this.starEffect.SetActive(false);
            StartCoroutine(DoSpin());
        }
    }

    IEnumerator DoSpin()
    {
        m_spinning = true;
        float timer = 0.0f;
        float startAngle = this.transform.eulerAngles.z;
       // Range with int bounds excludes the upper bound, so the index is 0 to 7, one per slot.
       // Each case gives the slot's wheel angle and its index into the booster sprite and name
       // arrays.
       int getItemIndex = UnityEngine.Random.Range(0, 8);
        float itemAngle = 0;
        int boosterDataIndex = -1;
        switch(getItemIndex)
        {
            case 0:
                itemAngle = 0;
                boosterDataIndex = 6;
                break;
            case 1:
                itemAngle = 45;
                boosterDataIndex = 0;
                break;
            case 2:
                itemAngle = 92;
                boosterDataIndex = 2;
                break;
            case 3:
                itemAngle = 133.5f;
                boosterDataIndex = 7;
                break;
            case 4:
                itemAngle = 178;
                boosterDataIndex = 1;
                break;
            case 5:
                itemAngle = 221;
                boosterDataIndex = 5;
                break;
            case 6:
                itemAngle = 265;
                boosterDataIndex = 4;
                break;
            case 7:
                itemAngle = 312;
                boosterDataIndex = 3;
                break;
        }

        Helper.GD().audioSourcePlayer.PlayWithName("spin");

        // The wheel travels a full turn plus the distance to the slot from where it stands.
        // Starting at 0 with slot 2 (92°), maxAngle is 452 and time is 452/135 ≈ 3.35 s. Starting
        // at 312 with slot 0, it turns 48° in about 0.36 s.
        float maxAngle = (itemAngle + 360) - startAngle;
        float time = maxAngle / 135f;
        float lastSoundAngel = 0;
        while (timer < time)
        {
            // timer/time runs from 0 to 1, so the curve maps elapsed fraction to fraction of the
            // total rotation. The tick sound plays each time progress passes 30° beyond the last
            // tick.
            float angle = AnimationCurve.Evaluate(timer / time) * maxAngle;
            float newAngels = angle + startAngle;
            this.transform.eulerAngles = new Vector3(0f, 0f, newAngels);
            if (angle - lastSoundAngel > 30)
            {
                lastSoundAngel = angle;
                Helper.GD().audioSourcePlayer.PlayWithName("spin");
            }
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact target, since the last loop frame stops short of timer reaching time.
        this.transform.eulerAngles = new Vector3(0, 0, maxAngle + startAngle);
        spinWheelTx.gameObject.SetActive(false);
        tipTx.gameObject.SetActive(false);

        starEffect.gameObject.SetActive(true);
        Bg.SetActive(true);
        prizeItem.SetActive(true);
        claimPrizeBtn.SetActive(true);




        Sprite getItemSp = null;
        string getItemName = string.Empty;
        if(boosterDataIndex != -1)
        {
            getItemSp = Helper.GD().boosterSpArr[boosterDataIndex];
            LocalizedString locStr = Helper.GD().boosterNameStrArr[boosterDataIndex];
            getItemName = locStr;
            // The booster index doubles as the BoosterType value.
            BoosterType boosterType = (BoosterType)boosterDataIndex;
            var boosterCount = Helper.GD().GetBoosterNumByType(boosterType);
            // A negative stored count is raised to 0 before adding one, so -1 becomes 1 and the
            // prize yields at least one booster.
            if (boosterCount <= -1)
            {
                Helper.GD().SetBoosterNumByType(boosterType, 0);
            }
            Helper.GD().SetBoosterNumByType(boosterType, (Helper.GD().GetBoosterNumByType(boosterType) + 1));
        }

        prizeName.text = getItemName;
        prizeImage.sprite = getItemSp;
        prizeImage.SetNativeSize();
        prizeImage.transform.localScale = new Vector2(165, 165);

        // Marks the daily spin as used; OnEnable reads this flag to hide the spin button.
        Helper.GD().isSpinWheelEnable = false;

        Helper.GD().audioSourcePlayer.PlayWithName("spinReward");
        m_spinning = false;
    }

    public void OnDisable()
    {
        this.starEffect.SetActive(false);
    }

    public void OnEnable()
    {
        Helper.GD().audioSourcePlayer.PlayWithName("SpinWheelEnter");
        // The callback shows the spin button and the daily-spin tip while isSpinWheelEnable is
        // set; otherwise it hides the button and shows the come-back-later tip.
        Helper.DW(0, () => {
            if (Helper.GD().isSpinWheelEnable)
            {
                spinBtn.SetActive(true);
                LocalizedString spinTipStr = "You daily free spin for a chance to win a special bonus.";
                tipTx.text = spinTipStr;
            }
            else
            {
                spinBtn.SetActive(false);
                LocalizedString spinTipStr = "Come back later for another spin!";
                tipTx.text = spinTipStr;
            }
        });
    }

    /// <summary>
    /// Only returns the panel to its idle look and records the analytics event; the booster was
    /// already added when the spin ended.
    /// </summary>
    public void ClaimPrizeBtnClick()
    {
        this.Bg.SetActive(false);
        claimPrizeBtn.SetActive(false);
        closeBtn.SetActive(true);
        spinWheelTx.gameObject.SetActive(true);
        LocalizedString spinTipStr = "Come back later for another spin!";
        tipTx.text = spinTipStr;
        tipTx.fontSize = 60;
        tipTx.gameObject.SetActive(true);
        prizeItem.SetActive(false);
        isClaimPrize = true;
        UnityEngine.Analytics.Experimental.AnalyticsEvent.Custom("ClaimSpinWheelPrize", null);
    }
}
