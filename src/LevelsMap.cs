/*
 * The level map: one MapLevel per level of GameData's level list, laid out under content. Level 1 is always
 * open and level n opens once level n-1 is cleared (0 to 3 stars recorded; -1 is never played). Stars are
 * kept through the static progress manager, which stores them in the save data, so CompleteLevel works from
 * the Level scene too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsMap : MonoBehaviour
{
    public static event EventHandler<LevelReachedEventArgs> LevelReached;
    public static event EventHandler<LevelReachedEventArgs> LevelSelected;

    private static LevelsMap _instance;
    private static IMapProgressManager _mapProgressManager = new SaveDataMapProgressManager();

    public MapLevel mapLevelPrefab;
    public Transform content;
    public Transform character;
    public float levelSpacing = 150f;
    public int lastUnlockedNumber = 1;

    private List<MapLevel> mapLevels = new List<MapLevel>();
    private bool isInitComplete;

    public bool IsClickEnabled { get; set; } = true;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        StartCoroutine(Init());
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    IEnumerator Init()
    {
        while (Helper.GD() == null)
        {
            yield return null;
        }
        int count = Helper.GD()._levelDataList.item.Count;
        for (int i = 1; i <= count; i++)
        {
            MapLevel mapLevel = Instantiate(mapLevelPrefab, content);
            mapLevel.name = "Level" + i;
            mapLevel.transform.localPosition = new Vector3(0, levelSpacing * (i - 1), 0);
            mapLevel.gameObject.SetActive(true);
            mapLevels.Add(mapLevel);
        }
        Refresh();
        isInitComplete = true;
    }

    private void Refresh()
    {
        for (int i = 1; i <= mapLevels.Count; i++)
        {
            bool isLocked = i > 1 && _mapProgressManager.LoadLevelStarsCount(i - 1) < 0;
            if (!isLocked)
            {
                lastUnlockedNumber = i;
            }
            mapLevels[i - 1].UpdateState(i, _mapProgressManager.LoadLevelStarsCount(i), isLocked);
        }
    }

    public MapLevel GetLevel(int number)
    {
        return number >= 1 && number <= mapLevels.Count ? mapLevels[number - 1] : null;
    }

    public static bool IsInitComplete()
    {
        return _instance != null && _instance.isInitComplete;
    }

    /// <summary>
    /// Moves the character to the level (the last one when number is past the end) and raises LevelReached.
    /// </summary>
    public static void GoToLevel(int number)
    {
        MapLevel mapLevel = _instance.GetLevel(Mathf.Min(number, _instance.mapLevels.Count));
        if (_instance.character != null)
        {
            _instance.character.position = mapLevel.transform.position;
        }
        if (LevelReached != null)
        {
            LevelReached(_instance, new LevelReachedEventArgs(mapLevel.Number));
        }
    }

    public static void CompleteLevel(int number, int starsCount)
    {
        if (starsCount < 0 || starsCount > 3)
        {
            Debug.LogWarning("CompleteLevel: level " + number + " with " + starsCount + " stars is ignored");
            return;
        }
        if (starsCount > _mapProgressManager.LoadLevelStarsCount(number))
        {
            _mapProgressManager.SaveLevelStarsCount(number, starsCount);
        }
        if (_instance != null)
        {
            _instance.Refresh();
        }
    }

    public static void OnLevelClick(MapLevel mapLevel)
    {
        if (_instance.IsClickEnabled && !mapLevel.IsLocked && LevelSelected != null)
        {
            LevelSelected(_instance, new LevelReachedEventArgs(mapLevel.Number));
        }
    }
}

public class LevelReachedEventArgs : EventArgs
{
    public int Number { get; private set; }

    public LevelReachedEventArgs(int number)
    {
        Number = number;
    }
}

/// <summary>
/// Keeps the map's stars in GameSaveData.starData; a level never played has -1.
/// </summary>
public class SaveDataMapProgressManager : IMapProgressManager
{
    public int LoadLevelStarsCount(int level)
    {
        return Helper.SV().GetStarData(level);
    }

    public void SaveLevelStarsCount(int level, int starsCount)
    {
        Helper.SV().SetStarData(level, starsCount);
    }

    public void ClearLevelProgress(int level)
    {
        Helper.SV().DeleteStarData(level);
    }
}
