/*
 * Runs the add-moves booster animation. When enabled it resets its count and scale and starts its
 * Animation after 0.5s. Each AddOneMove adds one move and plays a sound. Close hides the effect
 * once six or more calls are counted, and otherwise keeps the charge effects shown. Disabling ends
 * the booster and resumes normal play.
 */
using UnityEngine;
using DG.Tweening;

public class AddMoveEffect : MonoBehaviour
{
	private int cnt = 0;

	public GameObject moreGroupEffect;
	public GameObject moreGroupEffect1;

	public GameObject moreGroupCharge;

	private void OnEnable()
	{
		cnt = 0;
		transform.localScale = new Vector3(1, 1, 1);
		Helper.DW(0.5f, () =>
		{
			GetComponent<Animation>().Play();
		});

	}

	private void OnDisable()
	{
		// The completion callback is invoked only when one is set.
		if (Helper.GD().currentUsingBoosterCompletedCommand != null)
		{
			Helper.GD().currentUsingBoosterCompletedCommand();
		}

		Helper.GD().gamePlayState = GamePlayState.GamePlayNormal;
		Helper.GC().ResemeGame();
	}

	void AddOneMove()
	{
		cnt++;
		if (cnt >= 1)
		{
			Helper.GD().addCurrentMoveCommand(1);
			Helper.GD().audioSourcePlayer.PlayWithName("ADDmove");
		}
	}

	void Close()
	{
		if (cnt >= 6)
		{
			moreGroupEffect.SetActive(false);
			moreGroupEffect1.SetActive(false);

			moreGroupCharge.SetActive(false);
			GetComponent<Animation>().Stop();

			// After 0.4s the object scales to zero over 0.3s and is deactivated 0.3s later, which
			// runs OnDisable.
			Helper.DW(0.4f, () =>
			{
				transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
				Helper.DW(0.3f, () =>
				{
					gameObject.SetActive(false);
				});

			});
		}
		else
		{
			moreGroupEffect.SetActive(true);
			moreGroupEffect1.SetActive(true);
			moreGroupCharge.SetActive(true);
		}

	}

}
