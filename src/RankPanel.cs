/*
 * Shows a ranking of players around the current one. Each time the panel is enabled, it asks the
 * gameSparkManager for the "TotalLevel" around-me leaderboard with a count of 10, and builds one
 * RankCell per returned entry. Disabling the panel destroys those cells and invokes
 * disableCallBak. isGetData makes sure only one non-empty response per enable produces cells.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Linq;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class RankPanel : MonoBehaviour
{
    public RankCell rankCellPrefab;
    public GameObject rankContainer;
    public Action disableCallBak;
    /// <summary>
    /// Reset on each enable and set by the first non-empty callback. Later callbacks return at
    /// once, so rows are never added twice.
    /// </summary>
    public bool isGetData;

	private void OnEnable()
	{
        isGetData = false;
        RequestAroundMeLeaderboard();
	}

    private void OnDisable()
    {
        // Destroys every child of the container, so the next enable starts from an empty list.
        foreach (Transform child in rankContainer.transform)
        {
            Destroy(child.gameObject);
        }
        
        if(disableCallBak != null) disableCallBak();
    }

    //=============== AroundMe Leaderboard==================
    void RequestAroundMeLeaderboard()
    {
        Helper.GD().gameSparkManager.GetAroundValueLeaderboardRequest("TotalLevel", 10, AroundMeLeaderBoardCallback);
    }


    public void AroundMeLeaderBoardCallback(List<object> dataList)
    {
        // An empty dataList leaves isGetData false, so a later non-empty response can still fill
        // the list.
        if(isGetData) return;
        // this != null guards against a callback arriving after the panel was destroyed; disabled
        // components are skipped too.
        if (this != null && this.enabled && dataList.Count() > 0)
        {
            isGetData = true;
            foreach (var data in dataList)
            {
                // The entry's own "rank" is the rank shown in the cell and picks its badge.
                var container = data as Dictionary<string, object>;
                // "rank", "userName", "LVNumber", "country", "externalIds" and "userId" are read
                // without a key check. A missing key throws, and int.Parse throws on a non-numeric
                // rank.
                int rank = int.Parse(container["rank"].ToString());
                string userName = container["userName"].ToString();
                string LVLNum = container["LVNumber"].ToString();
                string country = container["country"].ToString();
                string fbId = string.Empty;
                string wechatImg = string.Empty;

                if(container.ContainsKey("wechatImg"))
                {
                    wechatImg = container["wechatImg"].ToString();
                }

                // The Facebook ID comes from the "FB" entry of externalIds. Without it, fbId stays
                // empty and the cell skips the Facebook avatar.
                var externalIds = container["externalIds"] as Dictionary<string, object>;

                if (externalIds.ContainsKey("FB"))
                {
                    fbId = externalIds["FB"].ToString();
                }

                string userId = container["userId"].ToString();
                var avatarId = 0;

                // When the entry has no avatarId, it is taken from
                // GetPlayerRealLocalAvatarID(userName) and must parse as an int.
                if (container.ContainsKey("avatarId"))
                {
                    avatarId = int.Parse(container["avatarId"].ToString());
                }
                else
                {
                    avatarId = int.Parse(Helper.GD().GetPlayerRealLocalAvatarID(userName));
                }
                
                var rankCell = Instantiate(rankCellPrefab, rankContainer.transform);
                
                rankCell.InitCell(userName, LVLNum, country, fbId, userId, rank, wechatImg, avatarId);
            }
        }
    }
}
