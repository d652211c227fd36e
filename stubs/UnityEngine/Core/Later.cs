// Not part of Unity: lets the plug-in stand-ins answer on a later frame, as their services do.
using System;

namespace UnityEngine
{
    internal static class Later
    {
        public static void Run(Action act)
        {
            var go = new GameObject("[Later]");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            go.AddComponent<Answer>().act = act;
        }

        class Answer : MonoBehaviour
        {
            public Action act;
            void Update() { Destroy(gameObject); act(); }
        }
    }
}
