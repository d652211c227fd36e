/*
 * Starts a target-score level in the paused state. After the base start it shows the target score
 * and pauses. If guide record 0 exists or the level is not 1, it also plays the intro panel, with
 * a sound at 2.95 s and the panel hidden at 8 s.
 */
using Ricimi;

using UnityEngine;
using UnityEngine.UI;

public class TargetScoreGameController : GameController
{
	protected override void Start()
	{
		base.Start();

		GameData.Instance.UiController.targetScoreTxt.transform.parent.gameObject.SetActive(true);

		//设置targetTxt
		GameData.Instance.UiController.targetScoreTxt.text = GameData.SD().targetScore.ToString();
		Helper.GD().gamePlayState = GamePlayState.Pause;
		PauseGame();

		// A player without guide record 0 on level 1 gets no intro panel.
		if ( Helper.SV().showPlayerGuideRecordDic.ContainsKey( 0 ) || Helper.GD().SelectedLevelNum != 1 ) {
			GameData.Instance.UiController.targetDescriptionContainer.SetActive(true);
			GameData.Instance.UiController.targetDescriptionContainer.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();
			Helper.GC().DoActionWithDelay( 2.95f, () => {
				Helper.GD().audioSourcePlayer.PlayWithName("Back");
			});
			Helper.GC().DoActionWithDelay( 8f, () => {
				GameData.Instance.UiController.targetDescriptionContainer.SetActive(false);
			});

			//设置targetScoreDescriptionTx的内容
			GameData.Instance.UiController.targetScoreDescriptionTx.SetActive(true);
			var tx = GameData.Instance.UiController.targetScoreDescriptionTx.GetComponent<Text>();
			// The text is used as a format template: {0} takes the target score and {1} the move
			// count, so a template "Score {0} in {1} moves" with 5000 and 20 becomes "Score 5000
			// in 20 moves".
			tx.text = string.Format(tx.text, GameData.SD().targetScore, GameData.SD().levelMoveNum);
       
		}

	}
}
