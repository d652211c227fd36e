/*
 * Looks up another player by numeric ID, shows the found profile, sends a friend request, and
 * copies the player's own ID to the clipboard. A search can start in Start when an ID came from
 * the clipboard, from the search button, or when the input changes between empty and filled. Every
 * path goes through SearchUser, whose server callback SearchResult fills the result frame and
 * stores the found user id. AddFriendBtnClick uses that stored id, so it does nothing until a
 * search has found someone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class AddFriendView : MonoBehaviour
{
	public InputField idNumberInputField;
	public Text myIdNumberTx;
	public SearchResultFrame searchResultFrame;
	public GameObject myIdNumberFrame;

	private int searchSwitchIndex;//0 :my number 1:search result

	private string searchResultUserId;


	// Use this for initialization
	void Start()
	{
		myIdNumberTx.text = Helper.SV().userIdNumber.ToString();
		if (Helper.GD().isAddFriendFromClipBoard)//是剪贴板添加好友
		{
			idNumberInputField.text = Helper.GD().AddFriendFromClipBoardUserNumber.ToString();
			SearchUser();
			// The flag is cleared after the search is sent, so the clipboard search is not
			// repeated the next time the view starts.
			Helper.GD().isAddFriendFromClipBoard = false;
		}
	}

	/// <summary>
	/// 搜索
	/// </summary>
	public void SearchBtnClick()
	{
		SearchUser();
	}


	void SearchResult(List<object> result)
	{
		if (result.Count > 0)
		{
			// Only the first entry of the result list is shown.
			Dictionary<string, object> item1 = result[0] as Dictionary<string, object>;
			searchResultFrame.nameTx.text = Helper.CheckAndGetStr("displayName", item1);
			string levelStr = Helper.CheckAndGetStr("level", item1);

			searchResultFrame.levelTx.text = levelStr;
			string countryStr = Helper.CheckAndGetStr("country", item1);
			searchResultFrame.countryTx.text = Helper.ConverCountryStr(countryStr);

			string starStr = string.Empty;
			starStr = Helper.CheckAndGetStr("stars", item1);
			// PadLeft makes the star count at least two digits: "7" becomes "07" and "123" is
			// unchanged.
			starStr = starStr.PadLeft(2, '0');
			searchResultFrame.totalStarsTx.text = starStr;
			string avatarIdStr = Helper.CheckAndGetStr("AvatarId", item1);

			// An empty avatar id falls back to "0" before it is parsed.
			if (avatarIdStr.Length == 0)
				avatarIdStr = "0";

			int avatarId = int.Parse(avatarIdStr);


			Helper.AvatarProcess(searchResultFrame.avatarImg, item1, avatarId);
			searchResultUserId = Helper.CheckAndGetStr("userId", item1);

			myIdNumberFrame.gameObject.SetActive(false);
			// The scales are reset to 1 because a previous add shrank the frame to 0.1.
			searchResultFrame.transform.localScale = new Vector3(1f, 1f, 1f);
			searchResultFrame.addFriendBtn.SetActive(true);
			searchResultFrame.tick.SetActive(false);
			searchResultFrame.addFriendBtn.transform.localScale = new Vector3(1f, 1f, 1f);
			searchResultFrame.gameObject.SetActive(true);

		}
		else
		{
			Debug.Log("Player Not Found");
			LocalizedString messageStr = "Player Not Found!";
			Helper.GD().showMessageNoticePanelCommand(messageStr);
		}
	}

	/// <summary>
	/// 添加好友
	/// </summary>
	public void AddFriendBtnClick()
	{
		if (searchResultUserId != null)
		{
			// Comparing with the player's own userID stops a request being sent to oneself.
			if (!string.Equals(searchResultUserId, Helper.SV().userID))
			{
				Helper.GS().AddFriendRequst(searchResultUserId);
				searchResultFrame.addFriendBtn.SetActive(false);
				searchResultFrame.tick.SetActive(true);
				// The frame shrinks at 0.25s over 0.35s, and at 0.6s the ID frame returns. The
				// this != null checks skip the work if the view was destroyed before the delay
				// ended.
				Helper.DW(0.25f, () =>
				{
					if (this != null)
					{
						searchResultFrame.transform.DOScale(new Vector3(0.1f, 0.1f), 0.35f);
					}
				});

				Helper.DW(0.6f, () =>
				{
					if (this != null)
					{
						LocalizedString messageStr = "Friend request sent!";
						Helper.GD().showMessageNoticePanelCommand(messageStr);
						myIdNumberFrame.gameObject.SetActive(true);
						searchResultFrame.gameObject.SetActive(false);
					}

				});


			}
			else
			{
				LocalizedString messageStr = "You can't add self as friend";
				Helper.GD().showMessageNoticePanelCommand(messageStr);
			}
		}

	}

	private void SearchUser()
	{
		int idNumber = 0;


		// Empty, non-numeric or out-of-range input sends no search and shows no message.
		if (int.TryParse(idNumberInputField.text, out idNumber))
		{
			Debug.Log(idNumber);
			Helper.GS().SearchUserByIdNumber(idNumber, SearchResult);
		}

	}

	/// <summary>
	/// 改变了数量就搜索
	/// </summary>
	public void NumberIdInputTxOnEndEdit()
	{
		int newSwitchIndex = 0;
		if (idNumberInputField.text.Length == 0)
		{
			newSwitchIndex = 0;
		}
		else
		{
			newSwitchIndex = 1;
		}

		// Only a change between empty (0) and non-empty (1) acts here, so editing one number into
		// another number does not search again.
		if (newSwitchIndex != searchSwitchIndex)
		{
			searchSwitchIndex = newSwitchIndex;
			switch (searchSwitchIndex)
			{
				case 0://my number
					myIdNumberFrame.gameObject.SetActive(true);
					searchResultFrame.gameObject.SetActive(false);
					break;
				case 1://search result
					SearchUser();
					break;
			}
		}
	}

	/// <summary>
	/// 复制自己的数字Id
	/// </summary>
	public void CopyMyIdNumberBtnClick()
	{
		string sendStr = string.Empty;
		if (!Helper.GD().isChinese)
		{

			// The shared text is the language's prefix, the player's own number and the app name,
			// in English or Chinese depending on isChinese.
			sendStr = Helper.MyIdNumberIsStrEn() + Helper.SV().userIdNumber + ", you can add me by copy this text and open " + Helper.GetAppName();
		}
		else
		{
			sendStr = Helper.MyIdNumberIsStrCn() + Helper.SV().userIdNumber + "，复制这条消息，打开【" + Helper.GetAppName() + "】就能添加我为好友。";
		}


		UniClipboard.SetText(sendStr);
		LocalizedString messageStr = "Copied!";
		Helper.GD().showMessageNoticePanelCommand(messageStr);
	}
}
