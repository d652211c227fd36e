/*
 * Fills in a player profile each time the panel is enabled. The name is read from the WeChat or
 * Facebook field, chosen by isWechatLogin. The star total is summed locally, and rank, level count
 * and location arrive later through LevelLeaderBoardCallback from a GameSparks leaderboard
 * request. LogOutBtnClick arms a confirmation on noticePanel; its OK callback logs out, hides this
 * panel and resets the start screen's login.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FacebookProfilePanel : MonoBehaviour {
    public Text starsTx;
    public Text lvsTx;
    public Text nameTx;
    public Text locationTx;
    public Text rankTx;
    public NoticePanel noticePanel;
    public StartUIcontroller startUIcontroller;
    public BallonAvatarCell avatar;


    private void OnEnable()
    {
        if (!Helper.SV().isWechatLogin)
        {
            nameTx.text = Helper.SV().playerFacebookName;
        }
        else {
            nameTx.text = Helper.SV().wechatName;
        }       
        Helper.GS().GetCurrentPlayerLeaderboardInfo(LevelLeaderBoardCallback);
        avatar.RefreshAvatarSp();
        int sumStarNum =0;
        // Sums stars level by level from level 1 and stops at the first level whose star data is
        // -1, so stars of 3, 2, -1 and 3 give a total of 5.
        for (int i = 1; i <= Helper.GD()._levelDataList.item.Count;i++)
        {
			var star = Helper.SV ().GetStarData (i);
			if (star != -1) {
				sumStarNum += star;
			} else {
				break;
			}
        }
        starsTx.text = sumStarNum.ToString();
    }

    public void LevelLeaderBoardCallback(GameSparks.Api.Responses.LeaderboardsEntriesResponse response)
    {
        if (!response.HasErrors)
        {
            Debug.Log("1");
            if (response.JSONData.ContainsKey("TotalLevel"))
            {
                Debug.Log("2");
                List<object> entries = response.JSONData["TotalLevel"] as List<object>;
                if (entries.Count > 0)
                {
                    // Only the first entry is read, and rank and LVNumber must parse as integers
                    // or int.Parse throws.
                    Dictionary<string, object> entry0 = entries[0] as Dictionary<string, object>;
                    int rank = int.Parse(entry0["rank"].ToString());
                    int score = int.Parse(entry0["LVNumber"].ToString());
                    string location = entry0["country"].ToString();
                    // RegionInfo turns a country code into an English name; if it rejects the
                    // value, the raw string is shown instead.
                    try
                    {
                        System.Globalization.RegionInfo regionInfo = new System.Globalization.RegionInfo(location);
                        location = regionInfo.EnglishName;
                    }
                    catch
                    {

                    }
                    locationTx.text = location;
                    lvsTx.text = score.ToString();
                    rankTx.text = rank.ToString();
                }
            }
        }
    }

    public void LogOutBtnClick()
    {
        noticePanel.okBtnClickCallback = () => {
            if (Helper.SV().isWechatLogin) {
                Helper.SM().WechatLogOut();
            }
            else
                Helper.GS().FacebookLogOut();
            gameObject.SetActive(false);
            startUIcontroller.ResetLogin();
        };
        noticePanel.gameObject.SetActive(true);

    }
}
