/*
 * Builds a scroll list of suggested friends each time the view is enabled and sends friend
 * requests for the ticked rows. OnEnable destroys the old rows and asks for the list. Its callback
 * adds one SuggestFriendCell per entry, skipping the player's own id, then clears isRequestingData
 * and hides the spinner. The check-all toggle and the add button both walk suggestCellList.
 */
using Ricimi;

using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;

using GameSparks.Core;
using System.Linq;

public class SuggestView : MonoBehaviour
{

	public SuggestFriendCell suggestCellPrefabs;

	private List<SuggestFriendCell> suggestCellList;

	public GameObject scrollViewContainer;
	public Toggle checkAllToggle;

	public GameObject loadingIcon;

	private bool isRequestingData = false;

	void OnEnable()
	{
		// While a request is pending, enabling again starts no second request, and the rows keep
		// being built.
		if (!isRequestingData)
		{
			if (suggestCellList != null)
			{
				foreach(var cell in suggestCellList)
				{
					Destroy(cell.gameObject);
				}
			}

			isRequestingData = true;
			loadingIcon.SetActive(true);
			suggestCellList = new List<SuggestFriendCell>();
			Action<List<object>> func = (dataList) =>
			{
				foreach(Dictionary<string, object> data in dataList)
				{
					string userId = Helper.CheckAndGetStr("userId", data);

					// Skips the player's own id so no row offers a request to oneself.
					if (!string.Equals(userId, Helper.SV().userID))
					{

						SuggestFriendCell cell = Instantiate(suggestCellPrefabs, scrollViewContainer.transform);
						cell.userId = userId;

						string displayName = Helper.CheckAndGetStr("displayName", data);
						string avatarIdStr = "0";
						string showName = displayName;
						// A name holding AvatarIDSeparator carries both a display name and an
						// avatar id, which are split apart here.
						if (displayName.Contains(Helper.AvatarIDSeparator))
						{
							showName = Helper.GD().GetPlayerRealLocalName(displayName);
							avatarIdStr = Helper.GD().GetPlayerRealLocalAvatarID(displayName);
						}
						cell.nameTx.text = showName;
						cell.levelTx.text = Helper.CheckAndGetStr("level", data);
						cell.starTx.text = Helper.CheckAndGetStr("stars", data);

						string country = Helper.CheckAndGetStr("country", data);
						country = Helper.ConverCountryStr(country);
						

						cell.countryTx.text = country;

						string avatarID = Helper.CheckAndGetStr("AvatarId", data);
						// The name's avatar id (or "0") only stands in for a missing server AvatarId.
						if (avatarID.Length == 0)
						{
							avatarID = avatarIdStr;
						}

						Helper.AvatarProcess(cell.avatarImg, data, int.Parse(avatarID));

						cell.gameObject.SetActive(true);

						suggestCellList.Add(cell);
					}
				}
				isRequestingData = false;
				loadingIcon.SetActive(false);
			};

			Helper.GS().GetSuggestFriendsList(func);
		}
	}

	public void OnCheckAllToggleValueChange()
	{
		foreach(var cell in suggestCellList)
		{
			cell.ToggleButton.isOn = checkAllToggle.isOn;
		}
	}

	public void AddFriendsBtnClick()
	{
		//发送请求
		if (suggestCellList != null && suggestCellList.Count > 0)
		{

			LocalizedString noticeText = "Friend request sent!";
			Helper.GD().showMessageNoticePanelCommand(noticeText);
			string userIdsStr = string.Empty;
			foreach(var cell in suggestCellList)
			{
				if (cell.ToggleButton.isOn && cell.ToggleButton.gameObject.activeSelf)
				{
					string userId = cell.userId;
					// Each ticked id is added with a leading comma; for ids 7 and 9 this gives
					// ",7,9", and Remove(0, 1) below turns it into "7,9".
					userIdsStr += "," + userId; 
					// Rows already sent show the sent label and lose their toggle; the hidden
					// toggle stays on (check-all sets it too), so the test above leaves them out.
					cell.requestSentTx.gameObject.SetActive(true);
					cell.ToggleButton.gameObject.SetActive(false);
				}
			}
			if (userIdsStr.Length > 0)
			{
				userIdsStr = userIdsStr.Remove(0, 1);
				Helper.GS().AddFriendRequst(userIdsStr);
			}

		}
	}

	void OnDisable()
	{

	}
}
