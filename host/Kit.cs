// Building blocks for the scene builders: what the editor's scenes and prefabs would hold, made in code.
// Art is a blank placeholder; Fill gives every serialized reference left unassigned a placeholder named
// after its field.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects in code; Fill and Placeholder use reflection to give serialized references
/// left empty a blank object.
/// </summary>
public static class Kit
{
    /// <summary>
    /// The game's own assembly; Fill and Placeholder use it to tell game scripts from engine and
    /// library types.
    /// </summary>
    static readonly Assembly GameAssembly = typeof(GameData).Assembly;

    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the new object's local position, rotation and scale
        // apply relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        // Made with a RectTransform from the start, as UI objects need.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Ui(name, parent, active).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent)
    {
        var i = Add<Image>(name, parent);
        i.sprite = Sprite(name);
        return i;
    }

    // A button whose onClick calls target.method(arg), as the editor's persistent call would.
    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, object arg = null)
    {
        var b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        // With a null target the button is made without any listener.
        if (target != null) b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }

    // Puts a button on an existing object.
    public static Button Wire(GameObject go, UnityEngine.Object target, string method, object arg = null)
    {
        // An existing Button is reused, so wiring one object twice adds both listeners to the same
        // onClick.
        var b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn = false)
    {
        var t = Add<Toggle>(name, parent);
        t.isOn = isOn;
        return t;
    }

    public static Sprite Sprite(string name)
    {
        // Each call makes a new 4x4 texture with a centred pivot; the name lets output tell
        // sprites apart.
        var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Sprite[] Sprites(string name, int count)
    {
        var arr = new Sprite[count];
        for (int i = 0; i < count; i++) arr[i] = Sprite(name + i);
        return arr;
    }

    // A DOTweenAnimation as the editor sets one up for a panel opened more than once: played by code
    // (autoPlay false), kept when complete (autoKill false). Add it before the script that plays it.
    public static DOTweenAnimation Tween(GameObject go, DOTweenAnimation.AnimationType type, Vector3 end, float duration, string id = "")
    {
        var tw = go.AddComponent<DOTweenAnimation>();
        tw.animationType = type;
        tw.endValueV3 = end;
        tw.duration = duration;
        tw.id = id;
        tw.autoPlay = false;
        tw.autoKill = false;
        return tw;
    }

    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        // The root has no parent, is filled by build and then passed to Engine.MakeAsset; callers
        // keep what MakeAsset returns.
        var go = Ui(name);
        build(go);
        return Engine.MakeAsset(go);
    }

    // Fills every serialized UnityEngine.Object reference of c that is still null, and every empty array
    // of Sprites, with a blank placeholder named after the field. A project panel gets an inactive object.
    public static T Fill<T>(T c, int depth = 1) where T : Component
    {
        // Climbs from the runtime type through its bases while they stay in the game assembly, so
        // fields of engine base classes are never touched.
        for (var type = c.GetType(); type != null && type.Assembly == GameAssembly; type = type.BaseType)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Unity's serialization rule: public or [SerializeField], and neither
                // [NonSerialized] nor readonly.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                if (f.FieldType.IsArray && f.FieldType.GetElementType() == typeof(Sprite))
                {
                    var arr = f.GetValue(c) as Sprite[];
                    // A null or empty Sprite array gets 16 sprites named after the field, e.g.
                    // icons0 to icons15 for a field named icons.
                    if (arr == null || arr.Length == 0) f.SetValue(c, Sprites(f.Name, 16));
                    continue;
                }
                if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
                // UnityEngine.Object's truth test decides; a reference counts as set only when it
                // passes, otherwise it is filled.
                if (f.GetValue(c) is UnityEngine.Object existing && existing) continue;
                var value = Placeholder(f.Name, f.FieldType, c.transform, depth);
                // Placeholder returns null for types it can't make, and such fields stay null.
                if (value != null) f.SetValue(c, value);
            }
        }
        return c;
    }

    static UnityEngine.Object Placeholder(string name, Type type, Transform parent, int depth)
    {
        if (type == typeof(Sprite)) return Sprite(name);
        if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4);
        if (type == typeof(AudioClip)) return AudioClip.Create(name, 1f);
        if (type == typeof(Font)) return new Font();
        if (type == typeof(GameObject))
        {
            // A GameObject field whose name contains panel or popup, in any case, starts inactive;
            // other GameObject and Transform fields get an active child of c.
            bool panel = name.IndexOf("panel", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("popup", StringComparison.OrdinalIgnoreCase) >= 0;
            return Ui(name, parent, !panel);
        }
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Ui(name, parent).transform;
        // Non-component types and abstract components can't be added, so null is returned.
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
        bool own = type.Assembly == GameAssembly;
        // Game scripts go on an inactive object and are filled with one less depth; at depth 0
        // none are made, so Fill at depth 1 gives a game-script field a script whose own
        // game-script fields stay null.
        if (own && depth <= 0) return null;
        var go = Ui(name, parent, !own);
        var comp = go.AddComponent(type);
        if (own) Fill(comp, depth - 1);
        return comp;
    }

    public static IEnumerable<GameObject> All(bool activeOnly = true)
    {
        foreach (var root in Engine.Roots())
            foreach (var go in Walk(root.transform, activeOnly)) yield return go;
    }

    static IEnumerable<GameObject> Walk(Transform t, bool activeOnly)
    {
        // An inactive object ends its whole branch, so only objects active in the hierarchy come
        // out, parents before children.
        if (activeOnly && !t.gameObject.activeSelf) yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
            foreach (var go in Walk(child, activeOnly)) yield return go;
    }

    public static T Find<T>(string name) where T : Component
    {
        foreach (var go in All())
        {
            if (go.name != name) continue;
            var c = go.GetComponent<T>();
            // Behaviours must be enabled; other components, such as a Transform, always match. A
            // disabled match doesn't end the search, so a later object of that name can win.
            if (c != null && (!(c is Behaviour b) || b.enabled)) return c;
        }
        return null;
    }
}
