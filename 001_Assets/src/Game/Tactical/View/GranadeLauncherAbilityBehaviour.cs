/*
 * Plays a grenade-launcher ability on the tactical view. Use builds a SequenceOfAction that turns
 * the caster toward the target, swaps in the ability's animator controller, waits for a temporary
 * launcher to exist, aims, fires, waits for completion, then restores the normal weapon and
 * reports the action complete. The four handler methods move that sequence along:
 * OnEquipGranadeLauncher creates tempWeapon, OnGranadeLauncherFire shows the explosion and
 * per-target results, and OnGranadeLauncherComplete clears _waitReady. Use stores the event,
 * extracted effects and target tile in fields because the fire handler reads them later, outside
 * Use.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
namespace Game.Tactical.View
{
    public class GranadeLauncherAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Explosion prefab; Initialize pools copies of it and the fire handler draws one by the
        /// prefab's gameObject name.
        /// </summary>
        public Explosion explosion;
        public GranadeLauncher weapon;
        /// <summary>
        /// Set true in Use and cleared only by OnGranadeLauncherComplete; the sequence spins on it
        /// before restoring the idle pose.
        /// </summary>
        bool _waitReady;
        /// <summary>
        /// Launcher instance parented to the right hand; stays null until OnEquipGranadeLauncher
        /// runs, which holds the sequence at its first wait.
        /// </summary>
        GranadeLauncher tempWeapon;

        AbilityIsUsedEvent e;
        public override void Initialize(Ability ability, AbilityType type)
        {
            base.Initialize(ability, type);
            // Two explosion copies are pooled, and one is warmed up and exploded once ahead of the
            // first real shot, if WarmUp returns an object.
            Pool.CreatePool(explosion.gameObject, 2);
            var explosionObject = WarmUp.Up(explosion.gameObject);
            if (explosionObject != null)
                explosionObject.GetComponent<Explosion>().Explode();
        }
        ExtractResult<EventTarget> effects;
        Vector3 targetOrthoPosition;
        public override SequenceOfAction Use(EventWrapper evt)
        {
            var card = GetOwnerAsCharacter();
            ActivatedAbility = true;

            effects = ExtractAbilityEffects(evt);
            // With no extracted effects an empty sequence is returned, so nothing is animated or
            // shown.
            if (effects == null)
                return new SequenceOfAction();

            e = evt.evt as AbilityIsUsedEvent;
            // Target tile in ortho coordinates, used for the body rotation, the explosion position
            // and the direct-hit test in the fire handler.
            targetOrthoPosition = Vector3Extend.From(Vector3.zero, e.TargetPosition);
            float angle = 0;

            _waitReady = true;
            // int.Parse throws if targetId is not a whole number string.
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(evt.targetId));
            // Aim point in the tactical view's local space: the entity's TargetAim transform if an
            // entity has that id, else the target tile converted to unit space.
            var targetPosition = target != null ? TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position) : TileMath.OrthoToUnit(Vector3Extend.From(Vector3.zero, e.TargetPosition));
            var sequence = new SequenceOfAction();
            sequence.Add(PlayUseSound());
            sequence.Add(() =>
            {
                var casterPosition = Owner.orthoPosition;
                angle = TileMath.GetSideAngle(casterPosition, targetOrthoPosition, TileMath.Forward);
                // The body turns by the snapped side angle between caster and target tile.
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle));
            });
            sequence.Add(() =>
            {
                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.weapons.VisibilityWeapon(false);
                // NextFrame gives the animator a frame with the new controller before the launcher
                // is awaited.
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Waits for OnEquipGranadeLauncher, since the next step needs tempWeapon.transform to
            // compute the aim rotation.
            sequence.Add(SequenceOfAction.While(() => tempWeapon == null));
            sequence.Add(() =>
            {
                var states = card.characterAnimation.GetCurrentStateAndPlay(attackAimNode, attackLayer);
                aimingRotation = card.characterAnimation.GetTargetRotation(targetPosition, tempWeapon.transform, false);
                card.characterAnimation.SetAnimationState(states);
                return SequenceOfAction.ActionStatus.Next;
            });
            sequence.Add(() => card.characterAnimation.AimTo(aimingRotation));
            sequence.Add(() =>
            {
                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Blocks until OnGranadeLauncherComplete clears _waitReady.
            sequence.Add(SequenceOfAction.While(() => _waitReady));
            sequence.Add(() => card.characterAnimation.RotateTorsoToIdle());
            sequence.Add(() =>
            {
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle");
                ActivatedAbility = false;
                // The target is kept as the character's current target only if it exists and is
                // still alive.
                card.MyTarget = target != null && target.IsDead == false ? target as ICharacter : null;
                card.characterAnimation.IsCaptureTorsoBone = false;
                Owner.OnActionComplete();
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return sequence;
        }
        void OnEquipGranadeLauncher()
        {
            // Each handler ignores calls unless this ability is the one in progress.
            if (!ActivatedAbility)
                return;
            tempWeapon = (UnityEngine.Object.Instantiate(weapon.gameObject, (Owner as ICharacter).holders.RightHand) as GameObject).GetComponent<GranadeLauncher>();
            tempWeapon.transform.localPosition = Vector3.zero;
            tempWeapon.transform.localRotation = Quaternion.identity;
        }
        void OnUnEquipGranadeLauncher()
        {
            if (!ActivatedAbility)
                return;

            UnityEngine.Object.Destroy(tempWeapon.gameObject);
        }

        void OnGranadeLauncherFire()
        {
            if (!ActivatedAbility)
                return;

            tempWeapon.Fire();
            
            // If the pool yields nothing, no explosion is shown but damage and effects below still
            // are.
            var exp = Pool.GetItem(explosion.gameObject.name);
            if (null != exp)
            {
                exp.transform.parent = TacticalViewInstance.Instance.transform;
                exp.transform.localPosition = TileMath.OrthoToUnit(targetOrthoPosition);
                exp.transform.rotation = Quaternion.identity;
                exp.GetComponent<Explosion>().Explode();
            }
            if (effects != null)
            {
                foreach (var target in effects.targets)
                {
                    AttackType attackType = AttackType.Attack1;
                    // Only a target standing on the exact impact tile gets ThrowUp; all others get
                    // Attack1.
                    if (targetOrthoPosition.ToPoint() == target.position)
                        attackType = AttackType.ThrowUp;

                    // No damage popup when both hit points and armor points are zero.
                    if (target.HitPoints != 0 || target.ArmorPoints != 0)
                        TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.Explode, attackType);

                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);
                    TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, target.Id, HUDManager.AbilityTypeEffect.Negative);

                    if (target.appliedEffects.Count > 0)
                        foreach (var applyEffect in target.appliedEffects)
                            TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(applyEffect);

                    if (target.statusEffects.Count > 0)
                        foreach (var statusEffect in target.statusEffects)
                            TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);

                    // Death events are queued rather than played here, so they run after this
                    // handler returns.
                    if (target.deathEvent != null)
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
                }
            }
        }
        void OnGranadeLauncherComplete()
        {
            if (!ActivatedAbility)
                return;
            _waitReady = false;
        }
    }
}
