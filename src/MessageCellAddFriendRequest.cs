/*
 * Holds one add-friend message row and passes its send-life and ignore clicks to the sendLifeAct
 * and closeAct callbacks set by its owner, skipping any that are null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MessageCellAddFriendRequest : MonoBehaviour
{
    //common
    public Image avatarImg;
    public Text desscriptTx;
    public Action closeAct;
    public Action sendLifeAct;
    public GameObject sendLifeBtn;
    public GameObject tick;
    public void SendLifeBtnClick()
    {
        if (sendLifeAct != null)
        {
            sendLifeAct();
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
