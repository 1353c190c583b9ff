/*
 * Plays the shocker ability. Use builds a SequenceOfAction that waits for any hit animation, plays
 * the use sound, turns the owner toward the target cell, swaps in the ability controller and hides
 * the regular weapon, then waits until OnEquipShocker has spawned a Shocker copy in the right
 * hand. It then aims the torso at the target using that copy, fires "Shot", and waits for
 * OnShockerComplete. OnShockerFire fires the shocker, spawns the electro effect and shows the HUD
 * results; OnShockerFireStop stops it and removes the effect; OnUnEquipShocker destroys the copy.
 * The last steps return the torso to idle, show the regular weapon again and finish the action;
 * every handler does nothing unless ActivatedAbility is set.
 */
#region

using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

#endregion

namespace Game.Tactical.View
{
    public class ShockerAbilityBehaviiour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Prefab instantiated under TacticalViewInstance at the target cell when the shocker
        /// fires.
        /// </summary>
        public GameObject electroEffect;
        /// <summary>
        /// Prefab whose GameObject is copied into the owner's right hand by OnEquipShocker.
        /// </summary>
        public Shocker weapon;
        private bool _waitReady;
        private ExtractResult<EventTarget> effects;
        /// <summary>
        /// Stored so OnShockerFire can aim the shot and place the effect at the event's target
        /// cell.
        /// </summary>
        private Vector3 targetOrthoPosition;
        /// <summary>
        /// Null until OnEquipShocker runs; after OnUnEquipShocker destroys it, Unity's overloaded
        /// == treats it as null again, so a later use waits for a fresh copy.
        /// </summary>
        private Shocker tempWeapon;

        private AbilityIsUsedEvent e;
        /// <summary>
        /// The live electro effect, created in OnShockerFire and destroyed in OnShockerFireStop.
        /// </summary>
        private GameObject _eEffect;

        public override SequenceOfAction Use(EventWrapper evt)
        {
            var card = GetOwnerAsCharacter();
            // The target entity may be null here; unlike the poisoning ability, the shot then goes
            // to the target cell.
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(evt.targetId));
            ActivatedAbility = true;
            effects = ExtractAbilityEffects(evt);
            if (effects == null)
            {
                return new SequenceOfAction();
            }
            this.e= evt.evt as AbilityIsUsedEvent;
            targetOrthoPosition = new Vector3(0, 0, 0).From(this.e.TargetPosition);
            var angle = 0f;

            // Aim point in TacticalViewInstance's local space: the target's TargetAim when the
            // entity exists, otherwise the centre of the target tile.
            var targetPosition = target != null
                ? TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position)
                : TileMath.OrthoToUnit(targetOrthoPosition);

            _waitReady = true;
            var seq = new SequenceOfAction();

            // Waits until any hit reaction has finished before starting the ability.
            seq.Add(SequenceOfAction.While(() => card.characterAnimation.IsHitAnimationPlay));

            seq.Add(PlayUseSound());
            seq.Add(() =>
            {
                var cardOrthoPosition = this.Owner.orthoPosition;
                angle = TileMath.GetSideAngle(cardOrthoPosition, this.targetOrthoPosition, TileMath.Forward);
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            });
            
            seq.Add(() =>
            {
                card.characterAnimation.animator.runtimeAnimatorController = this._controller;
                // The regular weapon is hidden because the spawned shocker takes its place in the
                // hand.
                card.weapons.VisibilityWeapon(false);
                return SequenceOfAction.ActionStatus.NextFrame;
            });

            // Holds the sequence until OnEquipShocker has created tempWeapon, which the aiming
            // step needs.
            seq.Add(SequenceOfAction.While(() => tempWeapon == null));

            seq.Add(()=>
            {
                // The aim rotation is computed from the shocker's own transform, so it can only
                // run after the wait above.
                var states = card.characterAnimation.GetCurrentStateAndPlay(attackAimNode, attackLayer);
                aimingRotation = card.characterAnimation.GetTargetRotation(targetPosition, tempWeapon.transform);
                card.characterAnimation.SetAnimationState(states);
                return SequenceOfAction.ActionStatus.Next;
            });
            seq.Add(() => card.characterAnimation.AimTo(aimingRotation));

            seq.Add(() =>
            {
                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            });

            // Holds the sequence until OnShockerComplete clears _waitReady.
            seq.Add(SequenceOfAction.While(() => _waitReady));

            seq.Add(() => card.characterAnimation.RotateTorsoToIdle());

            seq.Add(() =>
            {
                // Releases the torso bone so normal animation drives it again, then shows the
                // regular weapon and its idle controller.
                card.characterAnimation.IsCaptureTorsoBone = false;
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                if (target != null)
                {
                    // MyTarget is only updated when a target entity exists; a non-character or
                    // dead target leaves it null.
                    card.MyTarget = (target.IsDead) ? null : target as ICharacter;
                }
                this.Owner.OnActionComplete();
                this.ActivatedAbility = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return seq;
        }

        private void OnShockerFire()
        {
            if (!ActivatedAbility)
            {
                return;
            }
            tempWeapon.Fire(targetOrthoPosition);
            _eEffect = Instantiate(electroEffect, TacticalViewInstance.Instance.transform) as GameObject;
            // The effect sits at the target tile centre with world-identity rotation.
            _eEffect.transform.localPosition = TileMath.OrthoToUnit(targetOrthoPosition);
            _eEffect.transform.rotation = Quaternion.identity;
            foreach (var eventTarget in effects.targets)
            {
                // Damage is shown only when hit or armor points changed; other results are shown
                // for every target.
                if (eventTarget.HitPoints != 0 || eventTarget.ArmorPoints != 0)
                {
                    TacticalViewInstance.Instance.hudManager.VisualizeDamage(
                        eventTarget.Id,
                        Owner.Id.ToString(),
                        eventTarget.HitPoints,
                        eventTarget.ArmorPoints,
                        DamageType.Electro,
                        AttackType.Attack1);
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
        }

        private void OnShockerFireStop()
        {
            if (!ActivatedAbility)
            {
                return;
            }

            tempWeapon.Stop();
            Destroy(_eEffect);
        }

        private void OnEquipShocker()
        {
            if (!ActivatedAbility)
            {
                return;
            }

            // Copies the prefab under the right-hand holder; the cast throws InvalidCastException
            // if Owner is not an ICharacter.
            tempWeapon =
                (Instantiate(weapon.gameObject, ((ICharacter) Owner).holders.RightHand) as GameObject).GetComponent
                    <Shocker>();
            // Resets the local pose so the copy sits exactly at the holder's origin.
            tempWeapon.transform.localPosition = Vector3.zero;
            tempWeapon.transform.localRotation = Quaternion.identity;
        }

        private void OnUnEquipShocker()
        {
            if (!ActivatedAbility)
            {
                return;
            }

            Destroy(tempWeapon.gameObject);
        }

        private void OnShockerComplete()
        {
            if (!ActivatedAbility)
            {
                return;
            }

            // Releases the second While step so the torso and weapon are restored.
            _waitReady = false;
        }
    }
}
