/*
 * A board tile that keeps its grid position, colour and covering in a BlockData and updates its
 * sprites when they change. Setting Pos also updates the game controller's block lookup key.
 * LateUpdate recomputes Pos from the world position every frame, so moving the transform moves the
 * tile in that lookup. BlockCount shows an effect icon from 4 upward and adds the booster effect
 * once per tile. BlockPos and BlockData are the serializable grid coordinate and tile state.
 */
using UnityEngine;

public class Block : MonoBehaviour
{

	public GameObject text;
	public GameObject _sprite;
	public CleanController _cleanController;
	public GameObject _effectIconSprite;
	public GameObject _boosterEffect;



	Vector3 prePos;
	public bool IsDropDownBlock = false;
	public bool blockIsInGroup = false;
	public GameObject coverSprite;
	public bool isHitByEffect = false;
	Animator spAnimator;

	public bool isRandomBlock = false;
	private bool blockHadEffect = false;

	int blockCount = 0;
	BlockData _blockDate = new BlockData();
	BlockState _state = BlockState.Suspend;
	public BlockPos Pos
	{
		get
		{
			return _blockDate.pos;
		}
		set
		{
			// The key update is called while _blockDate.pos still holds the old position.
			Helper.GC().UpdateBlockDicKey(this, value);
			_blockDate.pos = value;
		}
	}

	public BlockType Type
	{
		get
		{
			return _blockDate.type;
		}
		set
		{
			_blockDate.type = value;
			ChangeColor();
		}
	}

	public BlockData BlockData
	{
		get
		{
			return _blockDate;
		}
		set
		{
			// Only the type is taken from the assigned value; its position and ice type are
			// ignored, and the stored object is kept.
			Type = value.type;
		}
	}

	public void ForceUpdataBlockPos()
	{
		// This writes the position directly and uses the forced key update instead of going
		// through the Pos setter.
		_blockDate.pos = Helper.GC().getBlockPosByRealPos(transform.position);
		Helper.GC().ForceUpdateBlockDicKey(this, _blockDate.pos);
	}

	public BlockState State
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}

	public int BlockCount
	{
		get
		{
			return blockCount;
		}
		set
		{
			blockCount = value;

			// 4 shows Boom, 5 Star, and 6 or more Cross. The booster effect is created only the
			// first time, so going from 4 to 6 changes the icon but adds no second effect. Counts
			// below 4 change nothing shown.
			if (blockCount == 4)
			{
				_effectIconSprite.SetActive(true);
				_effectIconSprite.transform.position = transform.position;
				_effectIconSprite.GetComponent<BlockEffectIcon>().Type = BlockEffect.Boom;

				if (!blockHadEffect)
				{
					GameObject effect = Instantiate(_boosterEffect, transform);
					effect.transform.position = transform.position;
					blockHadEffect = true;
				}
			}
			if (blockCount == 5)
			{
				_effectIconSprite.SetActive(true);
				_effectIconSprite.transform.position = transform.position;
				_effectIconSprite.GetComponent<BlockEffectIcon>().Type = BlockEffect.Star;

				if (!blockHadEffect)
				{
					GameObject effect = Instantiate(_boosterEffect, transform);
					effect.transform.position = transform.position;
					blockHadEffect = true;
				}
			}
			if (blockCount >= 6)
			{
				_effectIconSprite.SetActive(true);
				_effectIconSprite.transform.position = transform.position;
				_effectIconSprite.GetComponent<BlockEffectIcon>().Type = BlockEffect.Cross;

				if (!blockHadEffect)
				{
					GameObject effect = Instantiate(_boosterEffect, transform);
					effect.transform.position = transform.position;
					blockHadEffect = true;
				}
			}

		}
	}

	public IceType BlockIceType
	{
		get
		{
			return _blockDate.iceType;
		}
		set
		{
			_blockDate.iceType = value;

			// Bubble only activates the cover. Choco and double bubble swap in sprites 5 and 7
			// without changing whether the cover is active. Any other type hides the cover if it
			// exists.
			if (_blockDate.iceType == IceType.coverBubble)
			{
				coverSprite.SetActive(true);
			}
			else if (_blockDate.iceType == IceType.coverChoco)//choco
			{
				coverSprite.GetComponent<SpriteRenderer>().sprite = Helper.GD()._IceSprites[(int)IceType.coverChoco];
			}
			else if (_blockDate.iceType == IceType.coverDoubleBubble)//DoubleBubble
			{
				coverSprite.GetComponent<SpriteRenderer>().sprite = Helper.GD()._IceSprites[(int)IceType.coverDoubleBubble];
			}
			else if (coverSprite != null)
			{
				coverSprite.SetActive(false);
			}
		}
	}


	public void ChangeColor()
	{
		// The sprite is indexed by the enum's integer value, so _blockSprites needs an entry for
		// each BlockType used.
		Sprite sp = GameData.Instance._blockSprites[(int)Type];

		_sprite.GetComponent<SpriteRenderer>().sprite = sp;
	}

	/// <summary>
	/// Unlike the Type setter, this leaves the shown sprite unchanged.
	/// </summary>
	public void SetBlockTypeWithoutChangeColor(BlockType type)
	{
		_blockDate.type = type;
	}

	// Use this for initialization
	void Start()
	{
		text.GetComponent<Renderer>().sortingLayerName = "UI";
		spAnimator = _sprite.GetComponent<Animator>();
	}


	public void LateUpdate()
	{
		// Pos is recomputed on both branches; the check only decides whether prePos is updated,
		// which happens only when the tile is not falling.
		if (!prePos.Equals(transform.position) && _state != BlockState.Falling)
		{
			prePos = transform.position;
			Pos = Helper.GC().getBlockPosByRealPos(transform.position);
		}
		else
		{
			Pos = Helper.GC().getBlockPosByRealPos(transform.position);
		}
	}


	public void DropDownAnim()
	{
		if (spAnimator != null)
		{
			spAnimator.enabled = true;
			spAnimator.Play("DropDown", 0, 0f);
		}
	}

	public void CleanAnim()
	{
		spAnimator.enabled = true;
		// A random start point between 0 and 1 keeps cleared tiles from animating in step.
		spAnimator.Play("AnimClean", 0, Random.Range(0f, 1f));
	}

	public void StopAnim()
	{
		// Rebind resets the animated properties before the Animator is disabled.
		spAnimator.Rebind();
		spAnimator.enabled = false;
	}
}


/// <summary>
/// Block position.
/// </summary>
[System.Serializable]
public struct BlockPos
{
	public int column;

	public int row;

	public BlockPos(int columnValue, int rowValue)
	{
		column = columnValue;
		row = rowValue;
	}

	public bool IsEqualPos(BlockPos pos)
	{
		// Two positions match only when both column and row are equal.
		return (column == pos.column && row == pos.row);
	}
}

/// <summary>
/// Blocks the data.
/// </summary>
[System.Serializable]
public class BlockData
{
	public BlockPos pos;
	/// <summary>
	/// A new tile state starts empty with no ice.
	/// </summary>
	public BlockType type = BlockType.empty;
	public IceType iceType = IceType.none;
}
