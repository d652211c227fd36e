/*
 * Runs a tutorial overlay that steps through a queue of scene objects taken from sceneArr.
 * OnEnable fills sceneIndexList according to guideType and, for some types, the device type, then
 * shows the first entry. Each flip hides the current scene, removes it from the front of the queue
 * and shows the next one, and the overlay closes when the queue is empty. In forced-click mode the
 * player has to tap the highlighted "mask" collider, and that tap is passed on to the scene's real
 * button. closeAct is invoked whenever the object is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Ricimi;
using UnityEngine.EventSystems;
using System;

public class PlayerGuildeScript : MonoBehaviour
{
    public GameObject[] sceneArr;
    /// <summary>
    /// Invoked from OnDisable, so it also runs when the overlay is closed by FlipScene.
    /// </summary>
    public System.Action closeAct;
    public PlayerGuideType guideType;
    /// <summary>
    /// Set once the queue is exhausted; while it is true, Update ignores input. OnEnable clears it.
    /// </summary>
    private bool isClose;
    public Text tapToContinueTx;
    public Image blockClickImg;
    /// <summary>
    /// Queue of indices into sceneArr; the front entry is the scene currently shown.
    /// </summary>
    private List<int> sceneIndexList;
    /// <summary>
    /// When true, only a tap on the "mask" collider advances the overlay. OnEnable only ever sets
    /// it to true and never back to false.
    /// </summary>
    private bool isForceClick;
    public GameObject dim;

    private void OnEnable()
    {
        // Each case builds the queue, and some cases also turn on forced-click mode. For example,
        // First gives {0, 1, 2, 36, 3}: five taps show sceneArr[0], [1], [2], [36] and [3], then
        // the overlay closes. A guideType that matches no case leaves sceneIndexList unchanged.
        switch (guideType)
        {
            case PlayerGuideType.First:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int>{0, 1, 2, 36, 3};
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int>{0, 1, 2, 36, 3};
                        break;
                    default:
                        sceneIndexList = new List<int>{0, 1, 2, 36, 3};
                        break;
                }

                break;
            case PlayerGuideType.collect:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int> {23};
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {35};
                        break;
                    default:
                        sceneIndexList = new List<int>{5};
                        break;
                }

                break;
            case PlayerGuideType.hammerUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int>{16};
                        isForceClick = true;
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int>{28};
                        isForceClick = true;
                        break;
                    default:
                        sceneIndexList = new List<int>{6};
                        isForceClick = true;
                        break;
                }

                break;
            case PlayerGuideType.swithcUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int> {17};
                        isForceClick = true;
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {29};
                        isForceClick = true;
                        break;
                    default:
                        sceneIndexList = new List<int>{7};
                        isForceClick = true;
                        break;
                }

                break;
            case PlayerGuideType.tigerUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int>{18};
                        isForceClick = true;
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {30};
                        isForceClick = true;
                        break;
                    default:
                        sceneIndexList = new List<int>{8};
                        isForceClick = true;
                        break;
                }

                break;
            case PlayerGuideType.blueCandyUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int>{19};
                        isForceClick = true;
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {31};
                        isForceClick = true;
                        break;
                    default:
                        sceneIndexList = new List<int>{9};
                        isForceClick = true;
                        break;
                }

                break;
            case PlayerGuideType.keepGuideUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int> {20};
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {32};
                        break;
                    default:
                        sceneIndexList = new List<int>{10};
                        break;
                }

                break;
            case PlayerGuideType.moreMoveUnlocked:
                switch (Helper.GD().deviceType)
                {
                    case DeviceType.Ipad:
                        sceneIndexList = new List<int> {21};
                        isForceClick = true;
                        break;
                    case DeviceType.IphoneX:
                        sceneIndexList = new List<int> {33};
                        isForceClick = true;
                        break;
                    default:
                        sceneIndexList = new List<int>{11};
                        isForceClick = true;
                        break;
                }

                break;
            case PlayerGuideType.keepPanelUnlocked:
                sceneIndexList = new List<int>{0, 3};
                isForceClick = true;
                break;
            case PlayerGuideType.magicCandyUnlocked:
                sceneIndexList = new List<int>{1, 3};
                isForceClick = true;
                break;
            case PlayerGuideType.blockFallSlowUnlocked:
                sceneIndexList = new List<int>{2, 3};
                isForceClick = true;
                break;
        }

        // Refresh runs before the first scene is activated, so the forced-click setup is already
        // in place when it appears.
        Refresh();

        sceneArr[GetCurrentSceneIndex()].SetActive(true);
        isClose = false;
    }

    /// <summary>
    /// Prepares the scene at the front of the queue. In forced-click mode, it puts a Canvas with
    /// overrideSorting on the scene's needClickBtn, on layer "PlayPanel" with order 10, so the
    /// button draws above the overlay. It also hides the tap hint and disables the SpriteMask on
    /// lightMask. Otherwise only the "tap to continue" text is shown.
    /// </summary>
    private void Refresh()
    {
        blockClickImg.gameObject.SetActive(true);
        if (isForceClick)
        {
            var curScene = sceneArr[GetCurrentSceneIndex()].GetComponent<PlayerGuildeScene>();
            // AddComponent puts a new Canvas on every call. Update destroys it after the button is
            // clicked, so each needClickBtn carries at most one Canvas added here.
            var canvas = curScene.needClickBtn.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "PlayPanel";
            canvas.sortingOrder = 10;

            tapToContinueTx.gameObject.SetActive(false);
            curScene.lightMask.GetComponent<SpriteMask>().enabled = false;
        }
        else
        {
            tapToContinueTx.gameObject.SetActive(true);
        }
    }

    private int GetCurrentSceneIndex()
    {
        // Throws if the queue is empty, which is why the click handler reads the current scene
        // before FlipScene can empty it.
        return sceneIndexList[0];
    }

    private void OnDisable()
    {
        // Runs on any disable, including when FlipScene deactivates the object at the end.
        if (closeAct != null) closeAct();
    }

    /// <summary>
    /// Removing the front entry is what moves the overlay forward. The "Page" sound plays once for
    /// the removal and again when a next scene is shown.
    /// </summary>
    private void FlipScene()
    {
        sceneArr[GetCurrentSceneIndex()].SetActive(false);
        sceneIndexList.RemoveAt(0);
        Helper.GD().audioSourcePlayer.PlayWithName("Page");

        if (sceneIndexList.Count > 0)
        {
            Refresh();
            sceneArr[GetCurrentSceneIndex()].SetActive(true);
            Helper.GD().audioSourcePlayer.PlayWithName("Page");
        }
        else
        {
            // Deactivating the object calls OnDisable, and therefore closeAct, before the dim is
            // hidden and isClose is set.
            gameObject.SetActive(false);
            dim.SetActive(false);
            isClose = true;
        }
    }

    /// <summary>
    /// Acts on mouse-button release, not press. In forced-click mode it raycasts through every 2D
    /// collider under the pointer and only continues on a collider named "mask"; any other tap does
    /// nothing.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonUp(0) && !isClose)
        {
            if (isForceClick)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit2D[] hitArr = Physics2D.RaycastAll(ray.origin, ray.direction);
                foreach (var hit in hitArr)
                    if (hit.collider != null && hit.collider.name == "mask")
                    {
                        // needClickBtn is read before FlipScene, because FlipScene removes the
                        // front index. After that, GetCurrentSceneIndex would point to the next
                        // scene, or throw when the queue is empty.
                        var curBtnNeedClickObj = sceneArr[GetCurrentSceneIndex()].GetComponent<PlayerGuildeScene>()
                            .needClickBtn;
                        FlipScene();

                        // Removes the sorting Canvas that Refresh added, so the button goes back
                        // to its normal draw order.
                        Destroy(curBtnNeedClickObj.GetComponent<Canvas>());
                        // Passes 0 to Helper.DW with a callback that makes the button
                        // interactable, if it has a Button, and then sends it a synthetic pointer
                        // click through the EventSystem. The tutorial tap therefore also triggers
                        // the real button.
                        Helper.DW(0, () =>
                        {
                            if (curBtnNeedClickObj.GetComponent<Button>() != null)
                            {
                                curBtnNeedClickObj.GetComponent<Button>().interactable = true;
                            }
                            ExecuteEvents.Execute(curBtnNeedClickObj, new PointerEventData(EventSystem.current),
                                ExecuteEvents.pointerClickHandler);
                        });
                        // Stops after the first "mask" hit, so one tap never flips more than one
                        // scene.
                        break;
                    }
            }
            else
            {
                FlipScene();
            }
        }
    }
}
