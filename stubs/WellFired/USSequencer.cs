// Stand-in for WellFired's cut-scene player: it plays for its duration and then stops; nothing is
// animated.
using UnityEngine;

namespace WellFired
{
    public class USSequencer : MonoBehaviour
    {
        public float Duration = 10f;
        public float RunningTime { get; set; }
        public bool IsPlaying { get; private set; }

        public void Play() { IsPlaying = true; }
        public void Pause() { IsPlaying = false; }
        public void Stop() { IsPlaying = false; RunningTime = 0f; }

        void Update()
        {
            if (!IsPlaying) return;
            RunningTime += Time.deltaTime;
            if (RunningTime >= Duration) IsPlaying = false;
        }
    }
}
