/*
 * Shows one booster's count and lock state and keeps both in step with the data. Start hands
 * RefreshState, together with a check on Helper.UC(), to Helper.DE, and subscribes RefreshState to
 * boosterNumChangeAct. OnDestroy removes that same subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterBtn : MonoBehaviour 
{
    public BoosterType boosterType;

    public Image itemImg;
    public Text itemNumTx;
    public GameObject amount;

    public GameObject NumSign;
    public GameObject plusSign;

    public GameObject itemLock;
    public GameObject itemUnlock;

    public bool isLock;

    public bool isUsing;

    void Start()
    {
        Helper.DE(() =>
        {
            return Helper.UC() != null;
        }, RefreshState);

        Helper.GD().boosterNumChangeAct += RefreshState;
    }

    void OnDestroy()
    {
        Helper.GD().boosterNumChangeAct -= RefreshState;
    }

    private void RefreshState()
    {        
        int boosterNum = Helper.GD().GetBoosterNumByType(boosterType);

        itemNumTx.text = boosterNum.ToString();

        // A count of -1 marks the booster locked. Other negative values update only the text.
        if (boosterNum == -1)
        {
            isLock = true;
            itemLock.SetActive(true);
            itemUnlock.SetActive(false);
        }
        else if (boosterNum >= 0)
        {
            isLock = false;
            itemLock.SetActive(false);
            itemUnlock.SetActive(true);
            // Zero swaps the count for the plus sign and hides the amount badge.
            if (boosterNum == 0)
            {
                plusSign.SetActive(true);
                itemNumTx.gameObject.SetActive(false);

                amount.SetActive(false);
                NumSign.SetActive(false);
            }
            else
            {
                plusSign.SetActive(false);

                NumSign.SetActive(true);
                amount.SetActive(true);
                itemNumTx.gameObject.SetActive(true);
                itemNumTx.text = boosterNum.ToString();
            }
        }
    }
}
