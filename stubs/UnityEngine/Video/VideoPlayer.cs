// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip (no decoding: Play starts a clip clock that the loop advances).
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>Seconds; set by the host or a test, as no file is read.</summary>
        public double length { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when the clip has played to its end.</summary>
        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>Seconds played in the clip.</summary>
        public double time { get; set; }

        /// <summary>Without a clip there is nothing to play.</summary>
        public void Play()
        {
            if (clip != null) isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0d;
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>Advances the clock; at the clip's end a looping player starts over, any other stops.</summary>
        private void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (isLooping) time = 0d;
            else Stop();
            loopPointReached?.Invoke(this);
        }
    }
}
