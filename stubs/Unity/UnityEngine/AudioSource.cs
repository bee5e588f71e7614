// Stand-in for the Unity engine: an audio source that plays nothing aloud; the host keeps a record of
// what it played.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float _playStartTime = float.NegativeInfinity;
        private bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;

        /// <summary>
        /// A clip that does not loop stops once its length has passed.
        /// </summary>
        public bool isPlaying =>
            _playing && clip != null && (loop || Time.unscaledTime - _playStartTime < clip.length);

        public void Play()
        {
            _playing = true;
            _playStartTime = Time.unscaledTime;
            Record(clip);
        }

        public void Stop()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Record(oneShot);
        }

        private void Record(AudioClip played)
        {
            if (played != null)
            {
                EngineHost.Sounds.Add((this, played));
            }
        }
    }
}
