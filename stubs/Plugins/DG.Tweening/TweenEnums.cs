// Stand-in for DOTween (DG.Tweening): easing types, loop types, rotation modes and the callback delegate.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutCubic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public delegate void TweenCallback();
}
