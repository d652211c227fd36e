/*
 * Shows the level-complete popup each time it is enabled. It fills in the level title and picks
 * which buttons appear, based on whether the selected level already has a star record. It may ask
 * for an app review once per remote ReviewTime value, and it lights the earned stars. The button
 * handlers hide the popup before handing control on.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinPopupScript : MonoBehaviour
{
    public GameObject repeatButton, nextButton, nextButtonBig, shareBtn;
    public LevelSelectedPopup levelSelectedPopup;

    public Text levelTx;

    public GameObject[] starsYellowArr;

    private static Action<bool> nc;

    private string levelFormat;

    private void OnEnable()
    {
        // The original text is cached on the first enable as a format pattern, so later enables
        // format that pattern again rather than the already-filled text.
        if (levelFormat == null) levelFormat = levelTx.text;
        // The level number is the 1-based position in the level list, zero-padded to two digits:
        // index 4 gives "05".
        levelTx.text = string.Format(levelFormat, (Helper.GD()._levelDataList.item.IndexOf(Helper.SD()) + 1).ToString().PadLeft(2, '0'));
        var currentlevelRecordStar = Helper.SV().GetStarData(Helper.GD().SelectedLevelNum);
        // A record of -1 is treated as a first clear, so the repeat button stays hidden.
        if (currentlevelRecordStar == -1)
        {
            Helper.GD().isMapCharacterWalk = true;
            repeatButton.SetActive(false);

            if (!Helper.GD().isChinese) {
                nextButtonBig.SetActive(true);
                nextButton.SetActive(false);
                shareBtn.SetActive(false);
            } else {
                nextButtonBig.SetActive(false);
                nextButton.SetActive(true);
                shareBtn.SetActive(true);
            }
            Helper.GD().isMapCharacterWalk = true;
            // Passes a check that the star record is no longer -1, together with the leaderboard
            // upload for this level.
            Helper.DE(() => Helper.SV().GetStarData(Helper.GD().SelectedLevelNum) != -1, () => Helper.GS().UploadTotalLevelLeaderboard(Helper.GD().SelectedLevelNum, null));
        }
        else
        {
            repeatButton.SetActive(true);
            nextButton.SetActive(true);
            shareBtn.SetActive(false);
            nextButtonBig.SetActive(false);
        }

        int ReviewTime = RemoteSettings.GetInt("ReviewTime");
        var tempReviewLv = RemoteSettings.GetInt("reviewLv");
        int ReviewLv = 8;
        // A remote reviewLv of 0 or less keeps the default threshold of level 8.
        if (tempReviewLv > 0) ReviewLv = tempReviewLv;
        if (Helper.GD().SelectedLevelNum >= ReviewLv && Helper.SV().localReviewTime <= ReviewTime)
        {
            // Storing ReviewTime + 1 makes the condition false until the remote ReviewTime is
            // raised to at least that value.
            Helper.SV().localReviewTime = ReviewTime + 1;
            iOSReviewRequest.Request();
        }

        SetStarNum(Helper.GD()._currentStarNum);
    }

    public void SetStarNum(int starNum) {
        for (int i = 0; i < starsYellowArr.Length; i++)
        {
            GameObject yellowStar = starsYellowArr[i];
            // Stars with an index below starNum are shown: a starNum of 2 with three stars shows
            // the first two.
            yellowStar.SetActive(i < starNum);
        }
    }
    public void RepeatBtnClick()
    {
        gameObject.SetActive(false);
        Helper.UC().RepeatGame();
    }
    public void NextBtnClick()
    {
        gameObject.SetActive(false);
        Helper.UC().GotoNextGame();
    }

    public void ShareBtnClick() {
        // The callback shows a success or failure notice depending on the share result.
        Helper.SM().ShareLevelCompleteWechatMoment((isSucess) =>
        {
            if (isSucess)
            {
                Debug.Log("share sucess");
                Helper.GD().showMessageNoticePanelCommand("恭喜你！分享成功！");
            }
            else
            {
                Debug.Log("share faild");
                Helper.GD().showMessageNoticePanelCommand("分享失败，请再次尝试！");
            }
        }, Helper.GD().SelectedLevelNum, Helper.GC().CurrentPlayerScore);
    }
}
