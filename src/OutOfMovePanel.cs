/*
 * Runs the out-of-moves panel, which offers three choices: spend coins to continue, share to
 * continue, or give up. Enabling it plays the open animation and the "Lose1" sound, then shows
 * either the coin button or the share button. Both continue paths add 6 moves, set the play state
 * back to GamePlayNormal, close the panel, clear the dim and call spawnNextGroupCommand if it is
 * set. Giving up takes two clicks: the first only shows the chat bubble, and the second closes the
 * panel and calls ShowLevelFailedEffect. Start reports a soft store opening of type "addmove" to
 * Unity Analytics.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutOfMovePanel : MonoBehaviour
{
    public GameObject chatBubble;
    public GameObject dim;
    /// <summary>
    /// Set on the first give-up click and cleared each time the panel opens, so every opening asks
    /// once more before the level fails.
    /// </summary>
    private bool isNotFirstClickGiveUp;
    public GameObject playOnBtn;
    public GameObject shareAndPlayOnBtn;

    private void Start()
    {
        AnalyticsEvent.StoreOpened(StoreType.Soft, new Dictionary<string, object> {{"type", "addmove"}});
    }

    public void GiveUpBtnClick()
    {
        if (!isNotFirstClickGiveUp)
        {
            // The bubble tween is restarted before the object is activated, so the animation runs
            // from its start each time the bubble appears.
            chatBubble.GetComponent<DOTweenAnimation>().DORestart(false);
            chatBubble.SetActive(true);
            isNotFirstClickGiveUp = true;
        }
        else
        {
            // Helper.DW is called with 0.3 for the panel's "close" animation and with 0.5 for
            // ShowLevelFailedEffect, in that order.
            Helper.DW(0.3f, () => { transform.GetComponent<DOTweenAnimation>().DORestartById("close"); });
            Helper.DW(0.5f, Helper.UC().ShowLevelFailedEffect);
        }
    }

    private void OnEnable()
    {
        isNotFirstClickGiveUp = false;
        GetComponent<DOTweenAnimation>().DORestartById("open");
        Helper.GD().audioSourcePlayer.PlayWithName("Lose1");
        // The share button replaces the coin button only when isChinese is true and
        // isSharePlayOnClose is still false. After one successful share, the coin button is always
        // shown.
        if (Helper.GD().isChinese && !Helper.SV().isSharePlayOnClose)
        {
            playOnBtn.SetActive(false);
            shareAndPlayOnBtn.SetActive(true);
        }
        else
        {
            playOnBtn.SetActive(true);
            shareAndPlayOnBtn.SetActive(false);
        }
    }

    public void PlayOnBtnClick()
    {
        // The check uses >=, so an exact balance is enough. For example, with 120 coins and a
        // price of 100, the player keeps 20 coins and gets 6 more moves.
        if (Helper.GD().GetCoinNum() >= Helper.GD().continuePlayPrice)
        {
            Helper.GD().SetCoinNum(Helper.GD().GetCoinNum() - Helper.GD().continuePlayPrice);
            Helper.GD().addCurrentMoveCommand(6);
            Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
            GetComponent<DOTweenAnimation>().DORestartById("close");
            dim.SetActive(false);
            Helper.DW(1f, () => { gameObject.SetActive(false); });
            // The command is a delegate that may be unassigned, so it is null-checked before the
            // call. The same applies to showBuyCoinPanelCommand below.
            if (Helper.GD().spawnNextGroupCommand != null) Helper.GD().spawnNextGroupCommand();
            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "addmove", 1, "0", 1, "addmove");
        }
        else
        {
            if (Helper.GD().showBuyCoinPanelCommand != null) Helper.GD().showBuyCoinPanelCommand();
        }
    }

    public void ShareAndPlayOnBtnClick()
    {
        // The callback receives true only when the share succeeded. Only then are the same 6 moves
        // granted as on the coin path, without spending coins.
        Helper.SM().ShareCoinShopWechatMoment(isSucess =>
        {
            if (isSucess)
            {
                Helper.GD().addCurrentMoveCommand(6);
                Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                GetComponent<DOTweenAnimation>().DORestartById("close");
                dim.SetActive(false);
                Helper.DW(1f, () => { gameObject.SetActive(false); });
                if (Helper.GD().spawnNextGroupCommand != null) Helper.GD().spawnNextGroupCommand();
                // Setting this flag makes the next OnEnable show the coin button instead of the
                // share button.
                Helper.SV().isSharePlayOnClose = true;
                Helper.GD().showMessageNoticePanelCommand("恭喜你！分享成功！获得了+6步免费继续玩");
                Helper.DW(0f, () => { GetComponent<DOTweenAnimation>().DORestartById("close"); });
            }
            else
            {
                // On failure the panel stays open and only a notice is shown, so the player can
                // try again or choose another option.
                Helper.GD().showMessageNoticePanelCommand("分享失败，请再次尝试！");
            }
        });
    }
}
