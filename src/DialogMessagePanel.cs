/*
 * Each of the dialog's three button handlers hides the panel before it invokes its optional
 * callback, so that callback can reopen or reuse the panel; a callback that was never set is
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DialogMessagePanel : MonoBehaviour {
	public Text contentTx;
	public Text HeadlineTx;
	public GameObject yesBtn;
	public GameObject noBtn;
	public Action yesBtnClickAct;
	public Action noBtnClickAct;
	public Action closeBtnClickAct;
	void Start()
	{
		
	}
	void Update(){

	}

	public void YesBtnClick(){
		gameObject.SetActive (false);
		if (yesBtnClickAct != null) {
			yesBtnClickAct ();
		}
	}
	public void NoBtnClick(){
		gameObject.SetActive (false);
		if (noBtnClickAct != null) {
			noBtnClickAct ();
		}
	}

	public void CloseBtnClick(){
		gameObject.SetActive (false);
		if (closeBtnClickAct != null) {
			closeBtnClickAct ();
		}
	}
}
