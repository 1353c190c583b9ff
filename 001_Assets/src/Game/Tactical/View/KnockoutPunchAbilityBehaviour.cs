/*
 * Plays the knockout punch. Use turns the owner toward the target, turns the target to face the
 * owner at once, and triggers the ability's "Shot" animation. OnKnockoutPunchgHit shows the
 * damage, effects and queued death events for every target, and OnKnockoutPunchComplete clears
 * _waitReady so the sequence restores the weapon, updates the target selection and completes the
 * owner's action.
 */
using Evrino.MadDogs.Game.Events;
using System;
using Object = UnityEngine.Object;
using Assets.Scripts.Game.Sound;

namespace Game.Tactical.View
{
    using UnityEngine;

    public class KnockoutPunchAbilityBehaviour : BaseAbilityBehaviour
    {
        private bool _waitReady;
        /// <summary>
        /// Kept from Use to the final step, which reads IsDead and makes its HUD visible.
        /// </summary>
        private ICharacter target;
        private ExtractResult<EventTarget> effects;
        private AbilityIsUsedEvent e;
      
        public override SequenceOfAction Use(EventWrapper evt)
        {
            // Cast before the checks so the HUD calls in OnKnockoutPunchgHit see this use's event.
            e = evt.evt as AbilityIsUsedEvent;
            ActivatedAbility = true;
            var card = GetOwnerAsCharacter();
            var targetId = evt.targetId;
            // targetId must parse as an integer; no ICharacter for it gives an empty sequence.
            target = TacticalViewInstance.Instance.GetEntityByID(Int32.Parse(targetId)) as ICharacter;
            if(target == null)
                return new SequenceOfAction();

            var targetOrthoPosition = new Vector3().From(e.TargetPosition);
            var angle = 0f;
            _waitReady = true;

            effects = ExtractAbilityEffects(evt);            
            if (effects == null)
                return new SequenceOfAction();

            SequenceOfAction act = new SequenceOfAction();            
            act.Add(PlayUseSound());
            act.Add(()=>
            {
                var dir = Owner.orthoPosition;
                angle = TileMath.GetSideAngle(dir, targetOrthoPosition, TileMath.Forward);                
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            });
            act.Add(()=>
            {
                PlaySound(SoundAnimations.AbilityKnockout);
                // The target turns to the owner's position immediately, while the owner's own turn
                // is the earlier sequence step.
                target.TurnImmediately(Owner.orthoPosition);
                card.characterAnimation.animator.runtimeAnimatorController = _controller;              
                card.characterAnimation.movement.DiagonalPosition();           
                card.characterAnimation.animator.SetTrigger("Shot");
                card.weapons.VisibilityWeapon(false);

                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Released by OnKnockoutPunchComplete.
            act.Add(SequenceOfAction.While(()=> _waitReady));
            act.Add(() =>
            {
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                // The target stays selected only while it is alive.
                card.MyTarget = !target.IsDead ? target as ICharacter : null;
                Owner.OnActionComplete();
                ActivatedAbility = false;
                // The target's HUD is made visible again at the end of each use.
                target.HUD.Visible = true;
                return SequenceOfAction.ActionStatus.NextFrame;
            });
           
            return act;
        }

        /// <summary>
        /// Damage is drawn only when hit or armor points are non-zero, as an unarmed knockdown;
        /// death events are queued, not run.
        /// </summary>
        private void OnKnockoutPunchgHit()
        {
            if (!ActivatedAbility)
                return;

            foreach(var item in effects.targets)
            {
                if(item.HitPoints != 0 || item.ArmorPoints != 0)
                {
                    TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, Owner.Id.ToString(), item.HitPoints,
                                                                             item.ArmorPoints, DamageType.NoWeapon, AttackType.Knockdown, true);
                }

                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id, false);
                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, item.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);

                if (item.appliedEffects.Count > 0)
                {
                    foreach (var effectApply in item.appliedEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effectApply);
                    }
                }

                if (item.statusEffects.Count > 0)
                {
                    foreach (var statusEffect in item.statusEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);
                    }
                }

                if (item.deathEvent != null)
                {
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item.deathEvent);
                }
            }
        }

        /// <summary>
        /// Ends the wait so the final step of Use runs.
        /// </summary>
        private void OnKnockoutPunchComplete()
        {
            if (!ActivatedAbility)
                return;

            _waitReady = false;
        }
        
    }
}
