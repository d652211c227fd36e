/*
 * Shows the sprite for a tile's special effect: Star uses the first sprite and Cross the second,
 * while Boom uses the sprite the icon started with.
 */
using UnityEngine;

public class BlockEffectIcon : MonoBehaviour
{
	public Sprite[] _blockIconSp;

	BlockEffect _type;
	Sprite _boomSp;

	public BlockEffect Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			if (_boomSp == null) _boomSp = GetComponent<SpriteRenderer>().sprite;
			Sprite sp = null;
			switch (_type)
			{
				case BlockEffect.Boom:
					sp = _boomSp;
					break;
				case BlockEffect.Star:
					sp = _blockIconSp[0];
					break;
				case BlockEffect.Cross:
					sp = _blockIconSp[1];
					break;
			}

			if (sp)
			{
				GetComponent<SpriteRenderer>().sprite = sp;
			}
		}
	}

}
