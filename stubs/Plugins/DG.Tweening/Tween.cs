// Stand-in for DOTween (DG.Tweening.Tween): a timed change driven by the engine's frames. Loops, easing and the
// update and complete callbacks follow DOTween: a tween starts on its first update, reads its start value then,
// and is killed once complete.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal bool isNested;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal float elapsed;

        internal Tween(float duration, Ease ease)
        {
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
        }

        internal float FullDuration
        {
            get { return this.loops < 0 ? float.PositiveInfinity : this.duration * this.loops; }
        }

        public void Complete()
        {
            if (this.killed || this.isNested || this.loops < 0) return;

            this.Goto(this.FullDuration);
            this.killed = true;
        }

        internal void Update(float deltaTime)
        {
            if (this.hasTarget && this.target == null)
            {
                this.killed = true;
                return;
            }
            this.Goto(this.elapsed + deltaTime);
            if (this.completed)
                this.killed = true;
        }

        internal void Goto(float time)
        {
            if (this.completed) return;
            if (!this.started)
            {
                this.started = true;
                this.Startup();
            }

            this.elapsed = Math.Min(time, this.FullDuration);
            var reachedEnd = this.elapsed >= this.FullDuration;
            int loop;
            float loopTime;
            if (this.duration <= 0f || reachedEnd)
            {
                loop = Math.Max(0, this.loops - 1);
                loopTime = this.duration;
            }
            else
            {
                loop = (int)(this.elapsed / this.duration);
                loopTime = this.elapsed - loop * this.duration;
            }
            if (this.loopType == LoopType.Yoyo && loop % 2 == 1)
                loopTime = this.duration - loopTime;

            this.ApplyPosition(loopTime);
            if (this.onUpdate != null)
                this.onUpdate();

            if (reachedEnd)
            {
                this.completed = true;
                if (this.onComplete != null)
                    this.onComplete();
            }
        }

        internal abstract void Startup();

        internal abstract void ApplyPosition(float time);
    }
}
