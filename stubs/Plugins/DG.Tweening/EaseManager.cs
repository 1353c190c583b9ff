// Stand-in for DOTween (DG.Tweening): the easing functions, mapping elapsed time to a 0..1 share of the change.
using System;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        public static float Evaluate(Ease ease, float time, float duration)
        {
            if (duration <= 0f) return 1f;
            var p = time / duration;
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InQuad:
                    return p * p;
                case Ease.OutQuad:
                    return -p * (p - 2f);
                case Ease.InOutCubic:
                    if (p < 0.5f) return 4f * p * p * p;
                    var q = 2f * p - 2f;
                    return 0.5f * q * q * q + 1f;
                default:
                    // Any other ease throws here, while DOTween evaluates every one of its
                    // standard eases.
                    throw new ArgumentOutOfRangeException("ease");
            }
        }
    }
}
