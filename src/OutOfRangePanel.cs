/*
 * Runs the out-of-range panel. Enabling it plays its "open" animation and the "Lose1" sound.
 * Giving up uses the same two-click pattern as the out-of-moves panel: the first click shows the
 * chat bubble, the second closes the panel and calls ShowLevelFailedEffect. Restart replays the
 * board background, top panel and bottom panel animations, calls RepeatGame and hides this panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutOfRangePanel : MonoBehaviour
{
    public GameObject chatBubble;
    public GameObject dim;
    /// <summary>
    /// Set on the first give-up click and never cleared in this class.
    /// </summary>
    private bool isNotFirstClickGiveUp = false;

    public void GiveUpBtnClick()
    {
        if (!isNotFirstClickGiveUp)
        {
            chatBubble.GetComponent<DOTweenAnimation>().DOPlay();
            chatBubble.SetActive(true);
            isNotFirstClickGiveUp = true;
        }
        else
        {
            Helper.DW(0.3f, () => { transform.GetComponent<DOTweenAnimation>().DOPlayById("close"); });
            Helper.DW(0.5f, Helper.UC().ShowLevelFailedEffect);
        }
    }

    private void OnEnable()
    {
        GetComponent<DOTweenAnimation>().DORestartById("open");
        Helper.GD().audioSourcePlayer.PlayWithName("Lose1");
    }

    public void RestartBtnClick()
    {
        Helper.UC().blockSquareBG.GetComponent<DOTweenAnimation>().DOPlay();
        Helper.UC().TopPanel.GetComponent<DOTweenAnimation>().DOPlay();
        Helper.UC().BottomPanel.GetComponent<DOTweenAnimation>().DOPlay();
        Helper.UC().RepeatGame();
        // The panel is hidden straight away, after RepeatGame has been called.
        gameObject.SetActive(false);
    }
}
