// Stands in for UnityEngine.ParticleSystem (plays for its duration; nothing is drawn), Rigidbody (spins
// its transform by its angular velocity), the immediate-mode GUI.Label, the device's clipboard
// (GUIUtility.systemCopyBuffer, written by the host's clip command) and WWW (finishes a frame later).
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public sealed class ParticleSystem : Component, IFrameTick
    {
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // Writes through to its system, like Unity's module structs.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
            // What happens when a non-looping system has played its duration.
            public ParticleSystemStopAction stopAction { get { return m_System.m_StopAction; } set { m_System.m_StopAction = value; } }
        }

        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        bool m_Playing;
        float m_Time;
        int m_LastTick = -1, m_PlayFrame = -1;

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }

        public void Play() { m_Playing = true; m_Time = 0f; m_PlayFrame = Time.frameCount; }
        public void Stop() { m_Playing = false; }
        public void Clear() { }

        void IFrameTick.FrameTick()
        {
            // A gap in the ticks means the object was inactive until now: what played before has
            // stopped, and playOnAwake starts it again.
            if (m_LastTick != Time.frameCount - 1)
            {
                if (m_PlayFrame < Time.frameCount) m_Playing = false;
                if (m_PlayOnAwake && !m_Playing) Play();
            }
            m_LastTick = Time.frameCount;
            if (!m_Playing) return;
            m_Time += Time.deltaTime;
            if (m_Loop || m_Time < m_Duration) return;
            m_Playing = false;
            if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    // A body of unit mass and inertia, with no gravity: only the rotation is simulated.
    public sealed class Rigidbody : Component, IFrameTick
    {
        public float angularDrag = 0.05f, maxAngularVelocity = 7f;
        public Vector3 angularVelocity;

        // Torque in the body's local axes; Force and Acceleration act over this frame's time.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 t = transform.rotation * torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) t = t * Time.deltaTime;
            angularVelocity = angularVelocity + t;
            float m = angularVelocity.magnitude;
            if (m > maxAngularVelocity) angularVelocity = angularVelocity * (maxAngularVelocity / m);
        }

        void IFrameTick.FrameTick()
        {
            float dt = Time.deltaTime, m = angularVelocity.magnitude;
            if (m > 0f) transform.rotation = Quaternion.AngleAxis(m * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            angularVelocity = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    // Nothing is drawn; the last label is kept for whoever wants to read it.
    public static class GUI
    {
        public static string lastLabel;
        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
    }

    // The device's clipboard; a new world (Engine.Reset) starts with it empty.
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    // No network here: the request finishes on the next frame with a blank texture.
    public class WWW : CustomYieldInstruction
    {
        readonly int m_Frame = Time.frameCount;
        Texture2D m_Texture;
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get { return Time.frameCount > m_Frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public Texture2D texture { get { return m_Texture ??= new Texture2D(2, 2) { name = url }; } }
    }
}
