/*
 * One selectable friend row in the ask-for-lives list. Toggling swaps the background between the
 * selected and normal sprites, and the panel reads userId and toggleBtn.
 */
using UnityEngine;
using UnityEngine.UI;

public class AskPlayerLifeCell : MonoBehaviour
{
	public Text nameTx;
	public Image avatarImg;
	public Sprite normalBgSp;
	public Sprite selectedBgSp;
	public Image bg;

	[HideInInspector]
	public string userId;

	public Toggle toggleBtn;
	// Use this for initialization
	void Start()
	{

	}

	public void OnToggleBtnClick(Toggle toggleBtn)
	{
		if (toggleBtn.isOn)
		{
			bg.sprite = selectedBgSp;
		}
		else
		{
			bg.sprite = normalBgSp;
		}
	}
}
