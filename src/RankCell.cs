/*
 * Fills one leaderboard row: name, level, country, avatar and rank badge. When the row's userID
 * equals Helper.SV().userID, the highlighted background replaces the normal one, and if Facebook
 * is not logged in the local name is used instead. The avatar first comes from avatarId. It is
 * then replaced by a Facebook picture when fbid is set, otherwise by a WeChat image when wechatImg
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using System.Globalization;

public class RankCell : MonoBehaviour
{
    public Image avatar;
    public Image bg;
    public GameObject badgeNormal;
    public Text nameTx;
    public Text LevelTx;
    public Text LocationTx;
    public GameObject[] badgeSpArr;
    public Image selfBg;
    public Font youyuanFont;
    public Font defaultFont;

    public void InitCell(string playerName, string lvNum, string location, string fbid, string userID, int rank, string wechatImg, int avatarId = 0)
    {
        if (string.Equals(userID, Helper.SV().userID))
        {
            if (!FB.IsLoggedIn)
            {
                playerName = Helper.SV().playLocalName;
                // Clearing fbid means the avatar lookup below skips Facebook for this row.
                fbid = string.Empty;
                Debug.Log("FB is not loggin");
            }
            else
            {
                Debug.Log("FB is loggin");
                bg.gameObject.SetActive(false);
                selfBg.gameObject.SetActive(true);
            }

            bg.gameObject.SetActive(false);
            selfBg.gameObject.SetActive(true);
        }

        var tmpName = playerName;

        // Names containing AvatarIDSeparator are replaced with the result of
        // GetPlayerRealLocalName before display.
        if (tmpName.Contains(Helper.AvatarIDSeparator))
        {
            tmpName = Helper.GD().GetPlayerRealLocalName(tmpName);
        }

        nameTx.text = tmpName;
        LevelTx.text = lvNum;

        // RegionInfo turns a region code into its English name, for example "FR" into "France".
        // Codes it does not accept throw, and the empty catch then keeps the raw string for
        // display.
        try
        {
            RegionInfo info = new RegionInfo(location);
            location = info.EnglishName;
        }
        catch
        {
        }

        LocationTx.text = location;
        // Sets the built-in sprite first, so the row has an avatar while a remote picture loads or
        // when none is available.
        avatar.sprite = Helper.GD().GetAvatarSprite(avatarId);

        if (!string.Equals(fbid, string.Empty))
        {
            Helper.GS().GetFacebookAvatarSPByFID(sp =>
            {
                // The row may be destroyed before the download returns, for example when RankPanel
                // clears its children. Unity's null comparison on this catches that case.
                if (this != null && sp != null && avatar != null)
                {
                    avatar.sprite = sp;
                }
            }, fbid);
        }
        else if (!string.Equals(wechatImg, string.Empty))
        {
            Helper.SM().GetWechatAvatarSP(sp =>
            {
                if (this != null && sp != null && avatar != null)
                {
                    avatar.sprite = sp;
                }
            }, wechatImg);
        }

        // Ranks 1 to 3 use their own badges, badgeSpArr[0] to [2]; all other values use
        // badgeSpArr[3]. For example, rank 7 activates badgeSpArr[3] and writes "7" into its
        // "rankTx" child.
        GameObject badgeToOpen = null;
        switch (rank)
        {
            case 1:
                badgeToOpen = badgeSpArr[0];
                break;
            case 2:
                badgeToOpen = badgeSpArr[1];
                break;
            case 3:
                badgeToOpen = badgeSpArr[2];
                break;
            default:
                badgeToOpen = badgeSpArr[3];
                break;
        }

        Text txt = badgeToOpen.transform.Find("rankTx").GetComponent<Text>();

        badgeToOpen.SetActive(true);
        txt.text = rank.ToString();
    }
}
