/*
 * Runs the start screen. Start calls Login, which waits until Helper.GD() is non-null. Init then
 * picks the title and play button by language and subscribes FacebookOrWechatLoginHandler to both
 * login-complete events. That handler is the single point where the menu is revealed. It can be
 * reached from either event, directly from Init when the account was already set up, or from a
 * 10-second fallback coroutine, and it stops that coroutine on entry. isFirstInit separates the
 * first call, which shows the menu and hides the loader, from later calls, which report the result
 * on the connect panel opened by the login buttons.
 */
using GameSparks.Core;

using Ricimi;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using Facebook.Unity;

public class StartUIcontroller : MonoBehaviour
{
	public GameObject facebookBtn;
	public GameObject wechatBtn;
	public ConnectFacebookPanel facebookConnectPanel;
	public GameObject LoadingContainer;
	public GameObject optionBtnContainer;
	public bool isFirstInit;
	public GameObject copyrightText;

	public GameObject rankClickBtn;
	public GameObject AvatarSettingBtn;
	public GameObject helpBtn;
	public GameObject rankPanel;
	public GameObject localNameChangePanel;
	public GameObject facebookprofilePanel;
	public GameObject englishGameName;
	public GameObject chineseGameName;
	public GameObject chinesePlayBtn;
	public GameObject englishPlayBtn;

	/// <summary>
	/// Set in Init to the Chinese or English play button, so Init must run before ResetLogin or the
	/// handler toggles it.
	/// </summary>
	private GameObject currentUseingPlayBtn;

	private Coroutine forceInitCompletedCoroutine;

	void Start()
	{
		Login();
	}

	void Init()
	{
		Helper.GD().PlayBGMOpen();

		// A matchWidthOrHeight of 0.9 makes the canvas scale mostly by screen height on iPad.
		if (Helper.GD().deviceType == DeviceType.Ipad)
		{
			GetComponent<CanvasScaler>().matchWidthOrHeight = 0.9f;
		}

		if (Helper.GD().isChinese)
		{
			chineseGameName.SetActive(true);
			englishGameName.SetActive(false);
			currentUseingPlayBtn = chinesePlayBtn;
		}
		else
		{
			chineseGameName.SetActive(false);
			englishGameName.SetActive(true);
			currentUseingPlayBtn = englishPlayBtn;
		}

		// Both events lead to the same handler; OnDisable removes them so they stop calling into
		// this controller.
		Helper.GS().facebookLoginCompleteAct += FacebookOrWechatLoginHandler;
		Helper.SM().wechatLoginCompleteAct += FacebookOrWechatLoginHandler;

		// Set before any handler call so the next call reveals the menu rather than updating the
		// connect panel.
		isFirstInit = true;
		// isInitAccount is set on the first pass, so any later Init skips account setup and
		// reveals the menu at once.
		if (Helper.GD().isInitAccount)
		{
			FacebookOrWechatLoginHandler();
		}
		else
		{
			Helper.GD().isInitAccount = true;
			Helper.GS().InitManager();
			Helper.SM().Init();
			Helper.GS().GetMessageListRequest();

			//一段时间后还没有得到fb或者wechat的回调就把开始按钮开启
			forceInitCompletedCoroutine = StartCoroutine(ForceInitCompleted(10f));
		}
	}
	void Login()
	{
		// Helper.GD() can still be null at Start; InitDelayWork then checks every frame until it
		// is set.
		if (Helper.GD()==null) {
			StartCoroutine (InitDelayWork ());
		} else {
			Init ();
		}
	}

	/// <summary>
	/// Hides the menu, shows the loader and sets isFirstInit, so the next handler call reveals the
	/// menu again.
	/// </summary>
	public void ResetLogin()
	{
		optionBtnContainer.SetActive(false);
		rankClickBtn.SetActive(false);
		AvatarSettingBtn.SetActive(false);
		helpBtn.SetActive(false);
		LoadingContainer.SetActive(true);
		currentUseingPlayBtn.SetActive(false);
		isFirstInit = true;
		Helper.GS().InitGameSparks();
		Helper.DE(()=> GameSparks.Core.GS.Authenticated, ()=>{
			Helper.GS().UploadTotalLevelLeaderboard(Helper.GetPlayerLevelProgress(), null);
		});
	}

	IEnumerator InitDelayWork()
	{
		yield return new WaitUntil (()=> Helper.GD () != null);
		Init ();
	}

