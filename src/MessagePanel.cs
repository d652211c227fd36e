/*
 * Builds one UI cell per entry in Helper.GD().messageList each time the panel is enabled. The
 * prefab is chosen by the entry's "summary" value, and the cell is filled from the entry's "data"
 * dictionary. Each cell gets closures that capture its entry, its messageId and the sender's
 * userId, so its button actions later call DismissMessage, DeleteMessageData or the life-sending
 * methods for that one message. Cells are kept in cellList and destroyed in OnDisable, so every
 * enable rebuilds them from the current message data. Removing a cell always takes the same path:
 * a DOTween scale to 0.2 over 0.35 seconds, then a Destroy inside nested Helper.DW callbacks.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using  DG.Tweening;

public partial class MessagePanel : MonoBehaviour
{
    public GameObject cellContainer;
    public MessageCellFriendRequest friendRequestCell;
    public MessageCellGotAGiftRequest gotGiftRequestCell;
    public MessageCellAddFriendRequest addFrinedCell;
    /// <summary>
    /// Template and flight target for the heart shown when a received life is accepted; copies are
    /// spawned beside it and moved onto its position.
    /// </summary>
    public Image heartIcon;
    /// <summary>
    /// Holds the cells from the last OnEnable; OnDisable destroys exactly these, and OnEnable
    /// replaces the list without destroying old entries, so the two must stay paired.
    /// </summary>
    public List<GameObject> cellList;
    public GameObject loadingIcon;

    void Start()
    {
    }

    public void OnEnable()
    {
        cellList = new List<GameObject>();
        // Each entry must hold "summary", "data" and "messageId" keys; a missing key makes the
        // dictionary indexer throw, and the remaining entries get no cell.
        foreach (Dictionary<string, object> dataUnit in Helper.GD().messageList)
        {
            string summaryStr = dataUnit["summary"].ToString();
            Dictionary<string, object> extraScriptData = dataUnit["data"] as Dictionary<string, object>;


            string displayName = Helper.CheckAndGetStr("displayName", extraScriptData);
            string userId = Helper.CheckAndGetStr("userId", extraScriptData);
            string idNO = Helper.CheckAndGetStr("IDNumber", extraScriptData);
            string levelNO = Helper.CheckAndGetStr("level", extraScriptData);
            string countryStr = Helper.CheckAndGetStr("country", extraScriptData);
            string totalStars = Helper.CheckAndGetStr("stars", extraScriptData);
            string avatarStr = Helper.CheckAndGetStr("AvatarId", extraScriptData);
            string messageId = dataUnit["messageId"].ToString();
            // An empty AvatarId becomes "0" so the int.Parse calls passed to Helper.AvatarProcess
            // get a number; any other non-numeric value still makes int.Parse throw.
            if (avatarStr.Length == 0)
            {
                avatarStr = "0";
            }

            Image avatarImage = null;
            // Summaries other than AcceptFriend, AddFriends and ReceiveLife match no case and
            // produce no cell.
            switch (summaryStr)
            {
                // A friend-acceptance notice: the message is dismissed as soon as the cell is
                // built, and sending a life both records the send and closes the cell.
                case "AcceptFriend":
                    MessageCellAddFriendRequest acceptFriendCell = Instantiate(addFrinedCell, cellContainer.transform);
                    avatarImage = acceptFriendCell.avatarImg;

                    // Dismissed here before any user action, unlike the other two cases, which
                    // dismiss from button callbacks.
                    Helper.GS().DismissMessage(messageId);
                    // In this case the message data is deleted only in the last step, and only if
                    // the cell's game object still compares non-null at destroy time.
                    acceptFriendCell.closeAct = () =>
                    {
                        Helper.DW(0.2f, () =>
                        {
                            if (this.gameObject != null)
                            {
                                acceptFriendCell.transform.DOScale(new Vector3(0.2f, 0.2f), 0.35f);
                                Helper.DW(0.35f, () => {
                                    if (acceptFriendCell.gameObject != null)
                                    {
                                        Destroy(acceptFriendCell.gameObject);
                                        Helper.GD().DeleteMessageData(dataUnit);
                                    }

                                });
                            }
                        });
                    };


                    // An existing send record for this userId hides the send button, so this cell
                    // can't offer a second life to the same friend.
                    if (Helper.SV().friendLifeSendRecordDic.ContainsKey(userId))
                    {
                        acceptFriendCell.sendLifeBtn.SetActive(false);
                    }

                    acceptFriendCell.sendLifeAct = () =>
                    {
                        // Closing first starts the shrink-and-destroy sequence; the tick and the
                        // hidden button show while the cell shrinks.
                        acceptFriendCell.closeAct();
                        acceptFriendCell.tick.SetActive(true);
                        acceptFriendCell.sendLifeBtn.SetActive(false);
                        Helper.GD().SendLifeToFriend(userId);
                    };

                    Helper.AvatarProcess(acceptFriendCell.avatarImg, extraScriptData, int.Parse(avatarStr));


                    acceptFriendCell.gameObject.SetActive(true);
                    // The description is formatted inside a Helper.DW callback rather than inline;
                    // string.Format fills the {0} placeholder in the prefab text with the sender's
                    // display name.
                    Helper.DW(0.0f, () =>
                    {
                        acceptFriendCell.desscriptTx.text = string.Format(acceptFriendCell.desscriptTx.text, displayName);
                    });
                    cellList.Add(acceptFriendCell.gameObject);
                    break;


                // A pending friend request: accept deletes the message data only when
                // DismissMessage's callback runs, while close deletes it at once and calls
                // DismissFriend with both ids.
                case "AddFriends":
                    MessageCellFriendRequest friendRequestCellInstant = Instantiate(friendRequestCell, cellContainer.transform);

                    friendRequestCellInstant.nameTx.text = displayName;
                    friendRequestCellInstant.userId = userId;
                    friendRequestCellInstant.levelTx.text = levelNO;
                    friendRequestCellInstant.countryTx.text = Helper.ConverCountryStr(countryStr);
                    friendRequestCellInstant.totalStarsTx.text = totalStars;

                    friendRequestCellInstant.acceptAct = () =>
                    {
                        // If this callback never runs, the entry stays in messageList and the
                        // request is rebuilt on the next enable.
                        Helper.GS().DismissMessage(messageId, ()=> {
                            Helper.GD().DeleteMessageData(dataUnit);
                        });


                        Helper.DW(0.2f, () =>
                        {
                            if (this.gameObject != null)
                            {
                                friendRequestCellInstant.transform.DOScale(new Vector3(0.2f, 0.2f), 0.35f);

                                Helper.DW(0.35f, () => {
                                    if (friendRequestCellInstant.gameObject != null)
                                    {
                                        Destroy(friendRequestCellInstant.gameObject);
                                    }

                                });
                            }
                        });
                    };

                    friendRequestCellInstant.closeAct = () =>
                    {
                        // Data is deleted before DismissFriend is called, so the cell is not
                        // rebuilt on the next enable, whatever the dismiss outcome.
                        Helper.GD().DeleteMessageData(dataUnit);
                        Helper.GS().DismissFriend(messageId, userId);

                        Helper.DW(0.2f, () =>
                        {
                            if (this.gameObject != null)
                            {
                                friendRequestCellInstant.transform.DOScale(new Vector3(0.2f, 0.2f), 0.35f);

                                Helper.DW(0.35f, () => {
                                    if (friendRequestCellInstant.gameObject != null)
                                    {
                                        Destroy(friendRequestCellInstant.gameObject);
                                    }

                                });
                            }
                        });
                    };

                    Helper.AvatarProcess(friendRequestCellInstant.avatarImg, extraScriptData, int.Parse(avatarStr));

                    friendRequestCellInstant.gameObject.SetActive(true);


                    cellList.Add(friendRequestCellInstant.gameObject);
                    break;


                // A received life: accepting claims it, then either closes the cell when a life
                // was already sent to this user, or switches the cell to a send-back offer.
                case "ReceiveLife":
                    MessageCellGotAGiftRequest gotAgiftRequestCellInstant = Instantiate(gotGiftRequestCell, cellContainer.transform);
                    Helper.DW(0, () =>
                    {
                        gotAgiftRequestCellInstant.descriptTx.text = string.Format(gotAgiftRequestCellInstant.descriptTx.text, displayName);
                    });

                    Helper.AvatarProcess(gotAgiftRequestCellInstant.avatarImg, extraScriptData , int.Parse(avatarStr));
                    gotAgiftRequestCellInstant.gameObject.SetActive(true);

                    // The accept button stays hidden and the loading icon stays on until
                    // DismissMessage's callback runs, so the gift can't be accepted twice while
                    // the call is pending.
                    gotAgiftRequestCellInstant.acceptClickAct = () =>
                    {                        
                        gotAgiftRequestCellInstant.loadingIcon.SetActive(true);
                        gotAgiftRequestCellInstant.acceptBtn.SetActive(false);

                        System.Action dismissCallBack = () => {
                            // friendLifeReceiveRecordDic lets each userId add at most one life; a
                            // later gift from the same user skips the heart flight and the LifeNum
                            // increment but still updates the cell.
                            if (!Helper.SV().friendLifeReceiveRecordDic.ContainsKey(userId))
                            {
                                Helper.SV().friendLifeReceiveRecordDic[userId] = true;
                                var lifeIcon = Instantiate(heartIcon, heartIcon.transform.parent);
                                // A Canvas with overrideSorting lets the heart copy draw on the
                                // PlayPanel sorting layer at order 5, independent of its parent
                                // canvas.
                                var canvas = lifeIcon.gameObject.AddComponent<Canvas>();
                                canvas.overrideSorting = true;
                                canvas.sortingLayerName = "PlayPanel";
                                canvas.sortingOrder = 5;
                                lifeIcon.gameObject.SetActive(true);
                                // The heart starts at the accept button and tweens to the original
                                // icon's position over 0.6 seconds with an InQuad ease.
                                lifeIcon.transform.position = gotAgiftRequestCellInstant.acceptBtn.transform.position;
                                lifeIcon.transform.DOMove(heartIcon.transform.position, 0.6f).SetEase(Ease.InQuad);
                                Helper.DW(0.6f, () =>
                                {
                                    if (lifeIcon != null)
                                    {
                                        Destroy(lifeIcon.gameObject);
                                    }
                                    // LifeNum is increased in this callback even when the heart
                                    // copy is already gone.
                                    Helper.GD().LifeNum += 1;
                                });
                            }


                            gotAgiftRequestCellInstant.loadingIcon.SetActive(false);
                            // With an existing send record nothing is offered in return and the
                            // cell closes; otherwise the texts and buttons switch to the send-back
                            // layout.
                            if (Helper.SV().friendLifeSendRecordDic.ContainsKey(userId))
                            {
                                gotAgiftRequestCellInstant.tick.SetActive(true);
                                gotAgiftRequestCellInstant.closeAct();
                                Debug.Log("close");
                            }
                            else
                            {
                                Debug.Log("open");

                                gotAgiftRequestCellInstant.lifeInReturnDescriptTx.gameObject.SetActive(true);
                                Helper.DW(0.0f, () =>
                                {
                                    gotAgiftRequestCellInstant.lifeInReturnDescriptTx.text = string.Format(gotAgiftRequestCellInstant.lifeInReturnDescriptTx.text, displayName);
                                                });

                                gotAgiftRequestCellInstant.sendBackBtn.SetActive(true);
                                gotAgiftRequestCellInstant.receiveGiftTxs.SetActive(false);
                                gotAgiftRequestCellInstant.descriptTx.gameObject.SetActive(false);
                                gotAgiftRequestCellInstant.lifeInReturnTxs.SetActive(true);
                            }
                            // Runs on both branches, so the entry leaves messageList once the
                            // dismiss callback fires.
                            Helper.GD().DeleteMessageData(dataUnit);
                        };
                        Helper.GS().DismissMessage(messageId, dismissCallBack);
                    };

                    // Called by the accept callback when a send record exists, and by
                    // sendBackClickAct after a life is returned.
                    gotAgiftRequestCellInstant.closeAct = () =>
                    {
                        Helper.GD().DeleteMessageData(dataUnit);
                        Helper.GS().DismissMessage(messageId);

                        Helper.DW(0.2f, () =>
                        {
                            if (this.gameObject != null)
                            {
                                gotAgiftRequestCellInstant.gameObject.transform.DOScale(new Vector3(0.2f, 0.2f), 0.35f);

                                Helper.DW(0.35f, () => {
                                    if (gotAgiftRequestCellInstant.gameObject != null)
                                    {
                                        Destroy(gotAgiftRequestCellInstant.gameObject);
                                    }

                                });
                            }
                        });
                    };

                    gotAgiftRequestCellInstant.sendBackClickAct = () =>
                    {
                        // The tick and close steps run whatever SendLifeToFriend returns.
                        Helper.GD().SendLifeToFriend(userId);
                        gotAgiftRequestCellInstant.tick.SetActive(true);
                        gotAgiftRequestCellInstant.sendBackBtn.SetActive(false);
                        gotAgiftRequestCellInstant.closeAct();
                    };


                    cellList.Add(gotAgiftRequestCellInstant.gameObject);
                    break;
            }
        }
    }


    /// <summary>
    /// Destroys every cell made in the last OnEnable; cellList keeps the destroyed references until
    /// the next OnEnable replaces it.
    /// </summary>
    void OnDisable()
    {
        foreach (GameObject unit in cellList)
        {
            Destroy(unit);
        }
    }


    void AllAcceptBtnClick()
    {

    }
    void Update()
    {

    }


    public void MoreLifeBtnClick()
    {

    }
}
