/*
 * Runs the collect mode: on Start it shows one target slot per key of the level's
 * collectModelTargetDic, with the block sprite and the required count. A matching block flies
 * along a curved path to its slot image, and the slot's count text is then lowered by one. The
 * remaining counts live only in those Text strings, which every method reads back with int.Parse;
 * slot i maps to the i-th key of the dictionary's key list in each method. DoGameCompletedCheck
 * ends the game once every count is at or below zero, and SuckHoldCollectWork lowers a count
 * without flying a block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CollectGameController : GameController
{
    /// <summary>
    /// Used only inside Start's loop; afterwards it holds the count of the last key.
    /// </summary>
    private int targetNum;

    protected override void Start()
    {
        base.Start();
        // The grandparent of the first slot image is the container of all slots, so showing it
        // shows the whole target area.
        GameData.Instance.UiController.collectImgArr[0].transform.parent.parent.gameObject.SetActive(true);

        List<string> keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();
        for (int i = 0; i < keyList.Count(); i++)
        {
            string key = keyList[i];
            // The returned array holds the block type at [0] and the ice type at [1]; only the
            // block type picks the sprite here.
            int[] typeArr = GameController.GetChoiseBlockTypeByKeyStr(key);
            int blockType = typeArr[0];
            Texture2D tex = _gd._blockSprites[blockType].texture;
            this.targetNum = GameData.SD().collectModelTargetDic.dictionary[key];
            // The sprite covers the whole block texture, pivots at its centre and uses 200 pixels
            // per unit.
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f), 200);

            GameData.Instance.UiController.collectImgArr[i].GetComponent<Image>().sprite = sprite;

            GameData.Instance.UiController.collectTxArr[i].GetComponent<Text>().text = this.targetNum.ToString();

            GameData.Instance.UiController.collectTxArr[i].transform.parent.gameObject.SetActive(true);
        }

        Helper.GD().gamePlayState = GamePlayState.Pause;

        PauseGame();
        // The target description is skipped only on level 1 while guide record 0 has not yet been
        // saved.
        if (Helper.SV().showPlayerGuideRecordDic.ContainsKey(0) || Helper.GD().SelectedLevelNum != 1)
        {
            GameData.Instance.UiController.targetDescriptionContainer.SetActive(true);
            GameData.Instance.UiController.targetDescriptionContainer.GetComponent<DOTweenAnimation>().DOPlay();
            // The description hides after 8 seconds, and the "Back" sound plays at 2.95 seconds.
            Helper.GC().DoActionWithDelay(8f, () =>
            {
                GameData.Instance.UiController.targetDescriptionContainer.SetActive(false);
            });

            Helper.GC().DoActionWithDelay(2.95f, () =>
            {
                Helper.GD().audioSourcePlayer.PlayWithName("Back");
            });

            GameData.Instance.UiController.targetCollectDescriptionTx.SetActive(true);

            Text text = GameData.Instance.UiController.targetCollectDescriptionTx.GetComponent<Text>();

            // Format fills the text's {0} with the level's move count and overwrites the template,
            // so the text must contain the placeholder when this runs.
            text.text = string.Format(text.text, GameData.SD().levelMoveNum);
        }
    }

    /// <summary>
    /// Starts the flight only for a block that matches a target; isFormLeft mirrors the arc.
    /// </summary>
    public bool StartCollectBlock(Block block, bool isFormLeft = false)
    {
        bool isCollect = IsCollectable(block);
		if (isCollect) {
			StartCoroutine (CollectBlock (block, isFormLeft));
		}
		return isCollect;
    }

	/// <summary>
	/// Matches by block type alone and ignores ice; cookie2 to cookie5 also count toward a cookie1
	/// target. The count is not clamped, so later matches take it below zero.
	/// </summary>
	protected override void SuckHoldCollectWork(BlockType bType, IceType blockIceType = IceType.none)
    {
        List<string> keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();
        for (int i = 0; i < keyList.Count(); i++)
        {
            string key = keyList[i];
            int[] typeArr = GameController.GetChoiseBlockTypeByKeyStr(key);
            int blockType = typeArr[0];
            if (blockType == (int)bType || (bType == BlockType.cookie5 && blockType == (int)BlockType.cookie1) || (bType == BlockType.cookie4 && blockType == (int)BlockType.cookie1) || (bType == BlockType.cookie3 && blockType == (int)BlockType.cookie1) || (bType == BlockType.cookie2 && blockType == (int)BlockType.cookie1))
            {
                int targetCount = int.Parse(GameData.Instance.UiController.collectTxArr[i].GetComponent<Text>().text) - 1;

                if (targetCount <= 0)
				{
					GameData.Instance.UiController.collectTxArr [i].SetActive (false);
					Helper.UC ().collectTriksArr [i].SetActive (true);
                }
                Image targetImg = Helper.UC().collectImgArr[i].GetComponent<Image>();
                Sequence sq1 = DOTween.Sequence();
                sq1.Append(targetImg.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.08f));
                sq1.Append(targetImg.transform.DOScale(new Vector3(1f, 1f, 1f), 0.08f));
                GameData.Instance.UiController.collectTxArr[i].GetComponent<Text>().text = targetCount.ToString();
            }
        }
    }
	/// <summary>
	/// Matches on both block type and ice type; the block leaves _blockDic before flying, so the
	/// board no longer holds it.
	/// </summary>
	public IEnumerator CollectBlock(Block block, bool isFormLeft = false)
    {
        block.State = BlockState.Cleaning;

        List<string> keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();
        for (int i = 0; i < keyList.Count(); i++)
        {
            string key = keyList[i];
            int[] typeArr = GameController.GetChoiseBlockTypeByKeyStr(key);
            int blockType = typeArr[0];
            int iceType = typeArr[1];
            if (blockType == (int)block.Type && iceType == (int)block.BlockIceType)
            {
                removeBlockFromDic(block, _blockDic);

                Vector3 targetPos = GameData.Instance.UiController.collectImgArr[i].transform.position;
				float dis = ((Vector2)(targetPos - block.transform.position)).magnitude;
				float speedFactor = 14;
				// This works out to speed = min(dis, 14): a distance of 5 gives speed 5 and time 1
				// s, and a distance of 20 gives speed 14 and time about 1.43 s.
				float speed = speedFactor -  Mathf.Max(speedFactor - dis, 0);
				float time = dis / speed;
                AnimationCurve curveX = AnimationCurve.EaseInOut(0, block.transform.position.x, time * 1.0f, targetPos.x);
                AnimationCurve curveY = AnimationCurve.EaseInOut(0, block.transform.position.y, time * 1.0f, targetPos.y);
				// Both keys hold 1, so the block keeps its normal scale during the flight.
				AnimationCurve curveScale = new AnimationCurve (new Keyframe (0.7f, 1), new Keyframe (time, 1));
                // The extra keys bend the ease-in-out path: y dips 1.85 below the start at 15% of
                // the time, x swings out at 30%, overshoots the target by 0.75 at 75%, and y sits
                // 0.3 above it at 84%.
                curveY.AddKey(time * 0.15f, block.transform.position.y - 1.85f);

                float xOffest = Mathf.Abs(targetPos.x - block.transform.position.x) - 2.15f;
                // The swing-out is the horizontal gap minus 2.15, but at least 3; a gap of 4 gives
                // 1.85, raised to 3.
                xOffest = Mathf.Max(xOffest, 3);
                float xOffest2 = 0.75f;
                if (isFormLeft)
                {
                    xOffest = -xOffest;
                    xOffest2 = -xOffest2;
                }
                curveX.AddKey(time * 0.3f, block.transform.position.x + xOffest);

                curveX.AddKey(time * 0.75f, targetPos.x + xOffest2);
                curveY.AddKey(time * 0.84f, targetPos.y + 0.3f);


                float startTime = Time.time;
                Vector3 startPos = block.transform.localPosition;
                float disCovered = 0;
				// The UI sorting layer and the removed mask let the block draw above the board and
				// outside its mask, and disabling the block keeps its own update from moving it.
				block._sprite.GetComponent<SpriteRenderer> ().sortingLayerName = "UI";
				block._sprite.GetComponent<SpriteRenderer> ().maskInteraction = SpriteMaskInteraction.None;
                block.enabled = false;
                GameObject blockObj = block.gameObject;
				// disCovered tracks the time elapsed since startTime, so the loop ends on the
				// first frame after the flight time has passed.
				while (disCovered < time)
				{
					float distan = (Time.time - startTime) - disCovered;
                    disCovered += distan;
                
                    blockObj.transform.position = new Vector3(curveX.Evaluate(disCovered), curveY.Evaluate(disCovered), 0);
					blockObj.transform.localScale = new Vector3 (curveScale.Evaluate (disCovered), curveScale.Evaluate (disCovered));
					yield return new WaitForEndOfFrame ();
				}
                RemoveBlockFromStage(block);

				// At zero or below, the count text is swapped for the tick object of the same
				// slot.
				int val = int.Parse(GameData.Instance.UiController.collectTxArr[i].GetComponent<Text>().text) - 1;
                if (val <=0)
				{
					GameData.Instance.UiController.collectTxArr [i].SetActive (false);
					Helper.UC ().collectTriksArr [i].SetActive (true);
                }
                Image targetImg = Helper.UC().collectImgArr[i].GetComponent<Image>();
                Sequence sq1 = DOTween.Sequence();
                sq1.Append(targetImg.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.08f));
                sq1.Append(targetImg.transform.DOScale(new Vector3(1f, 1f, 1f), 0.08f));
                GameData.Instance.UiController.collectTxArr[i].GetComponent<Text>().text = val.ToString();
               
				DoGameCompletedCheck();

				Helper.GD().audioSourcePlayer.PlayWithName("Collect");
            }
        }
    }

	/// <summary>
	/// Each collectTxArr entry is parsed, so every one must hold an integer; a single count above
	/// zero keeps the game running.
	/// </summary>
	protected override void DoGameCompletedCheck(){
		isAllCollect = true;
		foreach (GameObject countObj in Helper.UC ().collectTxArr) {
			Text countTxt = countObj.GetComponent<Text> ();
			if (int.Parse (countTxt.text) > 0) {
				isAllCollect = false;
				break;
			}
		}
		if (isAllCollect) {
			SwitchToGameCompleteState ();
		}
	}

    /// <summary>
    /// Uses the same type and ice test as CollectBlock.
    /// </summary>
    public bool IsCollectable(Block block)
    {
        List<string> keyList = GameData.SD().collectModelTargetDic.dictionary.Keys.ToList();
        bool isCollectable = false;
        for (int i = 0; i < keyList.Count(); i++)
        {
            string key = keyList[i];
            int[] typeArr = GameController.GetChoiseBlockTypeByKeyStr(key);
            int blockType = typeArr[0];
            int iceType = typeArr[1];
            if ((int)block.Type == blockType && (int)block.BlockIceType == iceType)
            {
                isCollectable = true;
                break;
            }
        }
        return isCollectable;
    }
		

	public override void RemoveBlockFromStage(Block block) {
		base.RemoveBlockFromStage (block);
	}

	protected override void Update() {
		base.Update ();
	}
}
