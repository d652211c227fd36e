/*
 * Shows the player's avatar. It waits until GameData exists, then sets the stored avatar sprite.
 * If the player is logged in through Facebook or WeChat, it replaces that sprite when the remote
 * picture arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallonAvatarCell : MonoBehaviour
{
	public Image avatarImg;

	bool isAddListener;
	// Use this for initialization
	void Start()
	{
		StartCoroutine(init());
	}

	IEnumerator init()
	{
		yield return new WaitUntil(() =>
		{
			return GameData.Instance != null;
		});

		isAddListener = true;
		RefreshAvatarSp();
	}

	private void OnDestroy()
	{
		if (isAddListener)
		{
			Helper.GS().facebookLoginCompleteAct -= FacebookLoginHandler;
		}
	}

	void FacebookLoginHandler()
	{
	}

	public void RefreshAvatarSp()
	{
		SetAvatarSP(Helper.GD().GetAvatarSprite(Helper.SV().avatarID));

		if (Facebook.Unity.FB.IsLoggedIn)
		{
			Helper.GS().GetFacebookAvatarSP(SetAvatarSP);
		}
		else if (Helper.SV().isWechatLogin)
		{
			Helper.SM().GetWechatAvatarSP(SetAvatarSP, Helper.SV().wechatImgURL);
		}
	}

	void SetAvatarSP(Sprite sp)
	{
		// Null sprites, and callbacks arriving after the cell is destroyed or disabled, are
		// ignored.
		if (this != null && enabled && sp != null)
		{
			avatarImg.sprite = sp;
		}

	}
}
