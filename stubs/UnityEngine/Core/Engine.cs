// The engine's player loop, driven by the host and the tests (Unity itself has no such class).
//
//   Engine.Reset(dataPath, clearScenes)  fresh world: every object (assets too) dropped without messages; time,
//                                        input, Random (seed 0), PlayerPrefs cache, Application state and the
//                                        clipboard reset;
//                                        dataPath (default <program dir>/PersistentData) becomes
//                                        Application.persistentDataPath; scene registrations kept unless asked.
//   Engine.Resetting                     event raised by Reset, for other stand-ins' static state.
//   Engine.RegisterScene(name, builder)  SceneManager.LoadScene(name) runs builder (build index = order).
//   Engine.LoadScene(name)               loads now: destroys the live objects not kept by DontDestroyOnLoad,
//                                        runs the builder with Awake/OnEnable held back, then sends them in
//                                        creation order; Start comes with the next frame.
//   Engine.Step()                        one frame: Start, Invoke, Update, coroutines, IFrameTick, LateUpdate,
//                                        OnBecameVisible/Invisible, OnGUI, WaitForEndOfFrame, destroys, scene load.
//                                        Update, LateUpdate and OnGUI go to the behaviours enabled when the pass
//                                        starts: one enabled during Update gets this LateUpdate, its Update next frame.
//   Engine.Run(seconds)                  steps frames covering that much unscaled time.
//   Engine.FrameStep                     seconds per frame (default 1/30).
//   Engine.Pause(paused)                 OnApplicationFocus/OnApplicationPause as a phone sends them.
//   Engine.Quit()                        OnApplicationQuit, then every object is destroyed, then PlayerPrefs.Save.
//   Engine.QuitRequested                 set by Application.Quit(); the host ends when it sees it.
//   Engine.MakeAsset(go)                 turns a hierarchy into a prefab asset: no messages, not found, kept across
//                                        loads. Build prefabs inside a scene builder, or MakeAsset the root first.
//   Engine.Roots()                       live root GameObjects, in creation order.
//   Engine.SetScreenSize(w, h)           Screen.width/height (default 720 x 1280).
//   Engine.InternetReachability          what Application.internetReachability answers.
// Host-side input: Input.SetMousePosition / SetMouseButton / SetKey (flags show in the next frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FrameStep = 1f / 30f;
        public static bool QuitRequested;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action Resetting;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly List<string> s_SceneOrder = new List<string>();
        internal static string s_ActiveScene = "", s_PendingScene;
        internal static string s_DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");
        static bool s_Loading;
        internal static int s_Cloning;

        public static void Reset(string dataPath = null, bool clearScenes = false)
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            if (clearScenes) { s_Scenes.Clear(); s_SceneOrder.Clear(); }
            s_ActiveScene = ""; s_PendingScene = null; s_Loading = false; s_Cloning = 0;
            QuitRequested = false;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            s_DataPath = dataPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");
            Time.Reset(FrameStep);
            Input.Reset();
            Random.InitState(0);
            PlayerPrefs.s_Data = null;
            Application.Reset();
            GUIUtility.systemCopyBuffer = "";
            Resetting?.Invoke();
        }

        public static void RegisterScene(string name, Action builder)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = builder;
        }

        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_Asset && !go.m_DontDestroy) DestroyNow(go);
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_ActiveScene = name;
            s_Loading = true;
            try { builder(); }
            finally { s_Loading = false; }
            foreach (var go in s_Objects.ToArray())
                if (go.IsRunning)
                    foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
        }

        public static void Step()
        {
            Time.BeginFrame(FrameStep);
            Input.BeginFrame();
            RunStarts();
            RunInvokes();
            SendAll("Update");
            RunCoroutines(false);
            foreach (var c in LiveComponents())
                if (c is IFrameTick ft && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled) && c.m_GameObject.IsRunning)
                {
                    try { ft.FrameTick(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            SendAll("LateUpdate");
            UpdateVisibility();
            SendAll("OnGUI");
            RunCoroutines(true);
            ProcessDestroys();
            s_Objects.RemoveAll(g => g.m_Destroyed);
            if (s_PendingScene != null)
            {
                var n = s_PendingScene;
                s_PendingScene = null;
                LoadScene(n);
            }
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameStep - 1e-4f);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Pause(bool paused)
        {
            if (paused) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
            else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            foreach (var go in Roots()) DestroyNow(go);
            s_Objects.RemoveAll(g => g.m_Destroyed);
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        public static GameObject MakeAsset(GameObject go)
        {
            go.m_Transform.SetParentRaw(null);
            go.m_Asset = true;
            RefreshTree(go);
            return go;
        }

        public static GameObject[] Roots()
        {
            return s_Objects.FindAll(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && !g.m_Asset).ToArray();
        }

        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
    }
}
