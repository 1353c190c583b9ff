// Stand-in for the Unity engine: an audio source keeps its clip and settings; nothing is heard. Once played,
// its position follows Time.time * pitch and it stops at the clip's end unless it loops.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized]
        private bool started;
        [System.NonSerialized]
        private float startTime;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!started || clip == null) return false;
                return loop || Position() < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!started || clip == null) return 0f;
                float position = Position();
                if (loop && clip.length > 0f) return position % clip.length;
                return System.Math.Min(position, clip.length);
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            started = true;
            startTime = Time.time + delay;
        }

        public void Stop() { started = false; }

        private float Position()
        {
            return System.Math.Max(0f, Time.time - startTime) * System.Math.Abs(pitch);
        }
    }
}
