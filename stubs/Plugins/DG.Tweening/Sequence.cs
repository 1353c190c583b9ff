// Stand-in for DOTween (DG.Tweening.Sequence): tweens, intervals and callbacks laid one after another on a
// timeline that has its own easing (Linear unless set).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> tweens = new List<KeyValuePair<float, Tween>>();
        private readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        private float position = -1f;

        internal Sequence()
            : base(0f, Ease.Linear)
        {
        }

        public Sequence Append(Tween tween)
        {
            if (tween == null) throw new ArgumentNullException("tween");
            // A nested or started tween throws here, while DOTween logs an error and leaves the
            // sequence unchanged.
            if (tween.isNested || tween.started) throw new InvalidOperationException("The tween is already running or nested.");

            tween.isNested = true;
            this.tweens.Add(new KeyValuePair<float, Tween>(this.duration, tween));
            this.duration += tween.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            this.duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            this.callbacks.Add(new KeyValuePair<float, TweenCallback>(this.duration, callback));
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyPosition(float time)
        {
            var previous = this.position;
            this.position = this.duration <= 0f ? 0f : EaseManager.Evaluate(this.ease, time, this.duration) * this.duration;

            foreach (var entry in this.tweens)
            {
                if (this.position >= entry.Key && !entry.Value.killed)
                    entry.Value.Goto(this.position - entry.Key);
            }
            foreach (var entry in this.callbacks)
            {
                if (entry.Key > previous && entry.Key <= this.position && entry.Value != null)
                    entry.Value();
            }
        }
    }
}
