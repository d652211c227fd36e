// Stands in for UnityEngine.Video: a VideoPlayer that is prepared a frame after Prepare, then plays its
// clip's length over and over (time runs in scaled time); nothing is decoded.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoClip : Object
    {
        double m_Length;
        public double length { get { return m_Length; } }
        // For scene builders: a clip of the given length in seconds.
        public static VideoClip Create(string name, double length) { return new VideoClip { name = name, m_Length = length }; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public VideoClip clip;
        Texture2D m_Texture;
        int m_PrepareFrame = -1;
        bool m_Playing;
        float m_Start;

        public bool isPrepared { get { return m_PrepareFrame >= 0 && Time.frameCount > m_PrepareFrame; } }
        public bool isPlaying { get { return m_Playing && isActiveAndEnabled; } }
        public Texture texture { get { return isPrepared ? m_Texture ??= new Texture2D(16, 16) { name = "VideoTexture" } : null; } }
        public double time
        {
            get
            {
                if (!m_Playing) return 0.0;
                double t = Time.time - m_Start, len = clip != null ? clip.length : 0.0;
                return len > 0 ? t % len : 0.0;
            }
        }

        public void Prepare() { if (m_PrepareFrame < 0) m_PrepareFrame = Time.frameCount; }
        public void Play()
        {
            if (!isActiveAndEnabled || isPlaying) return;
            Prepare();
            m_Playing = true;
            m_Start = Time.time;
        }
        public void Stop() { m_Playing = false; m_PrepareFrame = -1; }
    }
}
