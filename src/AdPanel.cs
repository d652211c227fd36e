/*
 * Promo panel. Its play button records the ad click, opens the store page and hides the panel. The
 * close button only hides it.
 */
using UnityEngine;

public class AdPanel : MonoBehaviour
{


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}


	public void PlayNowBtnClick()
	{
		Helper.SV().isClickAd = true;
		string marketAddress = "market://details?id=com.example.puzzlegame";
		Application.OpenURL(marketAddress);
		this.gameObject.SetActive(false);
	}

	public void CloseBtnClick()
	{
		this.gameObject.SetActive(false);
	}
}
