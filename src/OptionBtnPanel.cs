/*
 * Folds and unfolds an options menu from a single option button, with extra pause steps in the
 * scene named "Level". OptionBtnClick flips between the two states. isOptionBtnUnfold becomes true
 * only after a 0.55-second coroutine but false at once, so the auto-fold checks ignore clicks made
 * during the unfold animation. Outside Level, Update folds the menu on a click elsewhere; inside
 * Level, OptionBtnMenuFoldAnimComplete does so. The sound and music buttons toggle the saved mute
 * flags and add or remove a cloned mute icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using System;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using UnityEngine.SceneManagement;

public class OptionBtnPanel : MonoBehaviour
{
    public bool isOptionBtnUnfold = false;
    public GameObject[] optionMenuBtnArr;
    public GameObject buttonsContainer;
    public Button optionBtn;

    public GameObject pauseIcon;
    public GameObject backIcon;

    void Start()
    {
        // Index 1 must be the music button and index 2 the sound button, matching the flags passed
        // here.
        MuteIcon(Helper.SV().isMuteBGM, optionMenuBtnArr[1]);
        MuteIcon(Helper.SV().isMuteSXF, optionMenuBtnArr[2]);
    }


    public void OptionBtnClick(Button sn)
    {

        Helper.GD().audioSourcePlayer.PlayWithName("BubbleButton");

        if (sn != null)
        {
            // The button is disabled until the Helper.DW callback re-enables it, which blocks
            // repeated clicks in between.
            sn.interactable = false;
        }

        Helper.DW(0.55f, () =>
        {
            if (sn != null)
            {
                sn.interactable = true;
            }


        });

        if (isOptionBtnUnfold == false)
        {
            DoActionWithDelay(0.55f, () =>
            {
                isOptionBtnUnfold = true;
            });

            // In Level, unfolding also pauses play, shows the dim and moves the bottom panel to
            // the Popup sorting layer; the fold branch reverses each of these steps.
            if (string.Equals(SceneManager.GetActiveScene().name, "Level"))
            {
                Helper.GD().gamePlayState = GamePlayState.Pause;
                Helper.GC().PauseGame();
                Helper.UC().ShowDimAtLayer("Dim");
                Helper.UC().BottomPanel.GetComponent<Canvas>().sortingLayerName = "Popup";
                pauseIcon.SetActive(false);
                backIcon.SetActive(true);
            }
            foreach (var btn in optionMenuBtnArr)
            {
                btn.SetActive(true);
                // buttonsContainer is optional; when set, it is hidden and its children's scales
                // reset to 1 while the menu is open.
                if (buttonsContainer != null)
                {
                    buttonsContainer.SetActive(false);

                    foreach (Transform unit in buttonsContainer.transform)
                    {
                        unit.localScale = new Vector3(1, 1, 1);
                    }
                }
                System.Action enaleAct = () =>
                {
                    btn.GetComponent<Animator>().enabled = true;
                };
                // Each button's Animator is enabled 0.6 seconds after its DOTween animations
                // restart.
                DoActionWithDelay(0.6f, enaleAct);
                foreach (var tw in btn.GetComponents<DOTweenAnimation>())
                {
                    tw.DORestart();
                }
            }
        }
        else
        {
            if (string.Equals(SceneManager.GetActiveScene().name, "Level"))
            {
                Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
                Helper.GC().ResemeGame();
                Helper.UC().HideDim();
                Helper.UC().BottomPanel.GetComponent<Canvas>().sortingLayerName = "UI";
                pauseIcon.SetActive(true);
                backIcon.SetActive(false);
            }

            foreach (var btn in optionMenuBtnArr)
            {
                foreach (var tw in btn.GetComponents<DOTweenAnimation>())
                {
                    // The tweens play backwards to fold; the buttons stay active here, and
                    // OptionBtnMenuFoldAnimComplete is what deactivates them.
                    tw.DOPlayBackwards();
                }
            }

            if (buttonsContainer != null)
            {
                buttonsContainer.SetActive(true);
            }

            isOptionBtnUnfold = false;
        }
    }
    public void OptionBtnMenuFoldAnimComplete()
    {
        foreach (var btn in optionMenuBtnArr)
        {
            btn.SetActive(false);
            // Besides hiding each button, turns its Animator off and resets its Image color to
            // white, so the next unfold starts from white.
            btn.GetComponent<Animator>().enabled = false;

            btn.GetComponent<Image>().color = Color.white;

        }

        if (string.Equals(SceneManager.GetActiveScene().name, "Level"))
        {
            bool isModalClosePanel = false;
            foreach (var btn in optionMenuBtnArr)
            {
                if (EventSystem.current.currentSelectedGameObject == btn)
                {
                    isModalClosePanel = true;
                    break;
                }
            }

            Button btnn = optionBtn.GetComponent<Button>();

            // Folds the menu only if it is still unfolded and the selected object is neither the
            // option button nor one of the menu buttons.
            if (EventSystem.current.currentSelectedGameObject != optionBtn.gameObject && isOptionBtnUnfold == true && isModalClosePanel == false)
            {
                OptionBtnClick(btnn);
            }
        }


    }
    void Update()
    {
        // On mouse down, mute toggles are matched by the selected button's name, "SoundBtn" or
        // "MusicIBtn"; the loop stops at the first selected menu button.
        if (Input.GetMouseButtonDown(0))
        {
            bool isModalClickPanel = false;

            foreach (var btn in optionMenuBtnArr)
            {
                if (EventSystem.current.currentSelectedGameObject == btn)
                {
                    if (string.Equals(btn.name, "SoundBtn"))
                    {
                        SoundBtnClick(btn);
                        isModalClickPanel = true;
                    }

                    if (string.Equals(btn.name, "MusicIBtn"))
                    {
                        MusicBtnClick(btn);
                        isModalClickPanel = true;
                    }
                    break;
                }
            }

            // Outside Level, a click on anything other than the option button or a mute button
            // folds the open menu.
            if (string.Equals(SceneManager.GetActiveScene().name, "Level") == false)
            {
                Button btn = optionBtn.GetComponent<Button>();

                if (EventSystem.current.currentSelectedGameObject != optionBtn.gameObject && isOptionBtnUnfold == true && isModalClickPanel == false)
                {
                    OptionBtnClick(btn);
                }
            }

        }
    }

    public Coroutine DoActionWithDelay(float delay, System.Action act)
    {
        // The coroutine runs on this component, so the action is dropped if the object is
        // deactivated before the delay ends; WaitForSeconds counts scaled time.
        return StartCoroutine(ActionWithDelay(delay, act));
    }
    public IEnumerator ActionWithDelay(float delay, System.Action act)
    {
        yield return new WaitForSeconds(delay);
        act.Invoke();
    }

    public void SoundBtnClick(GameObject soundBtn)
    {
        Helper.SV().isMuteSXF = !Helper.SV().isMuteSXF;
        MuteIcon(Helper.SV().isMuteSXF, soundBtn);
    }
    public void MusicBtnClick(GameObject musicBtn)
    {
        Helper.SV().isMuteBGM = !Helper.SV().isMuteBGM;
        MuteIcon(Helper.SV().isMuteBGM, musicBtn);
        // RestartBGM runs after the flag flips, so it sees the new value.
        Helper.GD().RestartBGM();

    }
    public void MuteIcon(bool isMute, GameObject btn)
    {
        // Muting clones the child named "Image" as "muteIcon" at 0.9 scale with the mute sprite;
        // unmuting destroys the first child found with that name.
        if (isMute == true)
        {
            GameObject icon = Instantiate(btn.transform.Find("Image").gameObject, btn.transform);
            icon.name = "muteIcon";
            icon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            icon.GetComponent<Image>().sprite = Helper.GD().muteIcon;
        }
        else
        {
            Transform icon = btn.transform.Find("muteIcon");
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
    }
}
