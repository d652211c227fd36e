/*
 * Runs the timed clearing of one matched group of blocks. Blocks are queued with
 * AddNeedCleanBlock, then StartClean runs the CleanBlock coroutine on the given GameController.
 * The coroutine waits, clears obstacles next to the group, and in collect levels flies collectable
 * blocks out. It then merges groups of four or more into one special block, awards score, and
 * hands the remaining blocks to RemoveAllBlockFromStage. RemoveAllBlockFromStage either destroys
 * each block or steps its cover or obstacle down one level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class CleanController {
	/// <summary>
	/// Set by StartClean and used by the coroutine and its helpers; it must be set before
	/// CleanBlock runs.
	/// </summary>
	GameController _gameController;
	/// <summary>
	/// Created lazily by the first AddNeedCleanBlock; while it is null, StartClean does nothing.
	/// CleanBlock and RemoveAllBlockFromStage remove entries as they handle them.
	/// </summary>
	List<Block> _blockList;
	/// <summary>
	/// Seconds CleanBlock waits before doing anything; zero or less skips the wait.
	/// </summary>
	private float _cleanDelay = 0.5f;
	/// <summary>
	/// When true, a group larger than three is not merged into a special block, and every block
	/// gets the plain clean effect.
	/// </summary>
	private bool _IsNotDoCombine = false;
	/// <summary>
	/// Set once any collected block fires its special effect; it stops the "Destroy" sound for a
	/// three-block group.
	/// </summary>
	private bool isTriggerBlockEffect = false;

	public CleanController(){
	}
	public void AddNeedCleanBlock(Block block){
		if (_blockList == null) {
			_blockList = new List<Block>();
		}
		_blockList.Add(block);
	}

	public void StartClean(GameController gameController){
		if (_blockList != null) {
			_gameController = gameController;
			_gameController.StartCoroutine(CleanBlock());
		}
	}

	/// <summary>
	/// Stores the merge option and delay before starting, so they apply to the coroutine this call
	/// starts.
	/// </summary>
	public void StartClean(GameController gameController,bool isNotDoCombine,float cleanDelay = 0.5f){
		this._IsNotDoCombine = isNotDoCombine;
		this._cleanDelay = cleanDelay;
		StartClean (gameController);
	}

	/// <summary>
	/// Coroutine run through the GameController, so it can pause with WaitForSeconds between steps.
	/// </summary>
	IEnumerator CleanBlock(){
		if (_cleanDelay > 0) {
			yield return new WaitForSeconds (_cleanDelay);
		}
		List<Block> obstacleList = new List<Block> ();
		// Walks backwards so that removing an entry does not skip the next one.
		for (int i = _blockList.Count - 1; i >= 0; i--) {
			Block block = _blockList [i];
			// A block now owned by another CleanController is dropped, so only this controller's
			// blocks are handled.
			if (!block._cleanController.Equals (this)) {
				_blockList.Remove (block);
				continue;
			}
			block.StopAnim ();
			// Only plain candies that were not hit by a special effect break neighbouring
			// obstacles; obstacleList removes duplicates shared by adjacent blocks.
			if (!Helper.IsObstacleType (block.Type) && !Helper.IscollectType(block.Type) && !block.isHitByEffect) {
				List<Block> needCleanObstacleList = _gameController.GetNeedRemoveSurroundObstacle (block.Pos);
				foreach (Block obstacle in needCleanObstacleList) {
					if (!obstacleList.Contains (obstacle)) {
						obstacleList.Add (obstacle);
					}
				}

			}
		}

		if (obstacleList.Count > 0) {
			Helper.GC ().CleanBlocks (obstacleList);
		}

		// In collect levels, every collectable block is marked PendingForCollect before any is
		// flown out.
		if (GameData.SD ().type == LevelType.CollectModel)
		{
			if (this._blockList.Count > 0) {
				bool isHadCollectBlock = false;

				for (int i = this._blockList.Count() - 1; i >= 0; i--)
				{
					Block block = _blockList [i];
					if (((CollectGameController)_gameController).IsCollectable (block)) {
						block.State = BlockState.PendingForCollect;
						isHadCollectBlock = true;
						continue;
					}

				}
				if (isHadCollectBlock) {
					// The list is ordered by grid position, using the first block's column to
					// choose the sort. Above column 5 the key column − row sorts descending;
					// otherwise column + row sorts ascending. The +10 in both keys does not change
					// the order.
					if (_blockList [0].Pos.column > 5) {
						_blockList.Sort (delegate(Block b1, Block b2) {
							return (b2.Pos.column + 10 - b2.Pos.row).CompareTo ((b1.Pos.column + 10 - (b1.Pos.row)));
						});
					} else {
						_blockList.Sort (delegate(Block b1, Block b2) {
							return (b1.Pos.column + 10 + (b1.Pos.row)).CompareTo ((b2.Pos.column + 10 + (b2.Pos.row)));
						});
					}
					bool isLeft = false;
					// The first block after sorting decides the fly direction: left when its
					// column is above 4.
					if (_blockList [0].Pos.column > 4) {
						isLeft = true;
					}
					// Goes from the back so that removing a collected block keeps the earlier
					// indices valid.
					for (int i = this._blockList.Count - 1; i >= 0; i--)
					{
						Block block = this._blockList [i];
						bool isCollected = ((CollectGameController)_gameController).StartCollectBlock (block, isLeft);
						BlockEffect effect = BlockEffect.None;
						// A block's own BlockCount picks the special effect it fires: 4 Boom, 5
						// Star, 6 or more Cross.
						switch (block.BlockCount) {
						case 4:
							effect = BlockEffect.Boom;
							break;
						case 5:
							effect = BlockEffect.Star;
							break;
						default:
							if (block.BlockCount >= 6) {
								effect = BlockEffect.Cross;
							}
							break;
						}
						if (effect != BlockEffect.None) {
							_gameController.BlockEffectWork (block, effect);
							isTriggerBlockEffect = true;
						}
						// Each collected block scores a fixed 90 and leaves the list, with a 0.1 s
						// gap between flights. Blocks that are not collected stay in the list for
						// normal clearing.
						if (isCollected) {
							int collectScore = 90;
							GameData.Instance.UiController.showScoreLabelAt (block.transform.position, collectScore, block.Type);
							_gameController.CurrentPlayerScore += collectScore;
							_blockList.Remove(block);
							yield return new WaitForSeconds (0.1f);
						}
					}
				}
			}
		}
	
		Vector2 scorePos = Vector2.zero;
		BlockType scoreType = BlockType.type1;
		// Counted after collection, so collected blocks do not count toward the merge or the
		// score.
		int blockCount = this._blockList.Count;
		if (this._blockList.Count > 0) {
			scorePos = _blockList [0].transform.position;
			if (this._blockList.Count > 3 && !_IsNotDoCombine) {

				// The lowest block (highest row) becomes the merge target at index 0. If it
				// already carried a special, that effect fires before it is upgraded.
				_blockList.Sort (delegate(Block b1, Block b2) {
					return b2.Pos.row.CompareTo (b1.Pos.row);
				});
				float combinTime = 0.2f;
				Block combinBlock = _blockList [0];
				BlockEffect effect = BlockEffect.None;
				switch (combinBlock.BlockCount) {
				case 4:
					effect = BlockEffect.Boom;
					break;
				case 5:
					effect = BlockEffect.Star;
					break;
				default:
					if (combinBlock.BlockCount >= 6) {
						effect = BlockEffect.Cross;
					}
					break;
				}
				if (effect != BlockEffect.None) {
					_gameController.BlockEffectWork (combinBlock, effect);
				}
				for (int i = this._blockList.Count - 1; i >= 0; i--)
				{
					Block block = _blockList [i];
					// Blocks under bubble or chocolate covers do not slide into the target; they
					// only show the clean effect.
					if (block.BlockIceType != IceType.coverBubble && block.BlockIceType != IceType.coverDoubleBubble &&block.BlockIceType != IceType.coverChoco) {
						block.State = BlockState.Combine;
						Vector2 targetPos = block._sprite.transform.InverseTransformPoint (combinBlock.transform.position);
						block._sprite.transform.DOLocalMove (targetPos, combinTime);
					} else {
						BlockCleanEffect (block);
					}
				}
                // The target's BlockCount becomes the group size, including itself. For example, 5
                // blocks give it a Star.
                combinBlock.BlockCount = this._blockList.Count;

                switch (combinBlock.BlockCount) {
				case 4:
					Helper.GD ().audioSourcePlayer.PlayWithName ("CreateBoom");
					break;
				case 5:
					Helper.GD ().audioSourcePlayer.PlayWithName ("CreateStar");
					break;
				default:
					if (combinBlock.BlockCount >= 6) {
						Helper.GD ().audioSourcePlayer.PlayWithName ("CreateCross");
					}
					break;
				}

				// The effect icon is hidden during the 0.2 s slide and shown again after it.
				combinBlock._effectIconSprite.SetActive (false);
				yield return new WaitForSeconds (combinTime);
				combinBlock._effectIconSprite.SetActive (true);
				combinBlock.BlockIceType = IceType.none;
				// Taking the target out of the list keeps it on the board as the new special
				// block, and it then falls.
				_blockList.Remove (combinBlock);
				combinBlock.State = BlockState.Falling;
				if (combinBlock) {
					_gameController.ChangeBlockToFall ();
				}

				scorePos = combinBlock.transform.position;
				scoreType = combinBlock.Type;
			}
			// For three blocks, sorting by row + column descending puts the middle block at index
			// 1, where the score label appears.
			if (blockCount == 3) {
				_blockList.Sort (delegate(Block b1, Block b2) {
					return (b2.Pos.row + b2.Pos.column).CompareTo ((b1.Pos.row + b1.Pos.column));
				});
				scorePos = _blockList [1].transform.position;
				scoreType = _blockList [1].Type;
			}
			if (blockCount == 1) {
				scorePos = _blockList [0].transform.position;
				scoreType = _blockList [0].Type;
			}

			// Only block types whose value is below 7 award points.
			if ((int)scoreType < 7) {
				int score = 0;
				// More than three blocks score 60 doubled once for each block above three: 4 give
				// 120 and 5 give 240. Two blocks give 40 and three give 60. A single block is
				// forced to 60.
				int addTime = blockCount - 3;
				if (blockCount > 3) {
					score = 60;
					for (int i = 0; i < addTime; ++i) {
						score = score * 2;
					}
				} else {
					score = blockCount * 20;
				}
				if (blockCount == 1) {
					score = 60;
				}
					
				GameData.Instance.UiController.showScoreLabelAt (scorePos, score, scoreType);
				_gameController.CurrentPlayerScore += score;
			}

			// Merged groups already animated their blocks, so only unmerged groups get the
			// per-block clean effect here.
			if (blockCount <= 3 || _IsNotDoCombine) {
				for (int i = this._blockList.Count - 1; i >= 0; i--)
				{
					Block block = _blockList [i];
					BlockCleanEffect (block);
				}
			}
			RemoveAllBlockFromStage ();
		}
	}

	void BlockCleanEffect(Block block){
		if (block != null) {
			Vector2 position = block.transform.position;
			BlockType blockType = block.Type;
			IceType iceType = block.BlockIceType;
			GameData.Instance.UiController.ShowCleanEffectAt(position, blockType, iceType);
		}
	}
	void RemoveAllBlockFromStage(){
		// The "Destroy" sound plays only for a plain three-block clear that was not merged and
		// fired no special effect.
		if ((_blockList.Count () == 3) && _blockList [0].State != BlockState.Combine && !isTriggerBlockEffect) {
			Helper.DW (0.01f, () => {
				Helper.GD ().audioSourcePlayer.PlayWithName ("Destroy");
			});
		}
		bool hasDestroy = false;
		// Takes blocks from the end until the list is empty. A special block in the group fires
		// its effect before its own removal.
		while (_blockList.Count > 0) {
			Block removedBlock = _blockList [_blockList.Count - 1];
			BlockEffect effect = BlockEffect.None;
			switch (removedBlock.BlockCount) {
			case 4:
				effect = BlockEffect.Boom;
				break;
			case 5:
				effect = BlockEffect.Star;
				break;
			default:
				if (removedBlock.BlockCount >= 6) {
					effect = BlockEffect.Cross;
				}
				break;
			}
			if (effect != BlockEffect.None) {
				_gameController.BlockEffectWork (removedBlock, effect);
			}
			if (removedBlock.State == BlockState.Cleaning) {
				int discore = 0;
				// Plain, uncovered, non-obstacle blocks are hidden at once and removed from the
				// stage after 0.5 s.
				if (removedBlock.BlockIceType != IceType.coverBubble && removedBlock.BlockIceType != IceType.coverDoubleBubble && removedBlock.BlockIceType != IceType.coverChoco && !Helper.IsObstacleType(removedBlock.Type) && !Helper.IscollectType(removedBlock.Type)) {
					removedBlock.State = BlockState.InDisappear;
					removedBlock.gameObject.SetActive (false);
					Helper.DW (0.5f, delegate() {
						_gameController.RemoveBlockFromStage (removedBlock);
					});
					hasDestroy = true;
				}else{
					// A single bubble or chocolate cover is stripped after 0.2 s. The block then
					// goes back to Normal and runs the cleaning check again.
					if (removedBlock.BlockIceType == IceType.coverChoco ||removedBlock.BlockIceType == IceType.coverBubble) {
						Helper.DW (0.2f, delegate() {
							removedBlock.BlockIceType = IceType.none;
							removedBlock.State = BlockState.Normal;
							removedBlock.isHitByEffect = false;
							Helper.GC().BlockCleaningWork(new List<Block>(){removedBlock});
						});
					}else if(removedBlock.BlockIceType == IceType.coverDoubleBubble){
						// A double bubble drops to a single bubble, sprite included, instead of
						// being removed.
						Helper.DW (0.2f, delegate() {
							removedBlock.coverSprite.GetComponent<SpriteRenderer>().sprite = Helper.GD()._IceSprites[(int)IceType.coverBubble];
							removedBlock.BlockIceType = IceType.coverBubble;
							removedBlock.State = BlockState.Normal;
							removedBlock.isHitByEffect = false;
							Helper.GC().BlockCleaningWork(new List<Block>(){removedBlock});
						});
					}
					else {
						// Stone and last-level cookies are removed. Higher cookie levels and
						// iceLeafs each drop one level; iceLeafs becomes blueIce.
						if (removedBlock.Type == BlockType.stone || removedBlock.Type == BlockType.cookie1) {
							removedBlock.State = BlockState.InDisappear;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
							Helper.DW (0.1f, delegate () {
								_gameController.RemoveBlockFromStage (removedBlock);
							});
							Helper.GC().BlockCleaningWork(new List<Block>(){removedBlock});
						}
						else if(removedBlock.Type == BlockType.blueIce){ 
							removedBlock.State = BlockState.InDisappear;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Normal;
							});
							removedBlock.isHitByEffect = false;
							Helper.DW (0.1f, delegate () {
								_gameController.RemoveBlockFromStage (removedBlock);
							});
							Helper.GC().BlockCleaningWork(new List<Block>(){removedBlock});
						}
						else if (removedBlock.Type == BlockType.cookie2) {
							removedBlock.State = BlockState.InDisappear;
							removedBlock.Type = BlockType.cookie1;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.cookie3) {
							removedBlock.State = BlockState.InDisappear;
							removedBlock.Type = BlockType.cookie2;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.cookie4) {
							removedBlock.State = BlockState.InDisappear;
							removedBlock.Type = BlockType.cookie3;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.cookie5) {
							removedBlock.State = BlockState.InDisappear;
							removedBlock.Type = BlockType.cookie4;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.iceLeafs) {
							removedBlock.State = BlockState.InDisappear;
							removedBlock.Type = BlockType.blueIce;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Normal;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.collect2 || removedBlock.Type == BlockType.collect3) {
							removedBlock.State = BlockState.InDisappear;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
						}
						else if (removedBlock.Type == BlockType.mysteryItem) {
							removedBlock.State = BlockState.InDisappear;
							Helper.DW (0.05f, delegate() {
								removedBlock.State = BlockState.Suspend;
							});
							removedBlock.isHitByEffect = false;
							mysteryItemEffect (removedBlock);
							Helper.DW (0.2f, delegate () {
								_gameController.RemoveBlockFromStage (removedBlock);
							});
						}
					}
				}
				if (discore > 0) {
					Vector2 pos = removedBlock.transform.position;
					Helper.GC ().CurrentPlayerScore += discore;
					GameData.Instance.UiController.showScoreLabelAt (pos, discore, removedBlock.Type);
				}

			} else {
				// Blocks no longer in the Cleaning state are removed without effects.
				_gameController.RemoveBlockFromStage (removedBlock);
			}
			_blockList.Remove (removedBlock);
		}
		if (this._blockList.Count > 0) {
			if (hasDestroy) {
				Helper.DW (0.55f, () => {
					_gameController.BlockCleaningWork (this._blockList);
				});
			} else {
				_gameController.BlockCleaningWork (this._blockList);
			}
		}
	}

	/// <summary>
	/// Picks 1 to 3 random candies (the upper bound 4 is exclusive) that are Normal, uncovered and
	/// not specials of count 4–6. Each tried index is dropped, so no block is picked twice. Fewer
	/// are picked if the board runs out of candidates.
	/// </summary>
	void mysteryItemEffect(Block block){
		List<Block> blockList = Helper.GC ()._blockDic.Values.ToList ();
		int times = Random.Range (1, 4);
		List<Block> mysteryBlocks = new List<Block> ();
		while (times > 0 && blockList.Count() > 0) {
			int index = Random.Range (0, blockList.Count ());
			Block mB = blockList [index];
			if (mB != null && Helper.GC ().IsCandyBall (mB.Type) && mB.State == BlockState.Normal && mB.BlockIceType == IceType.none && mB.BlockCount != 4 && mB.BlockCount != 5 && mB.BlockCount != 6) {
				mysteryBlocks.Add (mB);
				times -= 1;
			}
			blockList.RemoveAt (index);
		}
		foreach (Block mB in mysteryBlocks) {
			mB.State = BlockState.InDisappear;
			// After the 0.55 s flight, the cover is applied only if the block is still InDisappear
			// and has a cover sprite. Otherwise it was changed meanwhile and is left as is.
			Helper.DW (0.55f, delegate() {
				if (mB.State == BlockState.InDisappear && mB.coverSprite != null) {
					mB.State = BlockState.Normal;
					mB.BlockIceType = IceType.coverChoco;
					mB.coverSprite.SetActive (true);
					Helper.GC ().BlockCleaningWork (new List<Block> () { mB });
				}
			});
			// The flying effect starts at the mystery block and moves to the target over 0.5 s. It
			// is destroyed at 0.55 s, matching when the cover appears.
			GameObject mysteryEffect = Helper.UC ().GetMysteryEffect ();
			mysteryEffect.transform.position = block.transform.position;
			mysteryEffect.GetComponent<Canvas> ().overrideSorting = true;
			mysteryEffect.transform.DOMove (mB.transform.position, 0.5f).SetEase (Ease.OutSine);
			mysteryEffect.transform.DOScale (new Vector2 (1, 1), 0.5f).SetEase (Ease.OutBack);
			Helper.DW (0.55f, delegate() {
				Object.Destroy (mysteryEffect);
			});
		}
	}
}
