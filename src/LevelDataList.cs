/*
 * ScriptableObject asset that stores the game's LevelUnitData entries as one list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelDataList : ScriptableObject
{
    public List<LevelUnitData> item;

    private void Start()
    {

    }

    private void Update()
    {

    }
}
