/*
 * Plays a thrown-grenade ability: Use builds a sequence that turns the caster, spawns a grenade in
 * the left hand, sets the throw distance on the animator, triggers the throw and waits for the
 * animation to finish before restoring the weapon. The per-target HUD results are packed into
 * executeAction and run only when the spawned grenade raises OnExploded, which calls Explode.
 * OnDroppedGrenade releases the grenade and OnGrenadeAbilityAnimationComplete sets _isReadyDrop to
 * release the sequence's wait. Its fields and handlers are protected so the suicide variant can
 * reuse them.
 */
using System;
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
namespace Game.Tactical.View
{
    public class GrenadeAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Cleared when the grenade spawns and set by OnGrenadeAbilityAnimationComplete; the
        /// sequence waits on it.
        /// </summary>
        protected bool _isReadyDrop;
        /// <summary>
        /// Grenade currently in flight or in hand; Explode clears it so effects are applied once.
        /// </summary>
        protected Grenade _activeGrenade;
        public Grenade grenade_prefab;
        /// <summary>
        /// Built in Use and run by Explode; a later Use replaces it.
        /// </summary>
        Action executeAction;
        public override void Initialize(Ability ability, AbilityType type)
        {
            base.Initialize(ability, type);
            // Pools two copies of the grenade's explosion prefab and warms one up by exploding it
            // once.
            Pool.CreatePool(grenade_prefab.explosion_prefab.gameObject, 2);
            var explosionObject = WarmUp.Up(grenade_prefab.explosion_prefab.gameObject);
            if (explosionObject != null)
                explosionObject.GetComponent<Explosion>().Explode();
        }
        public override SequenceOfAction Use(EventWrapper evt)
        {
            var card = GetOwnerAsCharacter();
            ActivatedAbility = true;

            AbilityIsUsedEvent e = evt.evt as AbilityIsUsedEvent;
            var targetOrthoPosition = Vector3Extend.From(Vector3.zero, e.TargetPosition);
            float angle = 0;
            float torsoAngle = 0;

            ExtractResult<EventTarget> effects = ExtractAbilityEffects(evt);
            if (effects == null)
                return new SequenceOfAction();
            executeAction = () =>
            {
                foreach (var target in effects.targets)
                {
                    AttackType attackType = AttackType.Attack1;
                    // Only a target on the exact target tile gets ThrowUp; others get Attack1.
                    if (e.TargetPosition == target.position)
                        attackType = AttackType.ThrowUp;

                    if (target.HitPoints != 0 || target.ArmorPoints != 0)
                        TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.Explode, attackType);

                    TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, target.Id, HUDManager.AbilityTypeEffect.Negative);
                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);

                    if (target.appliedEffects.Count > 0)
                        foreach (var applyEffect in target.appliedEffects)
                            TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(applyEffect);

                    if (target.statusEffects.Count > 0)
                        foreach (var statusEffect in target.statusEffects)
                            TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);

                    // Death events go to the queue instead of playing inline.
                    if (target.deathEvent != null)
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
                }
            };

            var sequence = new SequenceOfAction();
            sequence.Add(PlayUseSound());
            sequence.Add(() =>
            {
                var casterPosition = Owner.orthoPosition;
                // Caster position with the height zeroed, so the side angle is measured in the
                // ground plane.
                var targetpos = new Vector3(casterPosition.x, 0, Owner.orthoPosition.z);
                angle = TileMath.GetSideAngle(targetpos, targetOrthoPosition, TileMath.Forward);
                // Part of the angle left over after snapping to 45-degree steps; the body turns by
                // the snapped angle and this remainder is later applied as torso twist.
                torsoAngle = angle - TileMath.SnapNumber(angle, 45);
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle));
            });

            sequence.Add(() =>
                {
                    // Reset so the wait below cannot pass on a flag left from an earlier throw.
                    _isReadyDrop = false;
                    card.IsBusy = true;
                    var grenadeObject = UnityEngine.Object.Instantiate(grenade_prefab.gameObject, card.holders.LeftHand) as GameObject;
                    grenadeObject.transform.localPosition = Vector3.zero;
                    _activeGrenade = grenadeObject.GetComponent<Grenade>();
					_activeGrenade.targetOrthoPosition = targetOrthoPosition;
                    // Explode runs when the grenade detonates, which may be after this sequence
                    // has already finished.
                    _activeGrenade.OnExploded += Explode;

                    // Caster-to-target distance in unit space, at least 1, then rounded for
                    // DropDistance: 3.4 gives 3, 0.5 gives 1.
                    float diff = Mathf.Max(1, Vector3.Distance(Owner.GetLocalPosition(), TileMath.OrthoToUnit(targetOrthoPosition)));
                  
                    card.weapons.VisibilityWeapon(false);
                    card.characterAnimation.animator.runtimeAnimatorController = _controller;
                    card.characterAnimation.animator.SetInteger("DropDistance", Mathf.RoundToInt(diff));

                    return SequenceOfAction.ActionStatus.NextFrame;
                });
            sequence.Add(() => card.characterAnimation.RotateTorso(torsoAngle, 0));
            sequence.Add(() =>
            {
                // The whoosh only plays once the sound manager reports ready.
                if (SoundManager.IsReady)
                    TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(card, SoundAnimations.Animation_AbilityConsumable_GrenadeWhoosh.ToString());

                card.characterAnimation.animator.SetTrigger("ThrowGrenade");
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Waits for OnGrenadeAbilityAnimationComplete.
            sequence.Add(SequenceOfAction.While(() => !_isReadyDrop));

            sequence.Add(() => card.characterAnimation.RotateTorsoToIdle());

            sequence.Add(() =>
            {
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle");
                ActivatedAbility = false;

                card.characterAnimation.IsCaptureTorsoBone = false;
                Owner.OnActionComplete();
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return sequence;
        }
        protected void Explode(Grenade g)
        {
            // Returns only when the ability is over and no grenade is pending, so a grenade that
            // lands after the sequence ended still applies its effects.
            if (!ActivatedAbility && _activeGrenade == null)
                    return;

            if (_activeGrenade != null)
            {
                PlaySound(SoundAnimations.Animation_Ability_LauncherEnd);

                // Unsubscribing and clearing before executeAction means a second OnExploded from
                // the same grenade does nothing.
                _activeGrenade.OnExploded -= Explode;
                _activeGrenade = null;
                executeAction();
            }
        }
        protected void OnDroppedGrenade()
        {
            if (!ActivatedAbility)
                return;
            if (_activeGrenade != null)
                _activeGrenade.Dropped();
        }
        protected void OnGrenadeAbilityAnimationComplete()
        {
            if (!ActivatedAbility)
                return;
            _isReadyDrop = true;
        }
    }
}
