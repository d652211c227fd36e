/*
 * Drives one goal entry: an icon, a goal-count label, a result label, and a linked result panel of
 * three count labels. Setting goalCount or resultCount writes its label at once, so those Text
 * references must be assigned first. The count-down method lowers resultCount and sets
 * _blockGoalComplete at zero. The panel methods animate the panel labels and add bonuses to them
 * and to resultCount.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GoalBlockUI : MonoBehaviour
{
	[SerializeField] private BlockType _blockType;
	[SerializeField] private Text _goalCountLbl;
	[SerializeField] private Image _goalIcon;
	[SerializeField] private Text _resultLbl;

	[SerializeField] private GoalBlockResultPanel _goalResultPanel;

	public BlockType blockType
	{
		set
		{
			_blockType = value;
		}
		get
		{
			return _blockType;
		}
	}
	private int _goalCount;
	public int goalCount
	{
		get
		{
			return _goalCount;
		}
		set
		{
			_goalCount = value;
			_goalCountLbl.text = _goalCount.ToString();
		}
	}
	private int _resultCount;
	public int resultCount
	{
		get
		{
			return _resultCount;
		}
		set
		{
			_resultCount = value;
			_resultLbl.text = _resultCount.ToString();
		}
	}

	private bool _blockGoalComplete;
	public bool blockGoalComplete
	{
		get
		{
			return _blockGoalComplete;
		}
		set
		{
			_blockGoalComplete = value;
		}
	}

	public Tweener UpdateResultCountAnimate()
	{
		return null;
	}

	public Tweener UpdateResultCurrentCountAnimate(bool animated = true)
	{
		// Without animation, a count of 3 becomes 2 at once. A count of 0 writes "0" to the goal
		// label and marks the goal complete, and a negative count changes nothing. This branch
		// runs even after completion.
		if (animated == false)
		{
			if (resultCount >= 1)
				UpdateCountLabelForcibly(resultCount - 1);
			else if (resultCount == 0)
			{
				_goalCountLbl.text = "0";
				_blockGoalComplete = true;
			}
			return null;
		}

		if (_blockGoalComplete)
			return null;

		// The decrement runs in OnComplete, so it reads resultCount when the 0.2 s grow ends, not
		// at call time. A count of 3 ends at 2, and two overlapping calls each subtract one from
		// the value current then.
		if (resultCount >= 1) 
		{
			return _goalIcon.transform.DOScale(1.2f, 0.2f).OnComplete ((()=>
				{
					UpdateCountLabelForcibly(resultCount-1);
					_goalIcon.transform.DOScale(0.8f, 0.2f);
				}));
		}
		else if(resultCount == 0)
		{
			// Completion is flagged before the tween starts, so a repeat call during the grow
			// returns null. OnComplete only rewrites resultCount with itself to refresh the result
			// label.
			_blockGoalComplete = true;
			return _goalIcon.transform.DOScale(1.2f, 0.2f).OnComplete ((()=>
				{
					UpdateCountLabelForcibly(resultCount);
					_goalIcon.transform.DOScale(0.8f, 0.2f);
				}));
		}
		return null;

	}

	public Tweener FadeAndScaleAnimate(float beginScale)
	{
		// Alpha 0 hides the icon before the fade. The start scale goes on this object's transform,
		// while the tweens act on the icon's.
		_goalIcon.color = new Color (1, 1, 1, 0);
		transform.localScale = new Vector3 (beginScale, beginScale, beginScale);
		return _goalIcon.transform.DOScale (0.8f, 0.4f).SetEase(Ease.OutQuad)
			.OnPlay(()=>_goalIcon.DOFade(1.0f, 0.3f).SetEase(Ease.OutQuad))
			.OnComplete (delegate {
				_goalIcon.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 0.5f, 0, 0).SetEase(Ease.InBack);
		});
	}

	/// <summary>
	/// 游戏完成时候结果显示。
	/// </summary>
	/// <returns>The result panel waitfor animate.</returns>
	public IEnumerator<Tweener> ResultPanelWaitForAnimate()
	{
		float localFontSize = _goalResultPanel._localCountLbl.fontSize;
		float arg = 1;
		// Copied into a local array so the 850 overrides leave GameConstant.easeJumpPower
		// unchanged. The source needs at least three elements.
		float[] localJumpPower = { GameConstant.easeJumpPower[0] , GameConstant.easeJumpPower[1], GameConstant.easeJumpPower[2]};
		// At font size 50 or more, all three jump powers become 850 and arg becomes 1.3. The count
		// label then punches by 0.65, and its final shrink takes 0.39 s.
		if (localFontSize >= 50) 
		{
			arg = 1.3f;
			localJumpPower[0] = 850.0f;
			localJumpPower[1] = 850.0f;
			localJumpPower[2] = 850.0f;
		}
		// Each tweener is only yielded, so any waiting between steps is up to the code that
		// advances the iterator. Each punch starts, in OnStart, a jump toward this object's
		// position.
		yield return _goalResultPanel._localCountLbl.transform.DOPunchScale (new Vector3 (0.7f, 0.7f, 0.7f), 0.3f)
			.OnStart(()=>_goalResultPanel._localCountLbl.transform.DOJump(transform.position, localJumpPower[0], 0, 0.3f).SetEase(Ease.OutSine));

		yield return _goalResultPanel._countLbl.transform.DOPunchScale (new Vector3 (0.5f*arg, 0.5f*arg, 0.5f*arg),0.3f)
			.OnStart(()=>_goalResultPanel._countLbl.transform.DOJump(transform.position, localJumpPower[1], 0, 0.3f).SetEase(Ease.OutSine));
		yield return _goalResultPanel._endCountLbl.transform.DOPunchScale (new Vector3 (0.8f, 0.8f, 0.8f), 0.3f)
			.OnStart(()=>_goalResultPanel._endCountLbl.transform.DOJump(transform.position, localJumpPower[2], 0, 0.3f).SetEase(Ease.OutSine));

		// Not yielded: this move runs alongside the scale yielded next, both after a 0.8 s delay.
		_goalResultPanel._localCountLbl.transform.DOMove(_goalResultPanel._topLineTran.position, 0.3f).SetEase(Ease.InBack).SetDelay(0.8f);
		yield return _goalResultPanel._localCountLbl.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.3f).SetEase(Ease.InBack).SetDelay(0.8f);


		yield return _goalResultPanel._countLbl.transform.DOMove(_goalResultPanel._topLineTran.position, 0.3f).SetEase(Ease.InBack).SetDelay(0.8f);
		yield return _goalResultPanel._countLbl.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.3f*arg).SetEase(Ease.InBack).SetDelay(0.8f);


		yield return _goalResultPanel._endCountLbl.transform.DOMove(_goalResultPanel._topLineTran.position, 0.3f).SetEase(Ease.InBack).SetDelay(0.8f);
		yield return _goalResultPanel._endCountLbl.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.3f).SetEase(Ease.InBack).SetDelay(0.8f);
	}

	/// <summary>
	/// 在过程中出现加分情况，先出现加上去的分，再加入到个数值
	/// </summary>
	/// <param name="arg">Argument.</param>
	public void BonusAnimate(int arg)
	{
		string changeStr;
		// Sign prefix for display: 5 shows "+5", 0 shows "+0", -3 shows "-3".
		if (arg >= 0) 
		{
			changeStr = "+" + arg;
		}
		else
		{
			changeStr = arg.ToString();
		}
		_goalResultPanel._localCountLbl.text = changeStr;
		// Convert.ToInt32 parses the label text. Non-integer text throws FormatException before
		// resultCount is changed.
		_goalResultPanel._countLbl.text = (System.Convert.ToInt32(_goalResultPanel._countLbl.text) + arg).ToString();
		_goalResultPanel._endCountLbl.text = (System.Convert.ToInt32(_goalResultPanel._endCountLbl.text) + arg).ToString();

		resultCount += arg;
	}

	public void UpdateCountLabelForcibly(int arrg)
	{
		Debug.LogFormat("Name:{0}, resultCount:{1}, Before UpdateCountLabelForcibly:{2}, Arrg:{3}, after:{4}", gameObject.name, resultCount, _goalCountLbl.text, arrg, resultCount-1);
		// Goes through the resultCount setter, so _resultLbl changes; _goalCountLbl is not
		// written.
		resultCount = arrg;
	}
}
