/*
 * Fills a locked-booster notice with localized text each time the panel is shown, and puts the
 * game-play state back to normal when it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class BoosterLockPanel : MonoBehaviour 
{
    public Text itemDescriptionTx;
    public BoosterType boosterType;

    void OnEnable()
    {
        init();
    }

    void OnDisable()
    {
        Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
    }

    private void init()
    {
        LocalizedString description = "This booster is currently locked.";

        itemDescriptionTx.text = description;
    }    
}
