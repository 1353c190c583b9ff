/*
 * Builds the sequence for an ability delivered through the owner character's current weapon. Use
 * checks the target and extracts effects up front, then the sequence plays the use sound, turns
 * the character toward the target in 45-degree steps, and stores on the character's weapons an
 * ApplyAtTheTimeOfUseFunc callback holding all HUD work, so damage, lighting and effects show when
 * the weapon code invokes it rather than in a step of their own. The current weapon's own steps
 * follow, and a final step updates the character's target, completes the action and clears
 * ActivatedAbility.
 */
using UnityEngine;
using Evrino.MadDogs.Game.Events;

namespace Game.Tactical.View
{
    public class BlindingStrikeAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Requires an ICharacter owner; GetOwnerAsCharacter throws before ActivatedAbility is set
        /// otherwise.
        /// </summary>
        public override SequenceOfAction Use(EventWrapper evt)
        {
            var card = this.GetOwnerAsCharacter();
            var e = evt.evt as AbilityIsUsedEvent;

            this.ActivatedAbility = true;
            // The target comes from the wrapper's targetId, while the aim position comes from the
            // event's TargetPosition.
            var targetId = evt.targetId;
            var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(targetId));
            // Checked before extraction, so a missing target leaves the queue's events unconsumed.
            // ActivatedAbility is then cleared and the owner's action is completed.
            if (target == null)
            {
                this.Owner.OnActionComplete();
                this.ActivatedAbility = false;
                return new SequenceOfAction();
            }

            // Converted once here; both the rotation step and the weapon's use aim at this same
            // position.
            var targetOrthoPosition = Vector3Extend.From(new Vector3(), e.TargetPosition);
            float angle = 0f;
            var effects = this.ExtractAbilityEffects(evt);
			if (effects == null)
			{
				this.Owner.OnActionComplete();
				this.ActivatedAbility = false;
				return new SequenceOfAction();
			}
				
            var sequence = new SequenceOfAction();
			sequence.Add (this.PlayUseSound ());
            sequence.Add(() => {
                // The angle is computed when the step runs, from the owner's position at that
                // time; snapping to 45 degrees limits facing to eight directions, for example 100
                // degrees becomes 90.
                angle = TileMath.GetSideAngle(this.Owner.orthoPosition, targetOrthoPosition, TileMath.Forward);
                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45f));
            });

            sequence.Add(()=> 
            {
                // This step only installs the callback and returns Next at once; assigning it
                // replaces any callback left earlier on the weapons object.
                card.weapons.ApplyAtTheTimeOfUseFunc = () => { 
                    foreach (var target2 in effects.targets)
                    {
                        if (target2.HitPoints != 0 || target2.ArmorPoints != 0)
                        {
                            TacticalViewInstance.Instance.hudManager.VisualizeDamage(target2.Id, this.Owner.Id.ToString(), target2.HitPoints, target2.ArmorPoints, DamageType.NoWeapon, AttackType.HitInFace, false);
                        }

                        // Lighting is flagged as a buff only when the target is the owner itself,
                        // while every target gets Negative HUD info.
                        TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target2.Id, target2.Id == this.Owner.Id.ToString());
                        TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, target2.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);

                        if (target2.appliedEffects.Count > 0)
                        {
                            foreach (var effect in target2.appliedEffects)
                            {
                                TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
                            }
                        }

                        if (target2.statusEffects.Count > 0)
                        {
                            foreach (var effect in target2.statusEffects)
                            {
                                TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(effect);
                            }
                        }
                        if (target2.deathEvent != null)
                        {
                            TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target2.deathEvent);
                        }
                    }
                    return;
                };
                return SequenceOfAction.ActionStatus.Next;
            });

            // The weapon's steps are added after the callback step, so the callback is in place
            // before any of them run.
            sequence.AddRange(card.weapons.CurrentWeapon.Use(targetOrthoPosition));

            sequence.Add(()=>
            {
                if (target != null) {
                    // MyTarget keeps the target only while it is alive; a dead target, or one that
                    // is not an ICharacter, sets it to null.
                    card.MyTarget = !target.IsDead ? target as ICharacter : null;
                }
                this.Owner.OnActionComplete();  
                this.ActivatedAbility = false; 
                return SequenceOfAction.ActionStatus.NextFrame;
            });

            return sequence;
        }
    }
}
