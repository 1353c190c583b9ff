/*
 * Pairs the owner and the target entity of an effect, and exposes the target's hit points as the
 * inputs for evaluating effect formulas.
 */
using System;

namespace Evrino.MadDogs.GameParameters
{
    public class EffectContext
    {
        public EffectContext(EntityInfo owner, EntityInfo target)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.Owner = owner;
            this.Target = target;
        }

        public EntityInfo Owner { get; private set; }

        public EntityInfo Target { get; private set; }

        internal double TargetHitPoints
        {
            // A target with no Health component reads as 0 hit points and 0 maximum rather than
            // failing.
            get { return this.Target.Health == null ? 0 : this.Target.Health.HitPoints; }
        }

        internal double TargetMaxHitPoints
        {
            get { return this.Target.Health == null ? 0 : this.Target.Health.MaxHitPoints; }
        }
    }
}
