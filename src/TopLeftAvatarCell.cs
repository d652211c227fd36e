/*
 * Shows the player's avatar sprite in a corner and opens or closes the total-level rank panel from
 * its buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using Facebook.Unity;

public class TopLeftAvatarCell : MonoBehaviour
{
	public Image avatarImg;
	public GameObject totalLevelRankPanel;

	void Start()
	{
		RefreshAvatarSp();
	}

	public void RefreshAvatarSp()
	{
		SetAvatarSP(Helper.GD().GetAvatarSprite(Helper.SV().avatarID));
	}

	void SetAvatarSP(Sprite sp)
	{
		// Unity's null check skips a destroyed cell, and a null sprite keeps the current image.
		if (this != null && enabled && sp != null)
		{
			avatarImg.sprite = sp;
		}
	}

	public void AvatarBtnClick()
	{
		totalLevelRankPanel.SetActive(true);
	}

	public void AvatarCloseBtnClick()
	{
		totalLevelRankPanel.SetActive(false);
	}
}
