/*
 * Computes the player's collected and total level stars on each enable and shows them as, for
 * example, 12/30. It then sets isInitComplete so reward items know the counts are ready. Disabling
 * clears the flag, so the next enable recomputes the counts before the items render.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarRewardPanel : MonoBehaviour
{
    public Text totalStarTx;
    [HideInInspector]
    public int currentGetedStarNum;
    [HideInInspector]
    public int totalLevelStarNum;
    [HideInInspector]
    public bool isInitComplete;
    private void OnEnable()
    {
        currentGetedStarNum = Helper.GD().GetCurrentGetedStarNum();
        totalLevelStarNum = Helper.GD().GetTotalLevelStarNum();
        totalStarTx.text = currentGetedStarNum + "/" + totalLevelStarNum;
        isInitComplete = true;
    }

    private void OnDisable()
    {
        isInitComplete = false;
    }
}
