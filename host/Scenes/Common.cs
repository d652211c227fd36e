// What every scene holds: the main camera and the event system.
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    /// <summary>
    /// Tagged MainCamera so Camera.main, which GameHost.Touch uses, finds it; the event system
    /// comes with it, so every scene calling this gets one.
    /// </summary>
    public static Camera Camera()
    {
        var go = Kit.Go("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        var cam = go.AddComponent<Camera>();
        Kit.Go("EventSystem").AddComponent<EventSystem>();
        return cam;
    }
}

public static partial class Scenes
{
    /// <summary>
    /// A root UI object with canvas, scaler and raycaster.
    /// </summary>
    public static Transform Canvas(string name)
    {
        var go = Kit.Ui(name);
        go.AddComponent<Canvas>();
        go.AddComponent<UnityEngine.UI.CanvasScaler>();
        go.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        return go.transform;
    }
}
