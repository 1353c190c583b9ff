/*
 * Plays the ice-cream thrower ability for a character. Use builds a SequenceOfAction that turns
 * the owner toward the target, swaps in the ability animator, aims and fires, then shows each
 * target's HUD results and restores the normal weapon. The sequence stalls twice on state set by
 * the handlers below: it waits until OnEquipIceCreamThrower has spawned tempWeapon, and until
 * OnIceCreamComplete clears _waitReady. While the spawned weapon exists, OnCillision can show one
 * matching target's results early and remove it from effects, so the final step covers only the
 * targets not yet shown. OnUnEquipIceCreamThrower unhooks the collision handler and destroys the
 * spawned weapon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Events;

namespace Game.Tactical.View
{
    public class IceCreamAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Prefab that OnEquipIceCreamThrower clones into the owner's right hand; only the clone's
        /// FlameThrower component is kept.
        /// </summary>
        public FlameThrower weapon;
        public FrozenShapeParticles particlesEffect;

        /// <summary>
        /// True from Use until OnIceCreamComplete runs; the sequence waits on it before showing the
        /// remaining targets.
        /// </summary>
        private bool _waitReady;
        /// <summary>
        /// Per-use results from ExtractAbilityEffects; OnCillision removes entries from its targets
        /// list as it shows them.
        /// </summary>
        private ExtractResult<EventTarget> effects;
        /// <summary>
        /// Weapon spawned for the current use; the sequence waits for it to be non-null because the
        /// aiming step measures from its transform.
        /// </summary>
        private FlameThrower tempWeapon;
        /// <summary>
        /// Event cast from the wrapper in Use, null if evt.evt is not an AbilityIsUsedEvent; reused
        /// by the HUD calls in the sequence and in OnCillision.
        /// </summary>
        private AbilityIsUsedEvent e;

        /// <summary>
        /// Returns an empty sequence when no effects can be extracted. In that case
        /// ActivatedAbility is cleared and the owner's action is completed at once.
        /// </summary>
        public override SequenceOfAction Use(EventWrapper evt)
        {
            ActivatedAbility = true;
            var card = GetOwnerAsCharacter();

            e = evt.evt as AbilityIsUsedEvent;

            effects = ExtractAbilityEffects(evt);            
            if (effects == null)
            {
                ActivatedAbility = false;
                Owner.OnActionComplete();
                return new SequenceOfAction();
            }

            var targetOrthoPosition = new Vector3().From(e.TargetPosition);
            var angle = 0f;
            _waitReady = true;
            // Reset so each use can show at most one target early through OnCillision.
            _isOnceCollision = false;           
            // targetId must parse as an integer, since Int32.Parse throws otherwise; a missing
            // entity is allowed and handled below.
            var target = TacticalViewInstance.Instance.GetEntityByID(Int32.Parse(evt.targetId));
            // Aim point in TacticalViewInstance local space: the entity's TargetAim when the
            // entity exists, otherwise the event's ortho position converted with
            // TileMath.OrthoToUnit.
            var targetPosition = target != null ? TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position) : TileMath.OrthoToUnit(new Vector3().From(e.TargetPosition));
            
            var act = new SequenceOfAction();
            act.Add(PlayUseSound());
            act.Add(()=>
            {
                var dir = Owner.orthoPosition;
                // Angle from the owner's ortho position to the event's target position, passed
                // through TileMath.SnapNumber with 45 before the turn.
                angle = TileMath.GetSideAngle(dir, targetOrthoPosition, TileMath.Forward);                
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            });
            act.Add(()=>
            {
                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.weapons.VisibilityWeapon(false);
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Holds here until OnEquipIceCreamThrower has spawned tempWeapon, because the next
            // step reads its transform.
            act.Add(SequenceOfAction.While(()=> tempWeapon == null));
            act.Add(()=>
            {
                // The rotation is measured while attackAimNode plays, then the state captured
                // before it is set back.
                var capturedAnim = card.characterAnimation.GetCurrentStateAndPlay(attackAimNode, attackLayer);
                aimingRotation = card.characterAnimation.GetTargetRotation(targetPosition, tempWeapon.transform, false);
                card.characterAnimation.SetAnimationState(capturedAnim);
                return SequenceOfAction.ActionStatus.Next;
            });
            act.Add(() => card.characterAnimation.AimTo(aimingRotation));
            act.Add(()=>
            {
                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Released by OnIceCreamComplete.
            act.Add(SequenceOfAction.While(()=> _waitReady));
            act.Add(() =>
            {
                // Targets already handled by OnCillision were removed from this list, so each
                // target's HUD, effects and death event are shown once; death events are queued
                // here rather than run.
                foreach(var item in effects.targets)
                {
                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id, false);
                    TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, item.Id, HUDManager.AbilityTypeEffect.Negative);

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

                return SequenceOfAction.ActionStatus.Next;
            });
            act.Add(() => card.characterAnimation.RotateTorsoToIdle());
            act.Add(() =>
            {
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                // The target stays selected only if it exists and is still alive; otherwise the
                // selection is cleared.
                card.MyTarget = target != null && !target.IsDead ? target as ICharacter : null;
                Owner.OnActionComplete();
                card.characterAnimation.IsCaptureTorsoBone = false;
                // Cleared last; every handler below returns early once this is false.
                ActivatedAbility = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return act;
        }

        /// <summary>
        /// Fires the spawned weapon and, when SoundManager is ready, plays the freeze animation
        /// sound; tempWeapon must already be set by OnEquipIceCreamThrower.
        /// </summary>
        private void OnFireIceCream()
        {
            if (!ActivatedAbility)
                return;

            tempWeapon.Fire();

            #region Animation sound

            if (SoundManager.IsReady)
                TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(Owner, SoundAnimations.Animation_Ability_FreezeStrat.ToString());

            #endregion
        }



        private void OnEquipIceCreamThrower()
        {
            if (!ActivatedAbility)
                return;

            // Spawned as a child of the right-hand holder and reset to zero local offset and
            // rotation so it sits in the hand.
            tempWeapon = (Instantiate(weapon.gameObject, (Owner as ICharacter).holders.RightHand) as GameObject).GetComponent<FlameThrower>();

            tempWeapon.transform.localPosition = Vector3.zero;
            tempWeapon.transform.localRotation = Quaternion.identity;

            // Unsubscribed in OnUnEquipIceCreamThrower before the weapon is destroyed.
            tempWeapon.collision.OnCollision += OnCillision;
        }

        /// <summary>
        /// Set after the first matching collision of a use; reset in Use.
        /// </summary>
        private bool _isOnceCollision = false;

        /// <summary>
        /// Shows results for the first collided character found in effects.targets, then ignores
        /// further hits for this use. A character not among the targets is skipped and does not set
        /// the flag. Example: hits on a non-target, then target A, then target B show only A here;
        /// B is shown by the final loop in Use.
        /// </summary>
        private void OnCillision(ICharacter card)
        {
            if (!ActivatedAbility)
                return;

            if (_isOnceCollision)
                return;

            var item = effects.targets.FirstOrDefault(x => x.Id == card.Id.ToString());

            if (item != null)
            {
                // Removed so the final loop in Use does not show this target a second time.
                effects.targets.Remove(item);
                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id, false);
                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, item.Id, HUDManager.AbilityTypeEffect.Negative);

                if (item.appliedEffects.Count > 0)
                    foreach (var effectApply in item.appliedEffects)
                        TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effectApply);

                if (item.statusEffects.Count > 0)
                    foreach (var statusEffect in item.statusEffects)
                        TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);

                if(item.deathEvent != null)
                {
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item.deathEvent);
                }

                _isOnceCollision = true;
            }
        }
        
        /// <summary>
        /// Undoes OnEquipIceCreamThrower: unhooks the collision handler first, then destroys the
        /// spawned weapon.
        /// </summary>
        private void OnUnEquipIceCreamThrower()
        {
            if (!ActivatedAbility)
                return;

            tempWeapon.collision.OnCollision -= OnCillision;
            Destroy(tempWeapon.gameObject);
        }
        
        /// <summary>
        /// Ends the wait on _waitReady so the sequence in Use moves on to the final HUD loop.
        /// </summary>
        private void OnIceCreamComplete()
        {
            if (!ActivatedAbility)
                return;

            _waitReady = false;
        }

        
    }
}
