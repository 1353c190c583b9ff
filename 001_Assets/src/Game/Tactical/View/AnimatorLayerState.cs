namespace Game.Tactical.View
{
    /// <summary>
    /// Immutable pair holding an animator state's full path hash and its normalized time.
    /// </summary>
    public struct AnimatorLayerState
    {
        /// <summary>
        /// The setters are private, so only this constructor assigns values, and
        /// default(AnimatorLayerState) has both values at zero.
        /// </summary>
        public AnimatorLayerState(int fullPathHash, float normalizedTime)
        {
            this.FullPathHash = fullPathHash;
            this.NormalizedTime = normalizedTime;
        }

        public int FullPathHash { get; private set; }

        public float NormalizedTime { get; private set; }
    }
}
