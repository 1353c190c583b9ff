/*
 * Turns one AbilityIsUsedEvent, plus the per-target events that follow it in the shared event
 * queue, into a queued animation sequence for an attack with several shots. ExtractAbilityEffects
 * scans the queue after the triggering event and gathers hits, misses, critical strikes, damage
 * deltas, applied and status effects, and deaths into one EventTarget per shot. It marks the
 * events it absorbs as withdrawn. Use calls it, then builds a SequenceOfAction: wait for the
 * owner, follow the target, swap the weapon, rotate, aim, fire one shot per EventTarget, then end
 * the attack and report completion. The step closures share locals such as angle, aimingRotation
 * and _waitShotAnimationEnd, so they rely on running in the order they are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Evrino.MadDogs.Game.Events;
using Assets.Plugins.Logs;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Point = Evrino.MadDogs.GameParameters.Point;

namespace Game.Tactical.View
{
	public class MultiAttackAbilityBehaviour : BaseAbilityBehaviour
	{
		protected static readonly Evrino.MadDogs.ILog Log = UnityLogManager.Default.GetLogger(typeof(MultiAttackAbilityBehaviour));

		public override SequenceOfAction Use(EventWrapper evt)
		{
			var card = GetOwnerAsCharacter();

			var sequence = new SequenceOfAction();

			// Holds the sequence until the owner is neither busy nor playing a hit reaction, so
			// this attack does not start over another action.
			sequence.Add(SequenceOfAction.While(() => card.IsBusy || card.characterAnimation.IsHitAnimationPlay));
			sequence.Add(PlayUseSound()); //Включить время работы способности звук
			sequence.Add(new SequenceOfAction.QAction(() =>
			{
				// Other sequences that wait on IsBusy hold until the flag is cleared again.
				card.IsBusy = true;                           
				return SequenceOfAction.ActionStatus.Next;
			}));

			// The first steps are already queued at this point. A null result, meaning a failed
			// ability roll, returns a fresh empty sequence, so those steps are dropped and the
			// owner is never marked busy.
			var effects = ExtractAbilityEffects(evt);

			if (effects == null)
			{	//event was withdrawn
				return new SequenceOfAction();
			}

			var weaponTemplateId = effects.weaponTemplateId;

            //if weaponTemplateId is empty then use current weapon 
		    if (string.IsNullOrEmpty(weaponTemplateId))
		    {
                Log.Warn("weaponTemplateId is empty");

		        weaponTemplateId = card.weapons.CurrentWeapon.WeponTemplateId;
		    }

		    bool isMelee = false;
            // Without a tactical game isMelee stays false, so the line of attack below is computed
            // as for a ranged weapon.
            if (null != TacticalViewInstance.Instance.tacticalGame)
            {
		        isMelee = TacticalViewInstance.Instance.tacticalGame.GameData.GetWeaponTemplate(weaponTemplateId).IsMelee();
		    }
 
            // Keeps the view entities whose key matches a parsed target Id. int.Parse throws on a
            // non-numeric Id. Several EventTargets with the same Id still match only one entity.
            var targets = TacticalViewInstance.Instance.allEntities.Where(x => effects.targets.Any(t => (x.Key == int.Parse(t.Id)))).Select(x => x.Value).ToList();
			var ImpactZoneTargets = new List<IDynamicObject>();

			// If the main target has no view entity, an empty sequence is returned and the steps
			// queued so far are dropped.
			var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(effects.mainTargetId));

			var targetOrthoPos = Vector3.zero.From(effects.mainTargetPosition);
			var angle = 0f;
			var targetUnitPos = Vector3.zero;
			// Set before each shot and cleared by ApplyAfterUsingFunc. The wait step after the
			// shot loops on it.
			var _waitShotAnimationEnd = false;

			if (target == null)
			{
				return new SequenceOfAction();
			}

			targetUnitPos = TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position);

			// Replaces the event's position with the target's aim point, first in the view's local
			// space and then in ortho coordinates. This value drives the body rotation.
			targetOrthoPos = TileMath.UnitToOrtho(TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position));
            
			sequence.Add(new SequenceOfAction.QAction(() =>
			{
				TacticalViewInstance.Instance.cameraController.Follow(target.transform);                      
				return SequenceOfAction.ActionStatus.Next;
			}));
			//Отображение название абилки и попадания

			if (!string.IsNullOrEmpty(weaponTemplateId))
			{
				// SwapWeapon's steps are spliced in here, so the weapon change plays before the
				// turn and the aim.
				sequence.AddRange(card.weapons.SwapWeapon(weaponTemplateId));
			}

			//orienting the attackCharacter parallel to player

			if (TemplateId != "RangedAttack" && TemplateId != "MeleeAttack")
			{
				// Only abilities other than the plain ranged and melee attacks show the ability
				// HUD info and highlight the main target.
				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(evt.evt as AbilityIsUsedEvent, null, HUDManager.AbilityTypeEffect.Auto);
					TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id.ToString());
					return SequenceOfAction.ActionStatus.Next;
				}));
			}

			sequence.Add(new SequenceOfAction.QAction(() =>
			{
				// Evaluated when the step runs, not when the sequence is built, so it uses the
				// owner's position at that moment. The result goes through SnapNumber with a
				// 45-degree step.
				angle = TileMath.SnapNumber(TileMath.GetSideAngle(Owner.orthoPosition, targetOrthoPos, TileMath.Forward), 45f);
				return SequenceOfAction.ActionStatus.Next;
			}));

			// Rotate's return value is used directly as this step's status.
			sequence.Add(new SequenceOfAction.QAction(() => card.characterAnimation.movement.Rotate(angle)));

			// Falls back to the current weapon when the template id is not among the card's
			// weapons.
			var weapon = card.weapons.GetWeaponById(weaponTemplateId) ?? card.weapons.CurrentWeapon;
            


            // With no weapon at all, the aim and the shots are skipped. The closing steps still
            // run, so the owner's action still completes.
            if (weapon == null)
			{
                Log.Error("Weapon not found weaponTemplateId: " + weaponTemplateId);
                //end sequence
				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					card.characterAnimation.EndAttack();
					return SequenceOfAction.ActionStatus.Next;
				}));
				sequence.Add(new SequenceOfAction.QAction(() => card.characterAnimation.RotateTorsoToIdle()));

				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					card.characterAnimation.IsCaptureTorsoBone = false;
					return SequenceOfAction.ActionStatus.Next;
				}));
				//action complete
				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					card.weapons.CheckReload(card.weapons.CurrentWeapon);
					Owner.OnActionComplete();
					return SequenceOfAction.ActionStatus.Next;
				}));
				return sequence;
			}

			sequence.Add(new SequenceOfAction.QAction(() =>
												 {
				                                     // Briefly plays the weapon's aim node on its attack
				                                     // layer to measure the torso rotation toward
				                                     // targetUnitPos, then restores the previous
				                                     // animation state. The stored rotation feeds AimTo
				                                     // in the next step.
				                                     var previousState = card.characterAnimation.GetCurrentStateAndPlay(weapon.AttackAimNode, weapon.AttackLayer);
				                                     aimingRotation = card.characterAnimation.GetTargetRotation(targetUnitPos, weapon.Aim, false);
				                                     card.characterAnimation.SetAnimationState(previousState);
				                                     return SequenceOfAction.ActionStatus.Next;
			                                     }));

			//character rotates the torso to the target
			sequence.Add(new SequenceOfAction.QAction(() => card.characterAnimation.AimTo(aimingRotation)));

			//enable posture animation
			sequence.Add(new SequenceOfAction.QAction(() =>
													 {
				                                         card.characterAnimation.PrepareAttack();
				                                         return SequenceOfAction.ActionStatus.Next;
			                                         }));

			// One shot per EventTarget, misses included. The item is copied into a local that this
			// iteration's callbacks capture.
			foreach (var item in effects.targets)
			{
				var t = item;

				// Waits for any hit reaction from the previous shot to finish before setting up
				// the next one.
				sequence.Add(SequenceOfAction.While(() => card.characterAnimation.IsHitAnimationPlay));

				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					//получаем цель в направлении выстрела
					var line = TacticalViewInstance.Instance.GetLineOfAttack(Owner.orthoPosition.ToPoint(), effects.mainTargetPosition, !isMelee);
					var entities = TacticalViewInstance.Instance.GetEntitiesInZone(new HashSet<Point>(line));

					// missTargets is a deferred query, so it is evaluated again when the
					// before-use callback enumerates it. ImpactZoneTargets grows on every shot and
					// may hold the same entity more than once.
					var missTargets = entities.Where(i => !targets.Contains(i));

					ImpactZoneTargets.AddRange(missTargets);
					ImpactZoneTargets.AddRange(targets);

					// The three weapon callbacks are overwritten for every shot, so each refers to
					// this iteration's t.
					card.weapons.ApplyBeforeUsingFunc = () =>
					{
						foreach (var otherTarget in missTargets)
						{
							TacticalViewInstance.Instance.FlinchCharacter(Owner.Id.ToString(), otherTarget.Id.ToString(), weaponTemplateId, false);
						}
					};

					card.weapons.ApplyAtTheTimeOfUseFunc = () =>
					{
						if (TacticalViewInstance.Instance != null)
						{
							// A critical strike is shown only when the shot did not miss.
							TacticalViewInstance.Instance.hudManager.ShowWeaponHudInfo(t.Id, t.IsCriticalStrike && !t.IsMissing, t.IsMissing, isMelee);

							// Damage is drawn only if either delta is non-zero. The last argument
							// is false when the owner hits itself.
							if ((t.HitPoints != 0) || (t.ArmorPoints != 0))
							{
								TacticalViewInstance.Instance.hudManager.VisualizeDamage(t.Id, Owner.Id.ToString(), t.HitPoints, t.ArmorPoints, card.weapons.CurrentWeapon.damageType, card.weapons.CurrentWeapon.GetAttackType(),
								                                                         t.Id != Owner.Id.ToString());
							}

							if (t.appliedEffects.Count > 0)
							{
								foreach(var effect in t.appliedEffects)
								{
									TacticalViewInstance.Instance.hudManager.ShowAppliedEffects (effect);
								}
							}
							if (t.statusEffects.Count > 0)
							{
								foreach (
									var effectEvent in t.statusEffects)
									TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(effectEvent);
							}


							if (t.deathEvent != null)
							{
								// The death event was withdrawn during extraction, so it is queued
								// for execution here, at the moment of impact.
								TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(t.deathEvent);
							}
						}
					};

					card.weapons.ApplyAfterUsingFunc = () => { _waitShotAnimationEnd = false; return; };  // сообщаем что выстрел завершен чтоб выйти из цикла ожидания таргет кадра

					return SequenceOfAction.ActionStatus.Next;
				}));

				//shot
				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					_waitShotAnimationEnd = true;
					card.characterAnimation.PlayShotAnimation(AttackType.Custom);
					return SequenceOfAction.ActionStatus.Next;
				}));

				// The sequence does not advance until the weapon's after-use callback clears the
				// flag.
				sequence.Add(SequenceOfAction.While(() => (_waitShotAnimationEnd)));

				sequence.Add(new SequenceOfAction.QAction(() =>
				{
					if ((ImpactZoneTargets != null))
					{
						// Releases the flinch on every character gathered so far, including
						// targets of earlier shots.
						foreach (var impactZoneTarget in ImpactZoneTargets)
						{
							var other = impactZoneTarget as ICharacter;

							if (other != null)
								other.StopFlinch();
						}
					}
					return SequenceOfAction.ActionStatus.Next;
				}));
			}

			// Closing steps shared with the no-weapon path: end the attack pose, return the torso
			// to idle and release torso bone capture.
			sequence.Add(new SequenceOfAction.QAction(() => 
			                                          {
				                                          card.characterAnimation.EndAttack();
				                                          return SequenceOfAction.ActionStatus.Next;
			                                          }));
			sequence.Add(new SequenceOfAction.QAction(() => card.characterAnimation.RotateTorsoToIdle()));

			sequence.Add(new SequenceOfAction.QAction(() =>
			{
				card.characterAnimation.IsCaptureTorsoBone = false;
				return SequenceOfAction.ActionStatus.Next;
			}));
			//Меняет состояние после атаки при магазине = 0
			sequence.Add(new SequenceOfAction.QAction(() =>
			{
				card.weapons.CheckReload(card.weapons.CurrentWeapon);
				                    
				// Clears MyTarget when the main target died, otherwise keeps it as the owner's
				// current target.
				card.MyTarget = (target.IsDead) ? null : (target as ICharacter);
				Owner.OnActionComplete();
				return SequenceOfAction.ActionStatus.Next;
			}));

			return sequence;
		}

		/// <summary>
		/// Returns null when the ability roll failed. Otherwise it returns the weapon, ability and
		/// main target with a list of per-shot EventTargets built from the following queue events
		/// of the same source and command.
		/// </summary>
		public override ExtractResult<EventTarget> ExtractAbilityEffects(EventWrapper evnt)
		{
			var _evt = ((evnt.evt) as AbilityIsUsedEvent);

			var result = new ExtractResult<EventTarget>
							 {
								 weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_evt.Ability),
								 abilityTemplateId = _evt.AbilityTemplateId,
								 mainTargetId = evnt.targetId,
								 mainTargetPosition = _evt.TargetPosition 
							 };


			var eventList = TacticalViewInstance.Instance.EventsQueue.events;

            //if all attack missed
            var isAttackMissed = eventList.FirstOrDefault(x => x != null && !x.isWithdrawn && x.sourceId == evnt.sourceId && x.commandId == evnt.commandId && x.evt is AbilityRollFailedEvent && (x.evt as AbilityRollFailedEvent).AbilityTemplateId == _evt.AbilityTemplateId) != null;

            // Any non-withdrawn AbilityRollFailedEvent with the same source, command and ability
            // anywhere in the queue makes the whole use count as missed.
            if (isAttackMissed)
		    {
		        return null;
            }

            var currentEvent = eventList.FirstOrDefault(x => x != null && x == evnt);

		    var indexOfCurrentEvt = 0;

            if (currentEvent != null)
		    {
		        // Scanning starts just after the triggering event. For example, an event at index
		        // 4 starts the scan at 5. If the event is not in the queue, the scan starts at 0.
		        indexOfCurrentEvt = Mathf.Max(0, eventList.IndexOf(currentEvent) + 1);
		    }

			var list = new List<EventTarget>();

			for (int i = indexOfCurrentEvt; i < eventList.Count; i++)
			{
				if (eventList[i] == null)
				{
					continue;
				}

			    // Only events from the same source and command are considered. All others are left
			    // untouched.
			    if ((eventList[i].sourceId == evnt.sourceId) && (eventList[i].commandId == evnt.commandId))
			    {
                    // The matching AbilityHasBeenUsedEvent for the same ability and main target
                    // marks the end of this use.
                    if ((eventList[i].evt is AbilityHasBeenUsedEvent) && ((eventList[i].evt as AbilityHasBeenUsedEvent).AbilityTemplateId == _evt.AbilityTemplateId) && (eventList[i].targetId == result.mainTargetId))
                    {
                        break;
                    }

			        if ((eventList[i].evt) is EntityHasDiedEvent)
			        {
			            var _event5 = (eventList[i].evt) as EntityHasDiedEvent;

                        var targetID = EventQueueHandler.GetEntityID(_event5.Entity);

			            // When the ability yielded no weapon id, the first event that carries a
			            // damage source supplies one.
			            if (string.IsNullOrEmpty(result.weaponTemplateId))
			            {
			                result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event5.DamageSource);
			            }

			            // A death attaches to the latest entry for that entity. Without one it
			            // creates its own entry, which also produces a shot in Use.
			            var target = list.LastOrDefault(x => x.Id == targetID);

			            if (target == null)
			            {
			                list.Add(new EventTarget { Id = targetID, deathEvent = eventList[i] });
			            }
			            else
			            {
			                target.deathEvent = eventList[i];
			            }

			            eventList[i].isWithdrawn = true;
			        }

					else if ((eventList[i].evt) is ShotHitTargetEvent)
					{
						var _event = (eventList[i].evt) as ShotHitTargetEvent;

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event.Ability);
						}

						var id = EventQueueHandler.GetEntityID(_event.Target);

						// Every hit adds a new entry, so two hits on one entity give two shots.
						list.Add(new EventTarget { Id = id, IsCriticalStrike = _event.IsCriticalStrike, position = _event.TargetPosition });

						eventList[i].isWithdrawn = true;
					}

					else if ((eventList[i].evt) is ShotMissTargetEvent)
					{
						var _event = (eventList[i].evt) as ShotMissTargetEvent;

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event.Ability);
						}

						var id = EventQueueHandler.GetEntityID(_event.Target);
						list.Add(new EventTarget
						{
							Id = id,
							IsMissing = true,
							position = _event.TargetPosition
						});

						eventList[i].isWithdrawn = true;
					}

					else if ((eventList[i].evt) is ShotCriticalStrikeTargetEvent)
					{
						var _event = (eventList[i].evt) as ShotCriticalStrikeTargetEvent;

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event.Ability);
						}

						var targetID = EventQueueHandler.GetEntityID(_event.Target);

						// A critical strike marks the latest entry for that entity, or adds one if
						// there is none yet.
						var target = list.LastOrDefault(x => x.Id == targetID);

						if (target == null)
						{
							list.Add(new EventTarget { Id = targetID, IsCriticalStrike = true, position = _event.TargetPosition });
						}
						else
						{
							target.IsCriticalStrike = true;
						}



						eventList[i].isWithdrawn = true;
					}

					else if ((eventList[i].evt) is EntityHitPointsChangedEvent)
					{
						var _event2 = (eventList[i].evt) as EntityHitPointsChangedEvent;

						var targetID = EventQueueHandler.GetEntityID(_event2.Entity);

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event2.ChangeSource);
						}

						var target = list.LastOrDefault(x => x.Id == targetID);

						// The delta is assigned, not summed, so a later change for the same entry
						// overwrites it. A change for an entity with no entry yet is withdrawn and
						// lost.
						if (target != null)
						{
							target.HitPoints = _event2.Delta;
						}

						eventList[i].isWithdrawn = true;
					}

					else if ((eventList[i].evt) is EntityArmorPointsChangedEvent)
					{
						var _event2 = (eventList[i].evt) as EntityArmorPointsChangedEvent;

						var targetID = EventQueueHandler.GetEntityID(_event2.Entity);

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_event2.ChangeSource);
						}

						var target = list.LastOrDefault(x => x.Id == targetID);

						if (target != null)
						{
							target.ArmorPoints = _event2.Delta;
						}

						eventList[i].isWithdrawn = true;
					}

					else if ((eventList[i].evt) is EffectIsAppliedEvent)
					{
						var effectIsAppliedEvent = (eventList[i].evt) as EffectIsAppliedEvent;

						var target = list.LastOrDefault(x => x.Id == EventQueueHandler.GetEntityID(effectIsAppliedEvent.Target));

						if (string.IsNullOrEmpty(result.weaponTemplateId))
						{
							result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(effectIsAppliedEvent.Source);
						}

						if (target != null)
						{
							target.appliedEffects.Add (effectIsAppliedEvent);
						}
						eventList[i].isWithdrawn = true;
					}

				    // This is a separate if, not part of the chain above. Status changes attach to
				    // the latest entry and are withdrawn.
				    if ((eventList[i].evt) is EntityStatusEffectsChangedEvent)
                    {
                        var _event = (eventList[i].evt) as EntityStatusEffectsChangedEvent;
                        var targetID = EventQueueHandler.GetEntityID(_event.Entity);

                        var target = list.LastOrDefault(x => x.Id == targetID);


				        if (target != null)
				        {
                            target.statusEffects.Add(_event);
				        }

                        eventList[i].isWithdrawn = true;
                    }
				    else if ((eventList[i].evt) is EntityActionPointsChangedEvent)
				    {
				        // Action point and magazine changes are not withdrawn. They are queued for
				        // execution right away.
				        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(eventList[i]);
                    }
                    else if ((eventList[i].evt) is EntityWeaponMagazineShotsChangedEvent)
                    {
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(eventList[i]);
                    }
				}
			}
			// Entry order follows queue order, and Use fires its shots in that order.
			result.targets = list;

			return result;
		}

	}
}
