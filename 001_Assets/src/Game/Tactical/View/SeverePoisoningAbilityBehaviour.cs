/*
 * Plays the severe-poisoning ability for a character. Use resolves the target, extracts the effect
 * results and returns a SequenceOfAction that plays the use sound, turns the owner toward the
 * target cell, switches to this ability's animator controller, fires the "Shot" trigger and then
 * waits. OnSeverePoisoningHit shows damage, ability info, applied and status effects on the HUD
 * and queues death events. OnSeverePoisoningComplete clears _waitReady so the wait ends. The
 * sequence's last step then restores the weapon's idle controller and finishes the owner's action;
 * both handlers do nothing unless ActivatedAbility is set.
 */
#region

using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

#endregion

namespace Game.Tactical.View
{
    public class SeverePoisoningAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Set true in Use before the sequence is returned; the While step keeps the sequence
        /// waiting until OnSeverePoisoningComplete sets it false.
        /// </summary>
        private bool _waitReady;
        private ICharacter target;
        /// <summary>
        /// Results extracted in Use and read later by OnSeverePoisoningHit, so they must be stored
        /// before the hit handler runs.
        /// </summary>
        private ExtractResult<EventTarget> effects;

        /// <summary>
        /// The triggering event, kept so OnSeverePoisoningHit can pass it to ShowAbilityHudInfo for
        /// each target.
        /// </summary>
        Evrino.MadDogs.Game.Events.AbilityIsUsedEvent e;

        public override SequenceOfAction Use(EventWrapper evt)
        {
            e = evt.evt as Evrino.MadDogs.Game.Events.AbilityIsUsedEvent;
            ActivatedAbility = true;
            var card = GetOwnerAsCharacter();
            var targetId = evt.targetId;
            // int.Parse throws FormatException if targetId is not numeric; a non-character entity
            // yields null through the as cast.
            target =
                TacticalViewInstance.Instance.GetEntityByID(int.Parse(targetId)) as
                    ICharacter;
            // Without a character target, or later without effects, an empty sequence is returned
            // and nothing is animated.
            if (target == null)
            {
                return new SequenceOfAction();
            }
            // The target cell is captured now so the rotation step works from the event's position
            // rather than the target's current one.
            var targetOrthoPosition = new Vector3(0, 0, 0).From(e.TargetPosition);
            var angle = 0f;
            _waitReady = true;
            effects = ExtractAbilityEffects(evt);
            if (effects == null)
            {
                return new SequenceOfAction();
            }
            var seq = new SequenceOfAction();
            seq.Add(PlayUseSound());
            seq.Add(() =>
            {
                // Angle from the owner's cell to the target cell, measured against
                // TileMath.Forward, then passed through SnapNumber with a step of 45 before the
                // owner rotates.
                angle = TileMath.GetSideAngle(this.Owner.orthoPosition, targetOrthoPosition, TileMath.Forward);
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            });
            seq.Add(() =>
            {
                // The target turns to face the owner at once; the trigger is set after the
                // controller is assigned, because a trigger set on the old controller would not
                // carry over.
                this.target.TurnImmediately(this.Owner.orthoPosition);
                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.characterAnimation.movement.DiagonalPosition();
                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            });

            // Holds the sequence here until OnSeverePoisoningComplete clears _waitReady.
            seq.Add(SequenceOfAction.While(() => _waitReady));

            seq.Add(() =>
            {
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                // The owner keeps the target as MyTarget only if it survived.
                card.MyTarget = (target.IsDead) ? null : target;
                this.Owner.OnActionComplete();
                this.ActivatedAbility = false;
                this.target.HUD.Visible = true;
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return seq;
        }

        private void OnSeverePoisoningHit()
        {
            if (!ActivatedAbility)
            {
                return;
            }
            foreach (var eventTarget in effects.targets)
            {
                // Damage is shown only when hit or armor points changed; a 0/0 result skips
                // VisualizeDamage but still shows lighting and ability info.
                if (eventTarget.HitPoints != 0 || eventTarget.ArmorPoints != 0)
                {
                    TacticalViewInstance.Instance.hudManager.VisualizeDamage(
                        eventTarget.Id,
                        Owner.Id.ToString(),
                        eventTarget.HitPoints,
                        eventTarget.ArmorPoints,
                        DamageType.NoWeapon,
                        AttackType.HitInStomach);
                }

                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(eventTarget.Id, false);
                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, eventTarget.Id.ToString(),
                    HUDManager.AbilityTypeEffect.Negative);
                if (eventTarget.appliedEffects.Count > 0)
                {
                    foreach (var appliedEvent in eventTarget.appliedEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(appliedEvent);
                    }
                }
                if (eventTarget.statusEffects.Count > 0)
                {
                    foreach (var statusEvent in eventTarget.statusEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEvent);
                    }
                }
                if (eventTarget.deathEvent != null)
                {
                    // Death is queued as a separate event rather than handled here.
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(eventTarget.deathEvent);
                }
            }
            // The ability sound plays only once SoundManager reports ready.
            if (SoundManager.IsReady)
            {
                TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(Owner, SoundAnimations.AbilityAugieAnt.ToString());
            }
        }

        private void OnSeverePoisoningComplete()
        {
            if (!ActivatedAbility)
            {
                return;
            }

            // Releases the While step in Use so the final restore step can run.
            _waitReady = false;
        }
    }
}
