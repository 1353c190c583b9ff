// Stand-in for DOTween (DG.Tweening.ShortcutExtensions): tweens of a Transform. Rotation takes the shortest way
// on each axis, as DOTween's default RotateMode.Fast does; RotateMode.FastBeyond360 goes the whole way to the end value.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Start(new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Interpolation.Lerp), target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Start(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Interpolation.Lerp), target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Start(new ValueTweener<float>(() => target.localPosition.x, x =>
            {
                var position = target.localPosition;
                position.x = x;
                target.localPosition = position;
            }, endValue, duration, Interpolation.Lerp), target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var interpolate = mode == RotateMode.FastBeyond360 ? (System.Func<Vector3, Vector3, float, Vector3>)Interpolation.Lerp : Interpolation.LerpAngles;
            return DOTween.Start(new ValueTweener<Vector3>(() => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, interpolate), target);
        }
    }
}
