/*
 * Shows or hides the star rank panel from two button handlers by toggling starRankPanel's active
 * state.
 */
using UnityEngine;

public class StarRankPanel : MonoBehaviour
{
    public GameObject starRankPanel;
    public void OpenStarRankPanelBtnClick()
    {
        starRankPanel.SetActive(true);
    }

    public void CloseStarRankPanelBtnClick()
    {
        starRankPanel.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
