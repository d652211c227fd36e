/*
 * Holds one gift message row whose accept and send-back buttons only invoke acceptClickAct and
 * sendBackClickAct when they are set. All gift handling, and which tick, loading icon or text
 * group is shown, rests with whoever fills these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MessageCellGotAGiftRequest : MonoBehaviour
{
    //common
    public Image avatarImg;
    public Text descriptTx;

    //in return desscription
    public Text lifeInReturnDescriptTx;
    public GameObject acceptBtn;
    public GameObject sendBackBtn;
    public Action acceptClickAct;
    public Action sendBackClickAct;
    public Action closeAct;
    public GameObject tick;


    //group of gameobjects used to show different tips based on userID;
    public GameObject receiveGiftTxs;
    public GameObject lifeInReturnTxs;
    public GameObject loadingIcon;


    public void AcceptBtnClick()
    {
        if (acceptClickAct != null)
        {
            acceptClickAct();
        }
    }
    public void SendBackBtnClick()
    {
        if (sendBackClickAct != null)
        {
            sendBackClickAct();
        }
    }
}
