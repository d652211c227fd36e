// The host: plays Unity's part and the device's. It sets the device's language, registers the scene builders,
// loads "Start", runs frames and carries out the typed commands (click, type, tap, drag, wait, clip, show, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into game input; pointer and UI commands then step frames through Engine, so
/// the next command sees their effects.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Set by the Level scene builder; being static, it outlives scene changes, and Show calls it
    /// only while "Level" is active.
    /// </summary>
    public static Func<string> BoardView;

    /// <summary>
    /// The engine is reset first, the seed is set before any scene loads, and builders are
    /// registered before "Start" is loaded; the closing Step runs one frame before any command.
    /// </summary>
    public GameHost(string saveDir = null, int seed = 0, string lang = "English")
    {
        Engine.Reset(saveDir, true);
        I2.Loc.LocalizationManager.CurrentLanguage = lang;
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        Engine.LoadScene("Start");
        Engine.Step();
    }

    // Runs one command line; false when the app has quit.
    public bool Run(string line)
    {
        // Dropping empty entries makes runs of spaces harmless; blank lines and lines starting
        // with # do nothing and keep the host running.
        var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
        var inv = CultureInfo.InvariantCulture;
        switch (parts[0])
        {
            case "click": Report(Click(string.Join(" ", parts.Skip(1)))); break;
            case "type": Report(Type(parts[1], string.Join(" ", parts.Skip(2)))); break;
            case "tap": Tap(float.Parse(parts[1], inv), float.Parse(parts[2], inv)); break;
            case "drag": Drag(float.Parse(parts[1], inv), float.Parse(parts[2], inv), float.Parse(parts[3], inv), float.Parse(parts[4], inv)); break;
            case "wait": Wait(float.Parse(parts[1], inv)); break;
            case "clip": GUIUtility.systemCopyBuffer = string.Join(" ", parts.Skip(1)); break;
            case "show": Console.Write(Show()); break;
            case "quit": Quit(); return false;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
        // Engine may hold a quit request after any command, not only quit; false then ends
        // Program's read loop.
        return !Engine.QuitRequested;
    }

    static void Report(string error)
    {
        if (error != null) Console.WriteLine(error);
    }

    // Presses the active Button (or flips the Toggle) named name, as a tap on it would.
    public string Click(string name)
    {
        // Only active objects are searched, and when names repeat the first in hierarchy order
        // wins.
        var target = Kit.All().FirstOrDefault(go => go.name == name && (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null || go.GetComponent<Ricimi.AnimatedButton>() != null));
        if (target == null) return "no active button " + name;
        // The event goes straight to the object without a raycast, so screen position and anything
        // covering it don't matter.
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Engine.Step();
        return null;
    }

    public string Type(string name, string text)
    {
        var field = Kit.Find<InputField>(name);
        if (field == null) return "no active input field " + name;
        field.text = text;
        field.onEndEdit.Invoke(text);
        Engine.Step();
        return null;
    }

    static void Touch(float x, float y)
    {
        // Tap and drag take world coordinates, the units of the board printout's cells line; the
        // main camera turns them into screen space.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
    }

    public void Tap(float x, float y)
    {
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        Touch(x, y);
        // The button is held for one frame and released in the next, so code polling it sees
        // separate press and release frames.
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    public void Drag(float x1, float y1, float x2, float y2, int frames = 8)
    {
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
        Touch(x1, y1);
        Input.SetMouseButton(0, true);
        Engine.Step();
        // With 8 frames from (0, 0) to (4, 2) the pointer moves to (0.5, 0.25), (1, 0.5) and so on
        // up to (4, 2): ten frames counting press and release.
        for (int i = 1; i <= frames; i++)
        {
            Touch(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames);
            Engine.Step();
        }
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    public void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    public void Quit()
    {
        Engine.Quit();
    }

    // What a player sees: the scene, the open panels, every active Text and Button, and the board.
    public string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        var all = Kit.All().ToList();
        var panels = all.Where(go => go.GetComponents<MonoBehaviour>().Any(IsPanel)).Select(go => go.name);
        sb.AppendLine("panels: " + string.Join(", ", panels));
        foreach (var go in all)
        {
            var text = go.GetComponent<Text>();
            // Only enabled, non-empty Texts are listed; newlines become " / " so each text stays
            // on one line.
            if (text != null && text.enabled && text.text.Length > 0) sb.AppendLine("  " + go.name + ": " + text.text.Replace("\n", " / "));
        }
        // A Button is listed only when enabled and interactable; every Toggle is listed, marked
        // [x] when on and [ ] when off.
        var buttons = all.Where(go => (go.GetComponent<Button>() is Button b && b.enabled && b.interactable) || go.GetComponent<Toggle>() != null)
            .Select(go => go.GetComponent<Toggle>() is Toggle t ? go.name + (t.isOn ? "[x]" : "[ ]") : go.name);
        sb.AppendLine("buttons: " + string.Join(", ", buttons));
        if (SceneManager.GetActiveScene().name == "Level" && BoardView != null) sb.Append(BoardView());
        return sb.ToString();
    }

    static bool IsPanel(MonoBehaviour m)
    {
        var n = m.GetType().Name;
        // && binds tighter than ||, so the two exclusions apply only to the Script suffix while
        // the assembly test covers all four: WinPopupScript counts, SpinWheelScript does not.
        return m.GetType().Assembly == typeof(GameData).Assembly && (n.EndsWith("Panel") || n.EndsWith("Popup") || n.EndsWith("Effect") || n.EndsWith("Script") && n != "SpinWheelScript" && n != "AutoHideScript");
    }
}
