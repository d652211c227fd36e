// Stands in for UnityEngine.Animator (named states set by the scene builder; a state with a length and a
// next state moves on after that time) and the legacy Animation (a clip of timed events sent with
// SendMessage). Both advance in the engine's per-frame tick, with scaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Length, m_Time;
        // "State" or "Base Layer.State".
        public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
        public float length { get { return m_Length; } }
        public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 0f; } }
    }

    public class Animator : Behaviour, IFrameTick
    {
        [Serializable]
        public class State { public string name; public float length; public string next; }

        [SerializeField] List<State> m_States = new List<State>();
        // The state entered first and after Rebind; the first state added unless set.
        public string defaultState;
        State m_Current;
        float m_Time;

        // For scene builders: a state lasting `length` seconds, then moving to `next` (none: it stays).
        public void AddState(string name, float length = 0f, string next = null)
        {
            m_States.Add(new State { name = name, length = length, next = next });
            if (defaultState == null) defaultState = name;
        }

        State Find(string name) { return m_States.Find(s => s.name == name); }
        State Current { get { return m_Current ??= Find(defaultState); } }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            var s = Find(stateName);
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found (" + stateName + ")"); return; }
            m_Current = s;
            m_Time = normalizedTime * s.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Current;
            return new AnimatorStateInfo { m_Name = s?.name, m_Length = s?.length ?? 0f, m_Time = m_Time };
        }

        public void Rebind() { m_Current = null; m_Time = 0f; }

        void IFrameTick.FrameTick()
        {
            if (Current == null) return;
            m_Time += Time.deltaTime;
            while (m_Current.next != null && m_Current.length > 0f && m_Time >= m_Current.length)
            {
                m_Time -= m_Current.length;
                m_Current = Find(m_Current.next) ?? m_Current;
            }
        }
    }

    public sealed class Animation : Behaviour, IFrameTick
    {
        [Serializable]
        public class Event { public float time; public string functionName; }

        [SerializeField] List<Event> m_Events = new List<Event>();
        [SerializeField] float m_Length;
        // Plays the clip from the start each time the component becomes active and enabled.
        public bool playAutomatically = true;
        bool m_Playing;
        float m_Time;
        int m_Next, m_LastTick = -1;

        // For scene builders: an event calling `functionName` on the object's scripts at `time` seconds.
        public void AddEvent(float time, string functionName)
        {
            m_Events.Add(new Event { time = time, functionName = functionName });
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }
        // Clip length in seconds; at least the last event's time.
        public float length
        {
            get { return Mathf.Max(m_Length, m_Events.Count > 0 ? m_Events[m_Events.Count - 1].time : 0f); }
            set { m_Length = value; }
        }
        public bool isPlaying { get { return m_Playing && isActiveAndEnabled; } }

        public bool Play() { m_Playing = true; m_Time = 0f; m_Next = 0; return true; }
        public void Stop() { m_Playing = false; m_Time = 0f; m_Next = 0; }

        void IFrameTick.FrameTick()
        {
            // A gap in the ticks means the component was inactive or disabled until now.
            if (m_LastTick != Time.frameCount - 1 && playAutomatically) Play();
            m_LastTick = Time.frameCount;
            if (!m_Playing) return;
            m_Time += Time.deltaTime;
            while (m_Playing && isActiveAndEnabled && m_Next < m_Events.Count && m_Events[m_Next].time <= m_Time)
                gameObject.SendMessage(m_Events[m_Next++].functionName);
            if (m_Time >= length) m_Playing = false;
        }
    }
}
