/*
 * Each time the panel is enabled, it fetches the friend list and builds one toggle row per
 * eligible friend. A check-all toggle sets every row, and the send button joins the ticked ids
 * into one string for SendLifeToFriend. isRequestingData stops a second enable from starting
 * another fetch while one is pending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class AskPlayerLifePanel : MonoBehaviour
{
	public GameObject loadingIcon;
	public AskPlayerLifeCell friendCellPrefabs;
	public GameObject scrollContent;

	private List<AskPlayerLifeCell> friendCellList = new List<AskPlayerLifeCell>();
	bool isRequestingData = false;
	const int MAX_FRIEND_NUM = 50;

	private void OnEnable()
	{
		if (!isRequestingData)
		{
			isRequestingData = true;
			loadingIcon.SetActive(true);
			// Old rows are destroyed before the fetch; the list that holds them is replaced in
			// RefreshFriendsCell.
			foreach (var item in friendCellList)
			{
				Destroy(item.gameObject);
			}
			Helper.GS().GetFriendsList((List<Dictionary<string, object>> friendsList) =>
			{
				RefreshFriendsCell(friendsList);
				loadingIcon.SetActive(false);
				isRequestingData = false;
			});

		}



	}

	private void RefreshFriendsCell(List<Dictionary<string, object>> friendsList)
	{
		friendCellList = new List<AskPlayerLifeCell>();
		int friendNum = 0;
		foreach (var item in friendsList)
		{
			string userId = Helper.CheckAndGetStr("userId", item);
			// Friends already recorded in friendLifeSendRecordDic and the player's own id are
			// skipped. Once 50 rows exist, all further friends are skipped.
			if (!Helper.SV().friendLifeSendRecordDic.ContainsKey(userId) &&
				friendNum < MAX_FRIEND_NUM && !string.Equals(userId, Helper.SV().userID))//不是请求过生命的好友
			{
				friendNum++;
				AskPlayerLifeCell cell = Instantiate(friendCellPrefabs, scrollContent.transform);
				cell.nameTx.text = Helper.CheckAndGetStr("displayName", item);
				string avatarIdStr = Helper.CheckAndGetStr("AvatarId", item);

				if (avatarIdStr.Length == 0)
					avatarIdStr = "0";
				Helper.AvatarProcess(cell.avatarImg, item, int.Parse(avatarIdStr));
				cell.userId = userId;
				cell.gameObject.SetActive(true);
				friendCellList.Add(cell);
			}

		}
	}

	/// <summary>
	/// 选择框
	/// </summary>
	/// <param name="toggleBtn"></param>
	public void CheckAllToggleBtnClick(Toggle toggleBtn)
	{
		foreach (var item in friendCellList)
		{
			item.toggleBtn.isOn = toggleBtn.isOn;
		}
	}
	/// <summary>
	/// 发送
	/// </summary>
	public void SendBtnClick()
	{
		// Sending needs at least one row to exist; the notice shows and the panel closes even
		// with none ticked.
		if (friendCellList != null && friendCellList.Count > 0)
		{
			LocalizedString messageStr = "Request sent!";
			Helper.GD().showMessageNoticePanelCommand(messageStr);
			string userIdStr = string.Empty;

			foreach (var item in friendCellList)
			{
				if (item.toggleBtn.isOn)
				{
					// Each ticked id is prefixed by a comma, so ids "a" and "b" give ",a,b", and
					// Remove(0, 1) below turns it into "a,b"; with nothing ticked nothing is sent.
					userIdStr += "," + item.userId;
				}
			}
			if (userIdStr.Length > 0)
			{
				userIdStr = userIdStr.Remove(0, 1);
				Helper.GD().SendLifeToFriend(userIdStr);
			}
			this.gameObject.SetActive(false);
		}
	}


	// Update is called once per frame
	void Update()
	{

	}
}
