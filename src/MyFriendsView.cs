/*
 * Fills a scrolling list with one FriendCell per friend each time the view is enabled, asking for
 * the list through GetFriendsList and building the cells in its callback. Friends are ordered by
 * level, highest first, and numbered from 1 in that order. Each cell's closures capture its data
 * entry and userId. Sending a life swaps the button for a sent label. Removing a friend asks for
 * confirmation in the shared dialog panel, then re-ranks the later cells, slides the cell out and
 * calls DeleteFriendRequest. friendsList and friendCellList stay index-aligned, so a removal can
 * re-rank by position.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using System;
using GameSparks.Api.Responses;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Messages;

using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using Facebook.Unity;



public class MyFriendsView : MonoBehaviour
{
    public GameObject scrollContent;
    public FriendCell friendCellPrefabs;
    public List<FriendCell> friendCellList;

    /// <summary>
    /// True while a friends request is pending; an enable during that time skips the request and
    /// leaves the current cells alone.
    /// </summary>
    public bool isRequestingData = false;

    public GameObject loadingIcon;


    void OnEnable()
    {
        if (!isRequestingData)
        {
            isRequestingData = true;

            loadingIcon.SetActive(true);

            // Old cells are destroyed here, but friendCellList is only replaced when the callback
            // reaches RefreshFriendsCell.
            foreach (var unit in friendCellList)
            {
                Destroy(unit.gameObject);
            }

            Helper.GS().GetFriendsList((friendsList) =>
            {
                RefreshFriendsCell(friendsList);
                loadingIcon.SetActive(false);
                isRequestingData = false;
            });

        }
    }

    private void RefreshFriendsCell(List<Dictionary<string, object>> friendsList)
    {
        friendCellList = new List<FriendCell>();

        // The comparator compares the second argument's level to the first's, which sorts by
        // descending level. With levels 3 and 7, 7.CompareTo(3) is positive, so the level-7 friend
        // sorts first and gets rank 1. A missing or non-numeric "level" throws.
        friendsList.Sort((data2, data1) => int.Parse(data1["level"].ToString()).CompareTo(int.Parse(data2["level"].ToString())));

        int rank = 0;

        foreach (var dataUnit in friendsList)
        {
            rank++;

            FriendCell friendCell = Instantiate(friendCellPrefabs, scrollContent.transform);

            string userLocalName = Helper.CheckAndGetStr("displayName", dataUnit);

            // Names containing Helper.AvatarIDSeparator go through GetPlayerRealLocalName before
            // display.
            if (userLocalName.Contains(Helper.AvatarIDSeparator))
            {
                userLocalName = Helper.GD().GetPlayerRealLocalName(userLocalName);
            }

            friendCell.nameTx.text = userLocalName;
            friendCell.levelTx.text = Helper.CheckAndGetStr("level", dataUnit);
            friendCell.starTx.text = Helper.CheckAndGetStr("stars", dataUnit);

            string countryName = Helper.CheckAndGetStr("country", dataUnit);
            countryName = Helper.ConverCountryStr(countryName);
            friendCell.countryTx.text = countryName;

            // Kept as a string; only the exact value "1" blocks removal below.
            friendCell.isFacebook = Helper.CheckAndGetStr("isFacebook", dataUnit);
            friendCell.SetRank(rank);

            string avatarStr = Helper.CheckAndGetStr("AvatarId", dataUnit);

            if (avatarStr.Length == 0)
            {
                avatarStr = "0";
            }

            string userId = Helper.CheckAndGetStr("userId", dataUnit);
            bool isSelf = false;
            // The player's own row gets the self background and image and loses its send controls.
            if (string.Equals(userId, Helper.SV().userID))
            {
                friendCell.selfBackground.SetActive(true);
                friendCell.selfImage.SetActive(true);
                friendCell.background.SetActive(false);
                friendCell.sentTx.gameObject.SetActive(false);
                friendCell.sendLifeBtn.gameObject.SetActive(false);

                isSelf = true;
            }
            friendCell.isSelf = isSelf;


            Helper.AvatarProcess(friendCell.avatarImg, dataUnit, int.Parse(avatarStr));

            // A recorded send to this user shows the sent label instead of the button; the self
            // row is excluded because its controls are already hidden.
            if (Helper.SV().friendLifeSendRecordDic.ContainsKey(userId) && isSelf == false)
            {

                friendCell.sendLifeBtn.gameObject.SetActive(false);
                friendCell.sentTx.gameObject.SetActive(true);
            }

            friendCell.sendLifeAct = () =>
            {
                // The button changes only when SendLifeToFriend returns true; the cell is checked
                // against null because it may be destroyed before the callback runs.
                if (Helper.GD().SendLifeToFriend(userId))
                {
                    Helper.DW(0.2f, () =>
                    {
                        if (friendCell != null)
                        {
                            friendCell.sendLifeBtn.gameObject.SetActive(false);
                            friendCell.sentTx.gameObject.SetActive(true);
                        }
                    });
                }
            };

            friendCell.removeFriendAct = () =>
            {
                Debug.Log("remove 1");
                // Self rows and Facebook friends get a notice instead; for others, the dialog
                // opens only if currentDialogMessagePanel is set, otherwise the click does
                // nothing.
                if (isSelf == false)
                {
                    Debug.Log("remove 2");
                    if (string.Equals(friendCell.isFacebook, "1") == false)
                    {
                        Debug.Log("remove 3");
                        if (Helper.GD().currentDialogMessagePanel != null)
                        {
                            Debug.Log("remove 4");

                            LocalizedString alertStr1 = "Alert";
                            Helper.GD().currentDialogMessagePanel.HeadlineTx.text = alertStr1;

                            // isChinese picks hard-coded Chinese text, and any other language gets
                            // the English text; either way the headline set from the
                            // LocalizedString just above is replaced.
                            if (Helper.GD().isChinese)
                            {
                                Helper.GD().currentDialogMessagePanel.HeadlineTx.text = "警告";
                                Helper.GD().currentDialogMessagePanel.contentTx.text = "你确定想要删除" + friendCell.nameTx.text + "吗？";
                            }
                            else
                            {
                                Helper.GD().currentDialogMessagePanel.HeadlineTx.text = "Alert!";
                                Helper.GD().currentDialogMessagePanel.contentTx.text = "Are you sure you want to remove " + friendCell.nameTx.text + " from your friends list?";
                            }

                            Helper.GD().currentDialogMessagePanel.yesBtnClickAct = () => {
                                // Re-ranks by position before removal: the cell at index i held
                                // rank i+1, so SetRank(i) moves each later cell up one. Removing
                                // index 2 of five sets ranks 2, 3 and 4 on indices 2, 3 and 4; the
                                // removed cell's own new rank leaves with it as it slides out.
                                int selectIndex = friendsList.IndexOf(dataUnit);

                                for (int i = selectIndex, scope = friendsList.Count; i < scope; i++)
                                {
                                    friendCellList[i].SetRank(i);
                                }
                                friendsList.Remove(dataUnit);

                                // Slides the row's container to local x −1320 over 0.3 seconds;
                                // the Destroy is placed in a Helper.DW callback given 0.31.
                                friendCell.cellContainer.transform.DOLocalMoveX(-1320, 0.3f);
                                Helper.DW(0.31f, () => {
                                    if (friendCell != null)
                                    {
                                        Destroy(friendCell.gameObject);
                                    }
                                });


                                // friendCellList loses the cell after friendsList loses its entry,
                                // so both lists stay aligned for the next removal.
                                Helper.GS().DeleteFriendRequest(userId);
                                friendCellList.Remove(friendCell);
                            };
                            Helper.GD().currentDialogMessagePanel.yesBtn.SetActive(true);
                            Helper.GD().currentDialogMessagePanel.noBtn.SetActive(true);

                            Helper.GD().currentDialogMessagePanel.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        LocalizedString alertStr2 = "You can't remove Facebook friend";
                        Helper.GD().showMessageNoticePanelCommand(alertStr2);
                    }
                }
                else
                {
                    Helper.GD().showMessageNoticePanelCommand("You can't remove yourself");

                }
            };

            friendCell.gameObject.SetActive(true);
            friendCellList.Add(friendCell);
        }


    }

    void OnDisable()
    {
        // Resets the scroll content's local y to 785.5 while keeping x, so the list starts from
        // that position on the next enable.
        scrollContent.transform.localPosition = new Vector3(scrollContent.transform.localPosition.x, 785.5f);
    }

    void Start()
    {
    }
}
