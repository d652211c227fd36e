/*
 * Shows one of three Facebook-connection screens by toggling child objects. Setting State first
 * turns shared content off through HideAllContent, then turns on the title, description and button
 * for the new state. OnEnable assigns the stored state again, so a panel reopened after
 * CloseBtnClick redraws its last screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectFacebookPanel : MonoBehaviour {
	public GameObject loadingIcon;
	public GameObject titleConnectingTxt;
	public GameObject titleSuccessTxt;
	public GameObject titleFailedTxt;
	public GameObject descriptionConnectingTxt;
	public GameObject descriptionSuccessTxt;
	public GameObject descriptionFaildTxt;
	public GameObject okBtn;
	public GameObject closeBtn;
	ConectFacebookState state;
	public ConectFacebookState State {
		get {
			return state;
		}
		set {
			// closeBtn is not among the objects HideAllContent turns off, so only the Connecting
			// and Failed cases set its visibility.
			HideAllContent ();
			state = value;
			switch (state) {
			case ConectFacebookState.Connecting:
				titleConnectingTxt.SetActive (true);
				descriptionConnectingTxt.SetActive (true);
				loadingIcon.SetActive (true);
				closeBtn.SetActive (false);
				break;
			case ConectFacebookState.Success:
				titleSuccessTxt.SetActive (true);
				descriptionSuccessTxt.SetActive (true);
				okBtn.SetActive (true);
				break;
			case ConectFacebookState.Failed:
				Debug.Log ("fail state");
				titleFailedTxt.SetActive (true);
				descriptionFaildTxt.SetActive (true);
				closeBtn.SetActive (true);
				break;
			}
		}
	}

	void HideAllContent(){
		descriptionConnectingTxt.SetActive (false);
		descriptionSuccessTxt.SetActive (false);
		descriptionFaildTxt.SetActive (false);
		titleConnectingTxt.SetActive (false);
		titleSuccessTxt.SetActive (false);
		titleFailedTxt.SetActive (false);
		loadingIcon.SetActive (false);
		okBtn.SetActive (false);
	}

	void OnEnable(){
		State = state;
	}

	public void CloseBtnClick(){
		gameObject.SetActive (false);
	}

}
