// Stand-in for DOTween (DG.Tweening.Core.TweenerCore): tweens a value through a getter and a setter.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> interpolate;
        private T startValue;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
            : base(duration)
        {
            if (getter == null) throw new ArgumentNullException("getter");
            if (setter == null) throw new ArgumentNullException("setter");

            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.interpolate = interpolate;
        }

        internal override void Startup()
        {
            this.startValue = this.getter();
        }

        internal override void ApplyPosition(float time)
        {
            this.setter(this.interpolate(this.startValue, this.endValue, EaseManager.Evaluate(this.ease, time, this.duration)));
        }
    }
}
