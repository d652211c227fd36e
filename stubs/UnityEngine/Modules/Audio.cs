// Stands in for UnityEngine.AudioSource and AudioClip: nothing is heard; a source is "playing" from
// Play until its clip's length has passed (always while looping), in unscaled time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;
        public float length { get { return m_Length; } }
        // For scene builders: a silent clip of the given length in seconds.
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, m_Length = length }; }
    }

    public sealed class AudioSource : Behaviour, IFrameTick
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool mute, loop, playOnAwake = true;
        bool m_Playing;
        float m_End;
        int m_LastTick = -1, m_PlayFrame = -1;

        public bool isPlaying { get { return m_Playing && isActiveAndEnabled && (loop || Time.unscaledTime < m_End); } }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_Playing = true;
            m_PlayFrame = Time.frameCount;
            m_End = Time.unscaledTime + clip.length;
        }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        void IFrameTick.FrameTick()
        {
            // A gap in the ticks means the source was inactive or disabled until now: what played before
            // has stopped, and playOnAwake starts it again.
            if (m_LastTick != Time.frameCount - 1)
            {
                if (m_PlayFrame < Time.frameCount) m_Playing = false;
                if (playOnAwake && !m_Playing) Play();
            }
            m_LastTick = Time.frameCount;
        }
    }
}
