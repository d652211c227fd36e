// Not part of Unity: lets the plug-in stand-ins answer a little later, as their services do.
using System;

namespace UnityEngine
{
    internal static class Later
    {
        public static void Run(Action act, float seconds = 0.5f)
        {
            var go = new GameObject("[Later]");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            var answer = go.AddComponent<Answer>();
            answer.act = act;
            answer.at = Time.unscaledTime + seconds;
        }

        class Answer : MonoBehaviour
        {
            public Action act;
            public float at;
            void Update()
            {
                if (Time.unscaledTime < at) return;
                Destroy(gameObject);
                act();
            }
        }
    }
}
