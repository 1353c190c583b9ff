/*
 * Plays the insecticide ability. Use swaps in the ability animator, hides the weapon and then
 * waits in two stages. OnInsecticide fires the spawned thrower, takes particles from the pool,
 * plays the gas sound and clears _waitGass two seconds later, after which the sequence shows each
 * target's smoke damage and effects. The sequence then waits for OnInsecticideComplete to clear
 * _waitReady before restoring the weapon and completing the owner's action. OnEquipInsecticide and
 * OnUnEquipInsecticide create and destroy the held thrower.
 */
using Evrino.MadDogs.Game.Events;
using Object = UnityEngine.Object;
using Assets.Scripts.Game.Sound;
using System;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Game.Tactical.View
{
    using UnityEngine;

    public class InsecticideAbilityBehaviour : BaseAbilityBehaviour
    {
        public InsecticideThrower weapon;
        /// <summary>
        /// Prefab pooled in Initialize and taken from that pool by its name in OnInsecticide.
        /// </summary>
        public GameObject particlesEffect;

        private bool _waitReady;
        /// <summary>
        /// Cleared two seconds after OnInsecticide; gates the HUD step.
        /// </summary>
        private bool _waitGass;
        private ExtractResult<EventTarget> effects;
        private InsecticideThrower tempWeapon;

        /// <summary>
        /// Creates a pool of one for particlesEffect and warms it up, so OnInsecticide relies on
        /// this having run.
        /// </summary>
        public override void Initialize(Ability ability, AbilityType type)
        {
            base.Initialize(ability, type);

            Pool.CreatePool(particlesEffect, 1, EmptyActionType.create);
            WarmUp.Up(particlesEffect);
        }

        public override SequenceOfAction Use(EventWrapper evt)
        {
            ActivatedAbility = true;
            var card = GetOwnerAsCharacter();

            effects = ExtractAbilityEffects(evt);
            // No effects means an empty sequence; both wait flags are left as they were.
            if (effects == null)
                return new SequenceOfAction();

            _waitReady = true;
            _waitGass = true;

            SequenceOfAction act = new SequenceOfAction();
            act.Add(PlayUseSound());
            act.Add(() =>
            {                
                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.weapons.VisibilityWeapon(false);
                return SequenceOfAction.ActionStatus.NextFrame;                
            });
            // Released by the timer started in OnInsecticide, so results appear two seconds after
            // the spray rather than at once.
            act.Add(SequenceOfAction.While(()=> _waitGass));
            act.Add(() =>
            {
                foreach (var item in effects.targets)
                {
                    // Damage is drawn only when hit or armor points are non-zero, using
                    // DamageType.Smoke.
                    if(item.HitPoints != 0 || item.ArmorPoints != 0)
                    {
                        TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, Owner.Id.ToString(), item.HitPoints,
                                                                                 item.ArmorPoints, DamageType.Smoke, AttackType.Attack1, true);
                    }

                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id , false);
                    TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(evt.evt as AbilityIsUsedEvent, item.Id, HUDManager.AbilityTypeEffect.Negative);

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
            // Released by OnInsecticideComplete; this flag is independent of the gas timer, so
            // either may clear first.
            act.Add(SequenceOfAction.While(() => _waitReady));
            act.Add(() =>
            {
                card.weapons.VisibilityWeapon(true);
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                Owner.OnActionComplete();
                card.characterAnimation.IsCaptureTorsoBone = false;
                ActivatedAbility = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            });
            return act;
        }

        private void OnEquipInsecticide()
        {
            if (!ActivatedAbility)
                return;

            // Spawned as a child of the right-hand holder and reset to zero offset and rotation;
            // OnInsecticide fires this instance.
            tempWeapon = (Instantiate(weapon.gameObject, (Owner as ICharacter).holders.RightHand) as GameObject).GetComponent<InsecticideThrower>();

            tempWeapon.transform.localPosition = Vector3.zero;
            tempWeapon.transform.localRotation = Quaternion.identity;
        }

        private void OnInsecticide()
        {
            if (!ActivatedAbility)
                return;

            tempWeapon.Fire();   
            // Particles are placed at the owner's position with no rotation.
            Pool.GetItem(particlesEffect.name, Owner.transform.position, Quaternion.identity);

            PlaySound(SoundAnimations.AbilityGas);

            // Timer on this behaviour that clears _waitGass after 2 seconds.
            this.WaitTime(() => _waitGass = false, 2f);            
        }
       
        private void OnUnEquipInsecticide()
        {
            if (!ActivatedAbility)
                return;

            Destroy(tempWeapon.gameObject);
        }
        
        private void OnInsecticideComplete()
        {
            if (!ActivatedAbility)
                return;

            _waitReady = false;
        }
    }
}
