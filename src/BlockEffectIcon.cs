/*
 * Shows the sprite for a tile's special effect: Star uses the first sprite and Cross the second,
 * while any other effect, Boom included, leaves the current sprite unchanged.
 */
using UnityEngine;

public class BlockEffectIcon : MonoBehaviour
{
	public Sprite[] _blockIconSp;

	BlockEffect _type;

	public BlockEffect Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			Sprite sp = null;
			switch (_type)
			{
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
