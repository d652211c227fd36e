/*
 * Holds the widgets of one suggested-friend row; SuggestView fills them and reads ToggleButton and
 * userId.
 */
using Ricimi;

using UnityEngine;
using UnityEngine.UI;


public class SuggestFriendCell : MonoBehaviour {
	public Text nameTx;
	public Text countryTx;
	public Text starTx;
	public Text levelTx;
	public Text requestSentTx;

	public Image avatarImg;
	public Toggle ToggleButton;
	[HideInInspector]
	public string userId;
}
