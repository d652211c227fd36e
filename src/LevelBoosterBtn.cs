/*
 * Shows one booster's state on a level-start button and toggles whether it is selected.
 * RefreshState runs on enable and whenever GameData raises boosterNumChangeAct, to which the
 * button is subscribed only while enabled. A negative count shows a lock, zero shows a plus sign,
 * and a positive count shows the number plus the tick when selected. A click does nothing while
 * locked, opens the buy panel at zero, and otherwise flips IsCheck.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBoosterBtn : MonoBehaviour
{
    public BoosterType bType;

    public GameObject tickIcon;
    public GameObject amout;
    public GameObject plusSign;
    public GameObject lockSign;

    private bool isCheck;

    public bool IsCheck
    {
        get => isCheck;
        // The setter also writes the choice to GameData, so the selection outlives this button.
        set
        {
            isCheck = value;
            Helper.GD().SetBoosterIsCheckByType(bType, value);
        }
    }

    private bool isLockTime;
    private bool isPlusTime;

    private void OnEnable()
    {
        RefreshState();
        Helper.GD().boosterNumChangeAct += RefreshState;
    }

    private void OnDisable()
    {
        Helper.GD().boosterNumChangeAct -= RefreshState;
    }

    private void RefreshState()
    {
        tickIcon.SetActive(false);
        amout.SetActive(false);
        plusSign.SetActive(false);
        lockSign.SetActive(false);

        var amoutNum = Helper.GD().GetBoosterNumByType(bType);

        if (amoutNum < 0)
        {
            lockSign.SetActive(true);
            isLockTime = true;
        }
        else if (amoutNum == 0)
        {
            plusSign.SetActive(true);
            isPlusTime = true;
        }
        else
        {
            // Only a positive count clears both flags, so the tick stays hidden whenever the count
            // is zero or negative.
            isLockTime = false;
            isPlusTime = false;
            amout.SetActive(true);
            amout.transform.Find("Text").GetComponent<Text>().text = amoutNum.ToString();

        }

        // The field is read back from GameData without going through the setter, so refreshing
        // does not write the value again.
        isCheck = Helper.GD().GetBoosterIsCheckByType(bType);
        if (isLockTime || isPlusTime)
        {
            tickIcon.SetActive(false);
        }
        else
        {
            tickIcon.SetActive(isCheck);
        }
    }

    private void RereshCheckState()
    {
        isCheck = Helper.GD().GetBoosterIsCheckByType(bType);
        tickIcon.SetActive(isCheck);
    }

    public void BoosterBtnClick()
    {
        var amoutNum = Helper.GD().GetBoosterNumByType(bType);

        if (amoutNum < 0)
        {
            //do nothing
        }
        else if (amoutNum == 0)
        {
            // The buy panel opens only if some code has assigned showBuyBoosterPanelCommand.
            if (Helper.GD().showBuyBoosterPanelCommand!=null)
            {
                Helper.GD().showBuyBoosterPanelCommand(bType);
            }
        }
        else
        {
            // The setter stores the new choice but does not touch tickIcon, so the tick changes
            // only on the next RefreshState.
            IsCheck = !IsCheck;
        }
    }
}
