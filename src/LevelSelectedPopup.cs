/*
 * The level popup of the map and of the level's end panels. Opening it makes selectedLevelNum the selected
 * level (its goal panel and booster buttons read that) and shows the number. A level listed in
 * playGuildeLevelSelectSettingData unlocks its booster the first time, and where a guide panel listens
 * (the map) the guide is recorded as shown and raised. Play loads the Level scene; Close hides the popup
 * and runs closeBtnClickAct; every hide runs disableCallBak.
 */
using UnityEngine;
using UnityEngine.UI;
using Ricimi;

public class LevelSelectedPopup : MonoBehaviour
{
    public int selectedLevelNum;
    public Text levelNumTx;
    public System.Action closeBtnClickAct;
    public System.Action disableCallBak;

    private void OnEnable()
    {
        Helper.GD().SelectedLevelNum = selectedLevelNum;
        levelNumTx.text = selectedLevelNum.ToString();

        PlayerGuideType guideType;
        if (Helper.GD().playGuildeLevelSelectSettingData.TryGetValue(selectedLevelNum, out guideType)
            && !Helper.SV().showPlayerGuideRecordDic.ContainsKey((int)guideType))
        {
            Helper.GD().UnlockBoosterWithLevel(selectedLevelNum);
            if (Helper.GD().showPlayGuideCommand != null)
            {
                Helper.SV().showPlayerGuideRecordDic[(int)guideType] = true;
                Helper.GD().showPlayGuideCommand(guideType);
            }
        }
    }

    private void OnDisable()
    {
        if (disableCallBak != null)
        {
            disableCallBak();
        }
    }

    public void PlayBtnClick()
    {
        Transition.LoadLevel("Level", 0.5f, Color.black);
    }

    public void CloseBtnClick()
    {
        gameObject.SetActive(false);
        if (closeBtnClickAct != null)
        {
            closeBtnClickAct();
        }
    }
}
