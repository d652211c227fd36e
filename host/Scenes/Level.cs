// The "Level" scene.
using UnityEngine;

public static partial class Scenes
{
    static void BuildLevel()
    {
        Camera();
    }
}
