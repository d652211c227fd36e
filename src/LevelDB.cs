/*
 * Loads a level's JSON text from Resources and deserializes it into LevelData.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using DG.Tweening;

public class LevelDB
{ 
    private static string _L_path = "Levels/";

    public static LevelData LoadLevelData(int level)
    {
        Debug.Log(_L_path + level);
        // Level 12 loads "Levels/12". A missing asset is logged and null is returned, while
        // malformed JSON is not caught here.
        TextAsset levelAsset = Resources.Load<TextAsset>(_L_path + level);
        if (levelAsset == null)
            Debug.Log("[LevelLoader]: Load error >>> No level " + level);
        else
        {
            String levelString = levelAsset.ToString();
            return JsonUtility.FromJson<LevelData>(levelString);
        }
        return null;
    }
}
