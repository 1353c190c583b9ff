// Stand-in for DOTween (DG.Tweening.DOTween): creates tweens and sequences.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Start(new ValueTweener<Color>(getter, setter, endValue, duration, Interpolation.Lerp), null);
        }

        public static Sequence Sequence()
        {
            return Start(new Sequence(), null);
        }

        internal static T Start<T>(T tween, Object target) where T : Tween
        {
            tween.target = target;
            tween.hasTarget = !ReferenceEquals(target, null);
            DOTweenComponent.Add(tween);
            return tween;
        }
    }
}
