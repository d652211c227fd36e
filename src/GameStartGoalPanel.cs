/*
 * Shows the selected level's goal each time the panel is enabled. OnEnable reads the level type
 * through Helper.SD() and then either shows a single target score or fills the collect slots with
 * block sprites and counts. Slot i of collectTargetImgArr and collectTargetTxArr shows the i-th
 * key of collectModelTargetDic, so both arrays must be at least as long as the dictionary's key
 * list. Each Init method switches off the other mode's container, and OnDisable hides the collect
 * slots again before the next enable.
 */
using DG.Tweening;
using GameSparks.Core;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class GameStartGoalPanel : MonoBehaviour
{
    public Text targetScoreTx;
    public GameObject targetContainer;
    public GameObject targetFlower;

    public GameObject[] collectTargetImgArr;
    public GameObject[] collectTargetTxArr;

    public GameObject collectDescription;

    private void OnEnable()
    {
        switch (Helper.SD().type)
        {
            case LevelType.CollectModel:
                InitCollectTarget();
                break;
            case LevelType.TargetSore:
                InitTargetScore();
                break;
            // Level types other than these two leave every child object as it was.
            default:
                break;
        }
    }

    private void OnDisable()
    {
        // One slot is hidden per dictionary key, using the same key count that InitCollectTarget
        // used to show them.
        var keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();
        for (int i = 0; i < keyList.Count(); i++)
        {
            collectTargetTxArr[i].transform.parent.gameObject.SetActive(false);
            collectTargetImgArr[i].transform.parent.parent.gameObject.SetActive(false);
            collectDescription.SetActive(false);
        }
    }

    private void InitTargetScore()
    {
        targetFlower.gameObject.SetActive(true);
        targetContainer.gameObject.SetActive(true);

        targetScoreTx.text = GameData.SD().targetScore.ToString();

        collectTargetImgArr[0].transform.parent.parent.gameObject.SetActive(false);
        collectDescription.gameObject.SetActive(false);
    }

    private void InitCollectTarget()
    {
        // The grandparent of the first image is the collect-mode container; InitTargetScore
        // switches this same object off.
        collectTargetImgArr[0].transform.parent.parent.gameObject.SetActive(true);

        var keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();

        for (int i = 0; i < keyList.Count(); i++)
        {
            var keyStr = keyList[i];
            // Only the first value parsed from the key is used, as the index into _blockSprites.
            var keyArr = GameController.GetChoiseBlockTypeByKeyStr(keyStr);
            var bType = keyArr[0];

            Texture2D spTexture = Helper.GD()._blockSprites[bType].texture;

            var targetNum = GameData.SD().collectModelTargetDic.dictionary[keyStr];
            // A new sprite is built from the whole texture, with a centred pivot and 200 pixels
            // per unit.
            Sprite meshSprite = Sprite.Create(spTexture, new Rect(0, 0, spTexture.width, spTexture.height), new Vector2(0.5f, 0.5f), 200.0f);

            collectTargetImgArr[i].GetComponent<Image>().sprite = meshSprite;
            // For example, a target of 12 is shown as "x12".
            collectTargetTxArr[i].GetComponent<Text>().text = "x" + targetNum.ToString();

            collectTargetTxArr[i].transform.parent.gameObject.SetActive(true);
        }
        collectDescription.SetActive(true);


        targetFlower.gameObject.SetActive(false);
        targetContainer.gameObject.SetActive(false);
    }


}
