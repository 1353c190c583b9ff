/*
 * Plays a single weapon attack triggered by an ability. Use builds a SequenceOfAction that waits
 * until the owner is free, plays the use sound and marks the owner busy. It chooses the weapon
 * template, follows the main target with the camera, swaps weapons if needed, then installs two
 * callbacks on card.weapons: one flinches bystanders and shows ability info before the shot, the
 * other shows hits, damage and effects and queues deaths at the moment of use. The chosen weapon's
 * own Use steps run next, and a last step stops every flinch, checks reload and completes the
 * owner's action. Steps are built now but run later, so they read locals such as targets and
 * ImpactZoneTargets captured here.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;


#endregion

namespace Game.Tactical.View
{
    public class SingleAttackAbilityBehaviour : BaseAbilityBehaviour
    {
        protected static readonly Evrino.MadDogs.ILog Log =
            Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof (SingleAttackAbilityBehaviour));

        public override SequenceOfAction Use(EventWrapper evt)
        {
            var card = GetOwnerAsCharacter();
            var seq = new SequenceOfAction();

            // Waits while the owner is busy or still playing a hit reaction.
            seq.Add(SequenceOfAction.While(() => card.IsBusy || card.characterAnimation.IsHitAnimationPlay));
            seq.Add(PlayUseSound());
            seq.Add(() =>
            {
                // IsBusy is set inside the sequence so it takes effect only after the wait above
                // has passed.
                card.IsBusy = true;
                return SequenceOfAction.ActionStatus.Next;
            });
            // Extraction happens after the first steps are added; if it fails, those steps are
            // discarded and an empty sequence is returned.
            var effects = ExtractAbilityEffects(evt);
            if (effects == null)
            {
                return new SequenceOfAction();
            }
            var weaponTemplateId = effects.weaponTemplateId;
            // An empty template falls back to the current weapon's WeponTemplateId after a
            // warning.
            if (string.IsNullOrEmpty(weaponTemplateId))
            {
                Log.Warn("weaponTemplateId is empty");
                weaponTemplateId = card.weapons.CurrentWeapon.WeponTemplateId;
            }
            var isMelee = false;
            // isMelee stays false without a tacticalGame, so GetLineOfAttack below is then always
            // called with true as its last argument.
            if (null != TacticalViewInstance.Instance.tacticalGame)
            {
                isMelee = TacticalViewInstance.Instance.tacticalGame.GameData.GetWeaponTemplate(weaponTemplateId).IsMelee();
            }

            IDynamicObject target = null;
            // Entities hit by the attack: those whose key matches the Id of a target not marked
            // IsMissing; Ids are parsed with int.Parse on each comparison.
            var targets = TacticalViewInstance.Instance.allEntities.Where(x =>
                effects.targets.Any(t => !t.IsMissing && x.Key == int.Parse(t.Id))).Select(x => x.Value).
                ToList();

            var ImpactZoneTargets = new List<IDynamicObject>();
            target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(effects.mainTargetId));
            // Default aim is the centre of the main target's tile; it is replaced by the target's
            // TargetAim when the entity exists.
            var targetPos = TileMath.OrthoToUnit(new Vector3(0, 0, 0).From(effects.mainTargetPosition));
            if (target != null)
            {
                targetPos = TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position);
                seq.Add(()=>
                {
                    TacticalViewInstance.Instance.cameraController.Follow(target.transform, false);
                    return SequenceOfAction.ActionStatus.Next;
                });
            }
            if (!string.IsNullOrEmpty(weaponTemplateId))
            {
                // The weapon swap is queued before the setup step, so the callbacks are installed
                // on the weapon set after swapping.
                seq.AddRange(card.weapons.SwapWeapon(weaponTemplateId));
            }
            seq.Add(() =>
            {
                var powerZone =
                    TacticalViewInstance.Instance.GetLineOfAttack(Owner.orthoPosition.ToPoint(),
                        effects.mainTargetPosition, !isMelee);

                var tempZone = TacticalViewInstance.Instance.GetEntitiesInZone(new HashSet<Point>(powerZone));
                // Zone entities not among the hit targets flinch. Example: zone holds A, B and C,
                // effects list A as hit and B as missing, so targets is {A} and missTargets is {B,
                // C}. The query is lazy and is enumerated again in the callback over the same
                // captured lists.
                var missTargets = tempZone.Where(i => !targets.Contains(i));
                ImpactZoneTargets.AddRange(missTargets);
                ImpactZoneTargets.AddRange(targets);
                card.MyTarget = target as ICharacter;
                card.weapons.ApplyBeforeUsingFunc = () =>
                {
                    foreach (var changeObject in missTargets)
                    {
                        TacticalViewInstance.Instance.FlinchCharacter(Owner.Id.ToString(), changeObject.Id.ToString(), weaponTemplateId, false);
                    }
                    // Ability HUD info and lighting are skipped for the plain RangedAttack and
                    // MeleeAttack templates.
                    if (null != TacticalViewInstance.Instance.tacticalGame && TemplateId != "RangedAttack" && TemplateId != "MeleeAttack")
                    {
                        var e = evt.evt as AbilityIsUsedEvent;
                        TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, null, HUDManager.AbilityTypeEffect.Auto);
                        if (target != null)
                        {
                            TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id.ToString());
                        }
                    }
                };
                card.weapons.ApplyAtTheTimeOfUseFunc = () =>
                {
                    if (TacticalViewInstance.Instance != null)
                    {
                        foreach (var eventTarget in effects.targets)
                        {
                            // A critical strike is shown only for targets that were not missed.
                            TacticalViewInstance.Instance.hudManager.ShowWeaponHudInfo(eventTarget.Id,
                                eventTarget.IsCriticalStrike && !eventTarget.IsMissing, eventTarget.IsMissing, isMelee);

                            if (eventTarget.HitPoints != 0 || eventTarget.ArmorPoints != 0)
                            {
                                // The last argument is false when the damaged target is the owner
                                // itself.
                                TacticalViewInstance.Instance.hudManager.VisualizeDamage(
                                    eventTarget.Id,
                                    Owner.Id.ToString(),
                                    eventTarget.HitPoints,
                                    eventTarget.ArmorPoints,
                                    card.weapons.CurrentWeapon.damageType,
                                    card.weapons.CurrentWeapon.GetAttackType(), eventTarget.Id != (this.Owner.Id.ToString()));
                            }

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

                            Log.Debug("ApplyAtTheTimeOfUseFunc id = " + eventTarget.Id + " deathEvent=" + eventTarget.deathEvent);
                            if (eventTarget.deathEvent != null)
                            {
                                TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(eventTarget.deathEvent);
                            }
                        }
                    }
                };

                return SequenceOfAction.ActionStatus.Next;
            });


            IWeapon weapon;
            // Uses the requested weapon, else the current one; if neither exists the error is
            // logged and no weapon steps are added, so the final step follows the setup step
            // directly.
            weapon = card.weapons.GetWeaponById(weaponTemplateId) ?? card.weapons.CurrentWeapon;
            if (weapon != null)
            {
                seq.AddRange(weapon.Use(targetPos));
            }
            else
            {
                Log.Error("Weapon not found weaponTemplateId: " + weaponTemplateId);
            }

            seq.Add(() =>
            {
                if (ImpactZoneTargets != null)
                {
                    // Stops flinching on every zone entity, hit or not; entities that are not
                    // characters are skipped.
                    foreach (var eventTarget in ImpactZoneTargets)
                    {
                        var currentCharacter = eventTarget as ICharacter;
                        if (currentCharacter != null)
                        {
                            currentCharacter.StopFlinch();
                        }
                    }
                }
                // Reload is checked on the current weapon before the owner's action is completed.
                card.weapons.CheckReload(card.weapons.CurrentWeapon);
                Owner.OnActionComplete();
                return SequenceOfAction.ActionStatus.Next;
            });
            return seq;
        }
    }
}
