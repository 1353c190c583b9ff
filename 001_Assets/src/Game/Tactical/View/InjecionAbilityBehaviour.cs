/*
 * Plays the injection ability. Use builds a sequence that turns toward the target unless the owner
 * targets itself, then plays the ability animator with a "Self" flag and waits. The handlers do
 * the visible work: OnShowPistol spawns the stimulator in the left hand, OnApplyMedic shows HUD
 * results for every target, and OnMedicComplete clears _waitReady and destroys the stimulator so
 * the sequence can restore the weapon and finish.
 */
using Evrino.MadDogs.Game.Events;
using Assets.Scripts.Game.Sound;
using UnityEngine;
using System;

namespace Game.Tactical.View
{
    public class InjecionAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Prefab cloned into the left-hand holder by OnShowPistol; the clone is kept in tempGO.
        /// </summary>
        public GameObject stimulator;
      
        private bool _waitReady;
        private ExtractResult<EventTarget> effects;
        private AbilityIsUsedEvent e;

        public override SequenceOfAction Use(EventWrapper evt)
        {
            ActivatedAbility = true;
            var card = GetOwnerAsCharacter();
            var targetId = evt.targetId;
            // targetId must parse as an integer; an entity that is not an ICharacter, or no
            // entity, yields an empty sequence.
            var target = TacticalViewInstance.Instance.GetEntityByID(Int32.Parse(targetId)) as ICharacter;

            if(target == null)
                return new SequenceOfAction();

            e = evt.evt as AbilityIsUsedEvent; 

            _waitReady = true;
            effects = ExtractAbilityEffects(evt);
            if(effects == null)
                return new SequenceOfAction();
            
            var targetOrthoPosition = new Vector3().From(e.TargetPosition);
            // Reference comparison, true when the owner uses the ability on itself; it skips the
            // turn and sets the animator's "Self" flag.
            bool isSelf = target == card;
            var angle = 0f;
            SequenceOfAction act = new SequenceOfAction();
            act.Add(PlayUseSound());
            act.Add(()=>
            {
                if (isSelf)
                    return SequenceOfAction.ActionStatus.Next;

                var dir = Owner.orthoPosition;
                angle = TileMath.GetSideAngle(dir, targetOrthoPosition, TileMath.Forward);
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            });
            act.Add(() =>
            {
                PlaySound(SoundAnimations.Animation_Ability_SyringeStart);
                card.weapons.VisibilityWeapon(false);                

                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.characterAnimation.movement.DiagonalPosition();

                card.characterAnimation.animator.SetBool("Self", isSelf);
                card.characterAnimation.animator.SetTrigger("Apply");

                return SequenceOfAction.ActionStatus.NextFrame;
            });
            // Released by OnMedicComplete.
            act.Add(SequenceOfAction.While(() => _waitReady));
            act.Add(() =>
            {
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                Owner.OnActionComplete();          
                ActivatedAbility = false;
                card.weapons.VisibilityWeapon(true);
                return SequenceOfAction.ActionStatus.NextFrame;
            });

            return act;
        }

        private void OnShowPistol()
        {
            if (!ActivatedAbility)
                return;

            tempGO = Instantiate(stimulator, (Owner as ICharacter).holders.LeftHand) as GameObject;
            tempGO.transform.localPosition = Vector3.zero;
            tempGO.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Shows results only when the main target exists. isHelp is true when that target shares
        /// the owner's team and picks the lighting style for every target. Damage is drawn only
        /// when a target's hit or armor points are non-zero; for example, a target with 0 and 0
        /// still gets lighting and effects but no damage popup.
        /// </summary>
        private void OnApplyMedic()
        {
            if (!ActivatedAbility)
                return;

            bool isHelp = false;
            // A null or empty main target id, or no entity for it, means nothing is shown at all.
            if(String.IsNullOrEmpty(effects.mainTargetId))
                return; 

            var main = TacticalViewInstance.Instance.GetEntityByID(Int32.Parse(effects.mainTargetId));
            if(main == null)
                return;

            isHelp = Owner.teamId == main.teamId;

            foreach(var item in effects.targets)
            {
                if(item.HitPoints != 0 || item.ArmorPoints != 0)
                {
                    TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, Owner.Id.ToString(), item.HitPoints,
                                                                             item.ArmorPoints, DamageType.SingleHit, AttackType.Attack1, true);
                }
                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id, isHelp);
                // Passes no target id and the Auto effect type, once per target.
                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e as AbilityIsUsedEvent, null, HUDManager.AbilityTypeEffect.Auto);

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
        /// Stimulator instance spawned by OnShowPistol and destroyed by OnMedicComplete.
        /// </summary>
        private GameObject tempGO;

        /// <summary>
        /// Ends the wait in Use and removes the stimulator from the hand.
        /// </summary>
        private void OnMedicComplete()
        {
            if (!ActivatedAbility)
                return;

            _waitReady = false;
            Destroy(tempGO);
        }
    }
}
