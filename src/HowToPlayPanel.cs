/*
 * Steps through a list of tutorial scenes. Enabling shows the first scene, and each mouse or touch
 * release hides the current scene and shows the next one. After the last scene it plays the
 * DOTween animation with id "close" and ignores further clicks, and disabling the object runs
 * closeAct if one is set.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class HowToPlayPanel : MonoBehaviour
{
    public GameObject[] sceneArr;

    private int currentSceneIndex;

    public Action closeAct;

    /// <summary>
    /// Blocks further flips once the close animation has started; it is reset on each enable.
    /// </summary>
    private bool isClose;

    private void OnEnable()
    {
        currentSceneIndex = 0;
        isClose = false;
        // sceneArr must hold at least one scene.
        sceneArr[currentSceneIndex].SetActive(true);
    }

    private void OnDisable()
    {
        if (closeAct != null)
        {
            closeAct();
        }
    }

    private void FlipScene()
    {
        sceneArr[currentSceneIndex].SetActive(false);
        currentSceneIndex++;
        Helper.GD().audioSourcePlayer.PlayWithName("Page");
        if (currentSceneIndex < sceneArr.Length)
        {
            sceneArr[currentSceneIndex].SetActive(true);
        }
        else
        {
            GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("close");
            isClose = true;
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0) && !isClose)
        {
            FlipScene();
        }
    }
}