	IEnumerator ForceInitCompleted(float delay)
	{
		yield return new WaitForSeconds(delay);
		Debug.Log("ForInitCompleted");
		FacebookOrWechatLoginHandler();
	}

	//在这里是因为wechat以及facebook的登录的回调不同，不确定一定会触发，而流程控制点又必须有且只有一个回调，
	//想到让两个回调互发，控制了执行次数的减少
	public void FacebookOrWechatLoginHandler()
	{
		// Stopping the fallback here keeps the timer from calling the handler a second time after
		// a real callback.
		if (forceInitCompletedCoroutine != null)
		{
			StopCoroutine(forceInitCompletedCoroutine);
		}

		Helper.GD().CheckClipBoardAddFriend();
		// Only one login button is offered per language: Facebook outside Chinese, WeChat in
		// Chinese, each shown only while that login is absent.
		if (!Helper.GD().isChinese)
		{
			if (FB.IsLoggedIn)
			{
				facebookBtn.SetActive(false);
			}
			else
			{
				facebookBtn.SetActive(true);
			}
		}
		else
		{
			facebookBtn.SetActive(false);
			if (Helper.SV().isWechatLogin)
			{
				wechatBtn.SetActive(false);
			}
			else
			{
				wechatBtn.SetActive(true);
			}
		}

		if (isFirstInit)
		{
			isFirstInit = false;
			optionBtnContainer.SetActive(true);
			rankClickBtn.SetActive(true);
			AvatarSettingBtn.SetActive(true);
			helpBtn.SetActive(true);
			copyrightText.SetActive(false);
			LoadingContainer.SetActive(false);
			currentUseingPlayBtn.SetActive(true);
		}
		else if (facebookConnectPanel.enabled)
		{
			// Either login counts as success, so the one panel serves both the Facebook and the
			// WeChat buttons.
			if (FB.IsLoggedIn || Helper.SV().isWechatLogin)
			{
				facebookConnectPanel.State = ConectFacebookState.Success;
			}
			else
			{
				Debug.Log("failed");
				facebookConnectPanel.State = ConectFacebookState.Failed;
			}
		}
	}

	public void PlayBtnClick()
	{
		// isJumpToGamePlay sends one press straight to level 1 in the "Level" scene and is then
		// cleared, so later presses go to "Map".
		if (!Helper.GD().isJumpToGamePlay)
		{
			Transition.LoadLevel("Map", 0.5f, Color.black);
		}
		else
		{
			Helper.GD().isJumpToGamePlay = false;
			Helper.GD().SelectedLevelNum = 1;
			Transition.LoadLevel("Level", 0.5f, Color.black);
		}
	}

	void OnDisable()
	{
		Helper.GS().facebookLoginCompleteAct -= FacebookOrWechatLoginHandler;
		Helper.SM().wechatLoginCompleteAct -= FacebookOrWechatLoginHandler;
	}

	public void FacebookBtnClick()
	{
		Helper.GD().gameSparkManager.FacebookConnect_bttn();
		// The panel starts in Connecting; the handler later sets it to Success or Failed.
		facebookConnectPanel.State = ConectFacebookState.Connecting;
		facebookConnectPanel.gameObject.SetActive(true);
	}

	public void WechatBtnClick()
	{
		Helper.SM().WechatAuth();
		facebookConnectPanel.State = ConectFacebookState.Connecting;
		facebookConnectPanel.gameObject.SetActive(true);
	}

	public void RankBtnClick()
	{
		rankPanel.SetActive(true);
	}

	public void StartSceneAvatarBtnClick()
	{
		// Logged-in players get the profile panel, the others the local name panel.
		if (FB.IsLoggedIn || Helper.SV().isWechatLogin)
		{
			facebookprofilePanel.SetActive(true);
		}
		else
		{
			localNameChangePanel.SetActive(true);
		}
	}

	public void ShareBtnClick()
	{
		GotoArtistPage();
	}
	void GotoArtistPage()
	{
		string linkUrl = "market://details?id=com.talrezo.toon";
		Application.OpenURL(linkUrl);
	}

	public void ReviewBtnClick()
	{
		string url = "market://details?id=com.talrezo.BallMatchQuest";
		Application.OpenURL(url);
	}

	public void TestBtnClick()
	{

		Helper.GS().UploadTotalLevelLeaderboard(40, null);
	}
}
