/*
 * Holds a content text and runs okBtnClickCallback, when one is assigned, each time okBtnClick is
 * called.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using  DG.Tweening;

public class NoticePanel : MonoBehaviour {

    public Text contentTx;

    public System.Action okBtnClickCallback;
    public void okBtnClick()
    {
        if (okBtnClickCallback != null)
        {
            okBtnClickCallback();
        }
    }
}
