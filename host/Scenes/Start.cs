// The "Start" scene, and the persistent GameData object it holds.
using UnityEngine;

public static partial class Scenes
{
    // Blocks, tiles, groups and effects the GameData object hands to the Level scene (owner: the Level builder).
    static partial void LevelPrefabs(GameData gd);

    static void BuildStart()
    {
        Camera();
    }
}
