// Stand-in for the Unity engine: a playable's play state, and the frame data handed to PrepareFrame.
namespace UnityEngine.Experimental.Director
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public struct FrameData
    {
        internal FrameData(float deltaTime)
        {
            this.deltaTime = deltaTime;
        }

        public float deltaTime { get; private set; }
    }
}
