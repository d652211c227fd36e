/*
 * Shows the friend gifts and requests list. Awake asks the server for the list and subscribes
 * handleMessage to the friend-gifts event; each event clears the panel, parses the argument
 * through GameMessage.ToObject and builds one cell per gift, or one "No more messages" cell when
 * there are none, then sets the content height to 67 per cell. CollectAll runs each visible cell's
 * click, and Close sends both the collect and give-back requests before hiding GiftPanel.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 面板
/// 
/// </summary>
public partial class MessagePanel : MonoBehaviour
{
    public GameObject messageCell;
    /// <summary>
    /// Kept between events and refilled by ToObject, which resets Gifts first.
    /// </summary>
    private GameMessage message;
    public Transform contentNode;
    private List<MessageData> messages;
    private List<int> giveItem;
    private List<int> askItem;
    private List<int> otherItem;
    void Awake()
    {
        giveItem = new List<int>();
        askItem = new List<int>();
        otherItem = new List<int>();
        NetMessageManager.Instance().CG_RelationRequestAndGifts();
        // Removed in OnDestroy with the same method, so a destroyed panel gets no more events.
        EventDispatcher.AddEventListener<System.Object>(EventDispatcher.S2C_Friend_Gifts_Requests, handleMessage);
    }


    void OnDestroy()
    {
        EventDispatcher.RemoveEventListener<System.Object>(EventDispatcher.S2C_Friend_Gifts_Requests, handleMessage);
    }

    void ClearMessageCell()
    {
        giveItem.Clear();
        askItem.Clear();
        otherItem.Clear();
        // DestroyImmediate rather than Destroy, so the old cells are gone before the height is
        // counted from the children at the end of handleMessage.
        Utilities.FastDestroyChildren(contentNode, 0);
    }
    void handleMessage(System.Object arg)
    {
        if (message == null)
        {

            message = new GameMessage();
        }
        message.ToObject(arg);
        ClearMessageCell();

        // This cell has no messageData, so its ClickCellButton stops at once and CollectAll leaves
        // it in place; it still counts as one 67-high row.
        if (message.Gifts == null)
        {
            GameObject cell = UIManager.Instance().PushOrCreateGO(messageCell, contentNode);
            cell.GetComponent<MessageCellMgr>().otherMessageNode.GetComponentInChildren<Text>().text = "No more messages";
        }
        else
        {
            foreach (GameMessage.Gift gift in message.Gifts)
            {
                MessageData md = new MessageData();
                md.snapshot = gift.Snapshot;
                md.entryId = gift.EntryId;
                // Names match exactly and by case: "giveFiveLife" gives SendLives and a giveItem
                // entry. Any other name leaves md.item at its default, SendLives, and adds to
                // neither list, yet a cell is still made.
                if (gift.MessageType == "giveFiveLife")
                {
                    giveItem.Add(gift.EntryId);
                    md.item = Item.SendLives;
                   
                }
                else if (gift.MessageType == "GiveTicket")
                {
                    giveItem.Add(gift.EntryId);
                    md.item = Item.SendTickets;
                }
                else if (gift.MessageType == "GiveTokens")
                {
                    giveItem.Add(gift.EntryId);
                    md.item = Item.SendTokens;
                }
                else
                {
                    if (gift.MessageType == "RequestReceive")
                    {
                        askItem.Add(gift.EntryId);
                        md.item = Item.RequestLives;
                    }

                }
                GameObject cell = UIManager.Instance().PushOrCreateGO(messageCell, contentNode);
                cell.GetComponent<MessageCellMgr>().type = messageTypeJudgment(md);
                Debug.Log("==========" + cell.GetComponent<MessageCellMgr>());
                cell.GetComponent<MessageCellMgr>().messageData = md;
                cell.GetComponent<MessageCellMgr>().panel = this;
                // The 67 here is also the row height used for the content size below.
                cell.GetComponent<RectTransform>().sizeDelta = new Vector2(355, 67);
                cell.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            }
        }

        // Example: three gifts give three cells and a height of 201; no gifts give the one message
        // cell and 67.
        contentNode.GetComponent<RectTransform>().sizeDelta = new Vector2(0,
            67 *
            contentNode.GetComponentsInChildren<MessageCellMgr>().Length);
    }

    public void CollectAll()
    {
        
        // GetComponentsInChildren skips inactive objects, so cells already hidden by a click are
        // not sent again; each cell sends its own request.
        foreach (MessageCellMgr cellMessage in contentNode.GetComponentsInChildren<MessageCellMgr>())
        {
            StartCoroutine(cellMessage.ClickCellButton());

        }
        // Set at once, while each cell is hidden now and destroyed a frame later by its coroutine.
        contentNode.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }


    public void GiveBackAll()
    {
        NetMessageManager.Instance().CG_GetRequestToGive();
    }

    /// <summary>
    /// Sends both requests whatever was clicked, then raises kSetMainUiNoti and hides every active
    /// object named GiftPanel.
    /// </summary>
    public void Close()
    {
        NetMessageManager.Instance().CG_CollectFriendGifts();//收集赠送的东西
        NetMessageManager.Instance().CG_DelegateRequest();//回礼索要的东西
        EventDispatcher.TriggerEvent(EventDispatcher.kSetMainUiNoti);
        UIManager.Instance().PopUpPanel(PanelNames.GiftPanel);
    }

    public MessageCellTpey messageTypeJudgment(MessageData md)
    {
        // Starts at the enum's zero value; SendTokens matches no branch, so a tokens gift keeps
        // it.
        MessageCellTpey t = new MessageCellTpey();
        if (md.item == Item.SendLives ||
            md.item == Item.SendTickets
            )
        {
            t = MessageCellTpey.give;
        }
        else if(md.item == Item.RequestLives)
        {
            t = MessageCellTpey.ask;
        }
        return t;
    }
}
