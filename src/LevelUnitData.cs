/*
 * The data of one level: its kind, moves, score goals, board layout (squareBlockList[column].listItem[row],
 * column 1..maxRowAndColumn.column, row 1..maxRowAndColumn.row, index 0 unused) and the weighted tables that
 * drive spawning, drops and collect goals. LevelData is the same record read from a level file by LevelDB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelUnitData
{
    public LevelType type;
    public int levelMoveNum;
    public int targetScore;
    public int starFactor;
    public BlockPos maxRowAndColumn;
    public List<SquareBlockColumn> squareBlockList = new List<SquareBlockColumn>();
    public float blockFallSpeed = 1f;
    public bool isDropDownBlock;
    public Vector2Int dropDownNum;
    public Vector2Int dropDownTime;
    /// <summary>"blockType:iceType" keys; the palette for random cells (values unused).</summary>
    public StringIntDictionary randomRateDic = new StringIntDictionary();
    /// <summary>"blockType[:iceType]" → percent weight of a falling group's block colour.</summary>
    public StringIntDictionary blockTypeRateDic = new StringIntDictionary();
    /// <summary>"groupType" → percent weight of a group shape.</summary>
    public StringIntDictionary groupTypeRateDic = new StringIntDictionary();
    /// <summary>"blockType:iceType" → percent chance of each dropped block.</summary>
    public StringIntDictionary dropRateDic = new StringIntDictionary();
    /// <summary>"blockType:iceType" → number to collect; key order is the goal slot order.</summary>
    public StringIntDictionary collectModelTargetDic = new StringIntDictionary();
}

[Serializable]
public class LevelData : LevelUnitData
{
}

/// <summary>
/// One board column of a level layout.
/// </summary>
[Serializable]
public class SquareBlockColumn
{
    public List<SquareBlock> listItem = new List<SquareBlock>();
}

/// <summary>
/// A string → int table kept as two parallel lists, since dictionaries are not serialized.
/// dictionary is built from the lists on first use and again after each deserialization.
/// </summary>
[Serializable]
public class StringIntDictionary : ISerializationCallbackReceiver
{
    public List<string> keys = new List<string>();
    public List<int> values = new List<int>();

    [NonSerialized]
    private Dictionary<string, int> _dictionary;

    public Dictionary<string, int> dictionary
    {
        get
        {
            if (_dictionary == null)
            {
                _dictionary = new Dictionary<string, int>();
                for (int i = 0; i < keys.Count; i++)
                {
                    _dictionary[keys[i]] = values[i];
                }
            }
            return _dictionary;
        }
    }

    public void OnBeforeSerialize()
    {
        if (_dictionary != null)
        {
            keys = new List<string>(_dictionary.Keys);
            values = new List<int>(_dictionary.Values);
        }
    }

    public void OnAfterDeserialize()
    {
        _dictionary = null;
    }
}
