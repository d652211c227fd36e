/*
 * Handles pause-menu actions by toggling three assigned panels, writing audio preferences to
 * PlayerSetting and the audio controllers, and raising EventDispatcher events. QuitGame reports
 * progress through NetMessageManager and raises kPauseGame, picking the message by the endless
 * flag. Outside endless mode it also pops up the win panel. Both confirm methods just call
 * QuitGame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class PauseGameController : MonoBehaviour
{
    public GameObject settingPanel;
    public GameObject helpPanel;
    public GameObject giveupPanel;

    public void QuitGiveupAndHelp()
    {
        helpPanel.SetActive(false);
        giveupPanel.SetActive(false);
    }
    public void QuitGameConfirm()
    {
        helpPanel.SetActive(false);
        giveupPanel.SetActive(true);
        // The in-game flag is cleared as soon as the give-up panel opens, before any quit is
        // confirmed.
        GameData.Instance.isInGame = false;
    }

    public void GiveUpAndHelp()
    {
        helpPanel.SetActive(true);
        giveupPanel.SetActive(false);
    }

    public void ClickSettingBtn(){
        InitSetting();
    }

    public void QuitGame()
    {
        if (PlayerSetting.Instance().constantIsEndless)
        {
            NetMessageManager.Instance().CG_EndlessRecord(); //发送消息 告之服务器 
            EventDispatcher.TriggerEvent(EventDispatcher.kPauseGame);
        }
        else
        {
            NetMessageManager.Instance().CG_RecordUserCurLevel();
            EventDispatcher.TriggerEvent(EventDispatcher.kPauseGame);
            UIManager.Instance().PopUpPanel(PanelNames.WinPanel);
        }

    }

    public void ConfirmToQuitGame()
    {
        QuitGame();
    }

    public void ConfirmToQuitGameAndWinGame()
    {
        QuitGame();
    }


    public void InitSetting()
    {
        settingPanel.SetActive(true);
        EventDispatcher.TriggerEvent(EventDispatcher.kInitSetting);
    }

    public void updateMusicSetting(Boolean arg)
    {
        // Mute is the inverse of the toggle: true plays, false mutes.
        BGMController.Instance().isMute = !arg;
        PlayerSetting.Instance().constantMusic = arg;
		
    }
    public void updateSFXSetting(Boolean arg)
    {
        SFXController.Instance().isMute = !arg;
        PlayerSetting.Instance().constantSFX = arg;
    }

    public void ClickCloseSettingBtn()
    {
        // The settings message is sent before the panel hides.
        NetMessageManager.Instance().CG_GM_Setting();
        settingPanel.SetActive(false);
    }

    public void ContiueGame()
    {
        Debug.Log("Game Resume!!!!");
        EventDispatcher.TriggerEvent(EventDispatcher.kResumeGame);
    }

    public void OnDestroy()
    {
        // Fires even if ContiueGame already fired, so listeners can receive kResumeGame twice.
        EventDispatcher.TriggerEvent(EventDispatcher.kResumeGame);
    }
}
