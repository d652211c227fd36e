// The "Map" scene.
using UnityEngine;

public static partial class Scenes
{
    static void BuildMap()
    {
        Camera();
    }
}
