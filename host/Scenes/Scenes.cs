// Registers the three scenes the scripts load by name.
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Start", BuildStart);
        Engine.RegisterScene("Map", BuildMap);
        Engine.RegisterScene("Level", BuildLevel);
    }
}
