/*
 * Holds one friend-request message row. Accepting sends the acceptance for userId through
 * Helper.GS(), shows the tick, hides the pressed button and then calls acceptAct. Ignoring only
 * calls closeAct. Both callbacks are skipped when null, and userId must be set before accepting.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MessageCellFriendRequest : MonoBehaviour
{
    //common
    public Image avatarImg;
    public Text nameTx;
    public Text countryTx;
    public Text totalStarsTx;
    public Text levelTx;
    public Action closeAct;
    public Action acceptAct;
    public GameObject tick;

    //unique
    public string userId;//好友的gsID;

    public void AcceptBtnClick(GameObject acceptBtn)
    {
        Helper.GS().AcceptFriendRequest(userId);
        this.tick.SetActive(true);
        acceptBtn.gameObject.SetActive(false);
        if(acceptAct != null)
        {
            acceptAct();
        }
    }

    public void IgnoreBtnClick()
    {
        Close();
    }

    void Close()
    {
        if (closeAct != null)
        {
            closeAct();
        }
    }
}
