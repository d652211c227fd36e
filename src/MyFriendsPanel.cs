/*
 * Switches a friends screen between three tabs, showing one view at a time and enlarging the
 * matching label: my friends (1), suggested friends (2) and search (3). A toggle's name is parsed
 * as the tab index. Start opens search when isAddFriendFromClipBoard is set, and my friends
 * otherwise. Enabling calls setLevelMapClickEnableAct with false, and disabling calls it with
 * true.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Messages;

using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using Facebook.Unity;

public class MyFriendsPanel : MonoBehaviour
{
    /// <summary>
    /// Current tab; SwitchIndex ignores a request equal to it, so while this holds 0 the first call
    /// from Start goes through.
    /// </summary>
    public int toggleIndex;

    public GameObject searchFriendView;
    public GameObject myfriendsView;
    public GameObject suggestfriendsView;

    public Text[] toggleLabelArr;
    public GameObject loadingIcon;

    void Start()
    {
        if (Helper.GD().isAddFriendFromClipBoard)
        {
            SwitchIndex(3);
        }
        else
        {
            SwitchIndex(1);
        }
    }


    void OnEnable()
    {
        if (Helper.GD().setLevelMapClickEnableAct != null)
        {
            Helper.GD().setLevelMapClickEnableAct(false);
        }
    }

    void OnDisable()
    {
        if (Helper.GD().setLevelMapClickEnableAct != null)
        {
            Helper.GD().setLevelMapClickEnableAct(true);
        }
    }

    void Update()
    {
    }

    public void ToggleBtnValueChange(Toggle toggleBtn)
    {
        if (toggleBtn.isOn)
        {
            // Toggles must be named "1", "2" or "3"; a non-numeric name makes int.Parse throw, and
            // any other number hides all three views.
            int index = int.Parse(toggleBtn.name);
            SwitchIndex(index);
        }
    }

    private void SwitchIndex(int index)
    {
        if (index != toggleIndex)
        {
            loadingIcon.SetActive(false);

            // Every label and view is reset first; the case then shows one view and scales label
            // index (tab − 1) to 1.05.
            toggleLabelArr[0].transform.localScale = new Vector3(1f, 1f);
            toggleLabelArr[1].transform.localScale = new Vector3(1f, 1f);
            toggleLabelArr[2].transform.localScale = new Vector3(1f, 1f);

            searchFriendView.gameObject.SetActive(false);
            myfriendsView.gameObject.SetActive(false);
            suggestfriendsView.gameObject.SetActive(false);

            toggleIndex = index;
            switch (toggleIndex)
            {
                case 1:
                    myfriendsView.gameObject.SetActive(true);
                    toggleLabelArr[0].transform.localScale = new Vector3(1.05f, 1.05f);
                    break;

                case 2:
                    toggleLabelArr[1].transform.localScale = new Vector3(1.05f, 1.05f);
                    suggestfriendsView.gameObject.SetActive(true);
                    break;

                case 3:
                    toggleLabelArr[2].transform.localScale = new Vector3(1.05f, 1.05f);
                    searchFriendView.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

        }
    }
}
