/*
 * Turns a queued ability-use event into a playable SequenceOfAction for the tactical view. Use
 * calls ExtractAbilityEffects, which scans the shared TacticalViewInstance event queue onward from
 * the triggering event and folds matching shot, hit point, armor, effect, status and death events
 * into one EventTarget per entity inside an ExtractResult. It marks most folded events withdrawn
 * so the queue does not play them again. Use then builds steps that play the ability sound, show
 * HUD damage, lighting and effects per target, requeue death events, and finally clear
 * ActivatedAbility and report completion to the owner. Awake binds Owner from this GameObject, and
 * Initialize must run before Use so TemplateId is set for the sound lookup.
 */
using Evrino.MadDogs.GameParameters;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Evrino.MadDogs.Game.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evrino.MadDogs.Game.Components.Tactical;
using Point = Evrino.MadDogs.GameParameters.Point;

namespace Game.Tactical.View
{
	/// <summary>
	/// Base component for an ability on a unit; subclasses such as BlindingStrikeAbilityBehaviour
	/// override Use to add animation or weapon steps while reusing extraction, sound and owner
	/// helpers.
	/// </summary>
	public class BaseAbilityBehaviour: MonoBehaviour, IAbilityBehaviour
    {
        public Evrino.MadDogs.Game.Components.Tactical.Ability ability { get; protected set; }
        public IDynamicObject Owner { get; protected set; }
        public string TemplateId { get; protected set; }
        public Evrino.MadDogs.GameParameters.AbilityType Type { get; protected set; }

        /// <summary>
        /// Set at the start of Use and cleared by the final step of the returned sequence, so it
        /// stays true while that sequence plays.
        /// </summary>
        public bool ActivatedAbility { get; protected set; }

        public const string baseAnimationNode = "Base Layer.Idles.Idle";
        public const int weaponLayer = 0;
        /// <summary>
        /// Inspector reference used only for its name: Start loads the bundled asset of that name
        /// and stores it here, giving null if the loaded object is not a RuntimeAnimatorController.
        /// </summary>
        public RuntimeAnimatorController _controller;
        public RuntimeAnimatorController _targetController;
        public string attackAimNode = "Base Layer.Fire";
        public int attackLayer;
        protected Quaternion aimingRotation = Quaternion.identity;

        public List<GameObject> dependentObjects = new List<GameObject>();
        private AnimationSoundPlayer soundPlayer;

        /// <summary>
        /// Falls back to a new SoundManager lookup on each access while the player cached in Awake
        /// is null, so callers can still obtain a player that was not ready at Awake.
        /// </summary>
        protected AnimationSoundPlayer SoundPlayer
        {
            get { return soundPlayer ?? SoundManager.GetPlayer<AnimationSoundPlayer>(); }
        }

        /// <summary>
        /// Extraction runs immediately, when Use is called, not when the sequence plays, so
        /// matching queue events are already withdrawn when this returns. A null extraction (a
        /// matching roll-failed event is pending) gives an empty sequence; otherwise the steps run
        /// in order: sound, visuals, completion.
        /// </summary>
        public virtual SequenceOfAction Use(EventWrapper evt)
        {
            this.ActivatedAbility = true;
            var effects = this.ExtractAbilityEffects(evt);

			if (effects == null)
			{
				return new SequenceOfAction();
			}
			
            var result = new SequenceOfAction();
			result.Add (this.PlayUseSound ());
            result.Add(() =>
            {
                bool isBuff = false;

                // With no main target every per-target visual is skipped, including the requeue of
                // death events collected during extraction.
                if (string.IsNullOrEmpty(effects.mainTargetId))
                {
                    return SequenceOfAction.ActionStatus.Next;
                }

                // The id string comes from EventQueueHandler.GetEntityID; int.Parse throws if it
                // is not numeric.
                var entity = TacticalViewInstance.Instance.GetEntityByID(int.Parse(effects.mainTargetId));
                if (entity == null)
                {
                    return SequenceOfAction.ActionStatus.Next;
                }

                // Buff styling is decided once from the main target's team and then applied to
                // every target's lighting, not judged per target.
                isBuff = this.Owner.teamId == entity.teamId;

                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(evt.evt as AbilityIsUsedEvent, null, HUDManager.AbilityTypeEffect.Auto);

                foreach (var target in effects.targets)
                {
                    // Only the net change is tested, so offsetting deltas show no numbers: for
                    // example events of -5 and +5 hit points sum to 0 and, with zero armor change,
                    // the target is skipped here.
                    if (target.HitPoints != 0 || target.ArmorPoints != 0)
                    {
                        // The last argument is true for every target except the owner itself.
                        TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, this.Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.SingleHit, AttackType.Attack1, target.Id != this.Owner.Id.ToString());
                    }

                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, isBuff);

                    if (target.appliedEffects.Count > 0)
                    {
                        foreach (var effect in target.appliedEffects)
                        {
                            TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
                        }
                    }

                    if (target.statusEffects.Count > 0)
                    {
                        foreach (var effect in target.statusEffects)
                        {
                            TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(effect);
                        }
                    }

                    if (target.deathEvent != null)
                    {
                        // Death events were withdrawn during extraction; putting them back here
                        // makes them execute after this target's damage and effects have been
                        // shown.
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
                    }
                }

                return SequenceOfAction.ActionStatus.Next;
            });
            result.Add(()=>
            {
                // Runs last, after all visuals, so the owner is told its action is complete only
                // once the sound and HUD steps have been queued through.
                this.ActivatedAbility = false;
                this.Owner.OnActionComplete();
                return SequenceOfAction.ActionStatus.Next;
            });
			
			return result;
        }

        /// <summary>
        /// Always returns a step that finishes with Next. The template is looked up when this
        /// method is called, while SoundManager readiness is checked only when the step runs, so a
        /// sound is skipped if the manager is not ready at that moment.
        /// </summary>
        protected virtual SequenceOfAction.QAction PlayUseSound()
        {
		    if (string.IsNullOrEmpty(this.TemplateId))
            {
                return () =>
                {
                    return SequenceOfAction.ActionStatus.Next;
                };
            }

		    var abilityTemplate = TacticalViewInstance.Instance.GetAbilityTemplate(this.TemplateId);
		    if (abilityTemplate != null && abilityTemplate.Sound != null)
		    {
                return () =>
                {
                    if (SoundManager.IsReady)
                    {
                        SoundPlayer.PlayAnimation(this.Owner, abilityTemplate.Sound.Id);
                    }
                    return SequenceOfAction.ActionStatus.Next;
                };
		    }
		
		    return () => { return SequenceOfAction.ActionStatus.Next; } ;
        }

        protected virtual void Awake()
        {
            // Owner must be on this same GameObject; Use and its steps dereference it without a
            // null check.
            Owner = (IDynamicObject)base.GetComponent(typeof(IDynamicObject));
            soundPlayer = SoundManager.GetPlayer<AnimationSoundPlayer>();
        }

        protected virtual void Start()
        {
            if (_controller != null)
            {
                // The serialized controller's name is the bundle key; the loaded asset replaces
                // the reference.
                var loadedAsset = AssetBundlesManager.LoadAsset(_controller.name);
                _controller = loadedAsset as RuntimeAnimatorController;
            }

            if (_targetController != null)
            {
                var loadedAsset = AssetBundlesManager.LoadAsset(_targetController.name);
                _targetController = loadedAsset as RuntimeAnimatorController;
            }
        }

        /// <summary>
        /// Must be called before Use, because PlayUseSound returns a no-op step when TemplateId is
        /// empty.
        /// </summary>
        public virtual void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, Evrino.MadDogs.GameParameters.AbilityType type)
        {
            this.ability = ability;
            this.TemplateId = ability.TemplateId;
            this.Type = type;
        }

        /// <summary>
        /// Toggles the whole GameObject, so any components on it are enabled or disabled together
        /// with this ability.
        /// </summary>
        public virtual void Enable(bool value)
        {
            base.gameObject.SetActive(value);
        }

        /// <summary>
        /// Scans the shared queue after evt for events with the same sourceId and commandId and
        /// merges those tied to this ability template into one EventTarget per entity id. The scan
        /// stops at an AbilityHasBeenUsedEvent for the same template and main target, so events
        /// beyond it are left for later handling. Returns null, consuming nothing, when a matching
        /// roll-failed event is pending anywhere in the queue.
        /// </summary>
        public virtual ExtractResult<EventTarget> ExtractAbilityEffects(EventWrapper evt)
        {
            // evt.evt must be an AbilityIsUsedEvent; the cast gives null otherwise and the next
            // lines dereference it.
            var e = evt.evt as AbilityIsUsedEvent;
            var result = new ExtractResult<EventTarget>();
            // Weapon template starts from the used ability; each later branch fills it only while
            // it is still empty, so the first non-empty value wins.
            result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(e.Ability);
            result.abilityTemplateId = e.AbilityTemplateId;
            result.mainTargetId = EventQueueHandler.GetEntityID(e.Target);
            result.mainTargetPosition = e.TargetPosition;

            var events = TacticalViewInstance.Instance.EventsQueue.events;
            // Any pending roll-failed event for the same source, command and ability template makes the whole use a
            // failure. Returns null in that case, and nothing is consumed.
            var nexEvent = events.FirstOrDefault(x => !x.isWithdrawn && x.sourceId == evt.sourceId && x.commandId == evt.commandId && x.evt is AbilityRollFailedEvent && (x.evt as AbilityRollFailedEvent).AbilityTemplateId == e.AbilityTemplateId);
            if (nexEvent != null)
            {
                return null;
            }

            // Locates evt in the queue so the scan begins just after it; if evt is absent or
            // already withdrawn, the scan begins at index 0.
            var eIndex = evt != null ? events.FirstOrDefault(x => !x.isWithdrawn && x == evt) : null;
            var start = 0;
            if (eIndex != null)
            {
                // Mathf.Max guards a -1 from IndexOf; for example evt at index 3 gives start 4.
                start = Mathf.Max(0, events.IndexOf(eIndex) + 1);
            }

            // Keyed by entity id string, so several events about the same entity merge into one
            // entry instead of creating duplicates.
            var dict = new Dictionary<string, EventTarget>();

            for (var i = start; i < events.Count; i++)
            {
                // Withdrawn events and those from another source or command are skipped without
                // ending the scan.
                if (events[i].isWithdrawn || events[i].sourceId != evt.sourceId || events[i].commandId != evt.commandId)
                {
                    continue;
                }

                // The completion marker for this use ends the scan; it is not itself withdrawn.
                if (events[i].evt is AbilityHasBeenUsedEvent && (events[i].evt as AbilityHasBeenUsedEvent).AbilityTemplateId == e.AbilityTemplateId && events[i].targetId == result.mainTargetId)
                {
                    break;
                }

                // Deaths match on the damage source's ability template; the wrapper is kept so Use
                // can requeue it after the visuals.
                if (events[i].evt is EntityHasDiedEvent)
                {
                    var changeEvent = events[i].evt as EntityHasDiedEvent;
                    var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(changeEvent.DamageSource);
                    // The static string.Equals treats two nulls as equal, so an event whose source
                    // has no template still matches when this use has none either.
                    if (!string.Equals(result.abilityTemplateId, abilityTemplateId))
                    {
                        continue;
                    }

                    var id = EventQueueHandler.GetEntityID(changeEvent.Entity);
                    if (string.IsNullOrEmpty (result.weaponTemplateId)) {
                        result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.DamageSource);
                    }

                    if (dict.ContainsKey(id))
                    {
                        dict[id].deathEvent = events[i];
                    }
                    else
                    {
                        // A new entry needs the entity to still exist in the view; if it does not,
                        // the event is still withdrawn below but its data is dropped.
                        var dynamicObject = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
                        if (dynamicObject != null) {
                            dict.Add (id, new EventTarget() {
                                Id = id,
                                deathEvent = events [i],
                                position = dynamicObject.cacheInfo.data.Position
                            });
                        }
                    }

                    // Withdrawn whether or not an entry was stored, so the queue never replays a
                    // death that was matched here.
                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is ShotHitTargetEvent)
                {
                    var changeEvent = events[i].evt as ShotHitTargetEvent;
                    if (!string.Equals(changeEvent.AbilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }

					if (string.IsNullOrEmpty (result.weaponTemplateId)) {
						result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.Ability);
					}

                    // The hit is keyed by the use's own target from the AbilityIsUsedEvent, while
                    // the entry's position comes from the shot event.
                    var id = EventQueueHandler.GetEntityID(e.Target);
                    if (dict.ContainsKey(id))
                    {
                        dict[id].IsCriticalStrike = changeEvent.IsCriticalStrike;
                    }
                    else
                    {
                        // Shot entries are created without looking the entity up, using the shot's
                        // target position, unlike hit point, armor and effect entries.
                        dict.Add(id, new EventTarget()
                        {
                            Id = id,
                            IsCriticalStrike = changeEvent.IsCriticalStrike,
                            position = changeEvent.TargetPosition
                        });
                    }

                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is ShotMissTargetEvent)
                {
                    var changeEvent = events[i].evt as ShotMissTargetEvent;
                    if (!string.Equals(changeEvent.AbilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }

					if (string.IsNullOrEmpty (result.weaponTemplateId)) {
						result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.Ability);
					}

                    // A miss only sets IsMissing; damage numbers still come from separate hit
                    // point or armor events for the same entity.
                    var id = EventQueueHandler.GetEntityID(changeEvent.Target);
                    if (dict.ContainsKey(id))
                    {
                        dict[id].IsMissing = true;
                    }
                    else
                    {
                        dict.Add(id, new EventTarget()
                        {
                            Id = id,
                            IsMissing = true,
                            position = changeEvent.TargetPosition
                        });
                    }

                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is ShotCriticalStrikeTargetEvent)
                {
                    // This event always sets the flag true, while a hit event copies its own flag,
                    // so when both hit one entity the one scanned last decides.
                    var changeEvent = events[i].evt as ShotCriticalStrikeTargetEvent;
                    if (!string.Equals(changeEvent.AbilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }

					if (string.IsNullOrEmpty (result.weaponTemplateId)) {
						result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.Ability);
					}

                    var id = EventQueueHandler.GetEntityID(changeEvent.Target);
                    if (dict.ContainsKey(id))
                    {
                        dict[id].IsCriticalStrike = true;
                    }
                    else
                    {
                        dict.Add(id, new EventTarget()
                        {
                            Id = id,
                            IsCriticalStrike = true,
                            position = changeEvent.TargetPosition
                        });
                    }

                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is EntityHitPointsChangedEvent)
                {
                    var changeEvent = events[i].evt as EntityHitPointsChangedEvent;
                    var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(changeEvent.ChangeSource);
                    if (!string.Equals(abilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }

					var id = EventQueueHandler.GetEntityID(changeEvent.Entity);
                    if (string.IsNullOrEmpty (result.weaponTemplateId)) {
                        result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.ChangeSource);
                    }
                    if (dict.ContainsKey(id))
                    {
                        // Deltas accumulate per entity: for example events of -3 and -4 give
                        // HitPoints -7.
                        dict[id].HitPoints += changeEvent.Delta;
                    }
                    else
                    {
                        var dynamicObject = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
                        if (dynamicObject != null) {
                            dict.Add (id, new EventTarget() {
                                Id = id,
                                HitPoints = changeEvent.Delta,
                                position = dynamicObject.cacheInfo.data.Position
                            });
                        }
                    }
                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is EntityArmorPointsChangedEvent)
                {
                    var changeEvent = events[i].evt as EntityArmorPointsChangedEvent;
                    var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(changeEvent.ChangeSource);
                    if (!string.Equals(abilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }

					var id = EventQueueHandler.GetEntityID(changeEvent.Entity);

                    if (string.IsNullOrEmpty (result.weaponTemplateId)) {
                        result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.ChangeSource);
                    }

                    if (dict.ContainsKey(id))
                    {
                        // Armor deltas sum the same way as hit points, independently of them.
                        dict[id].ArmorPoints += changeEvent.Delta;
                    }
                    else
                    {
                        var dynamicObject = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
                        if (dynamicObject != null) {
                            dict.Add (id, new EventTarget() {
                                Id = id,
                                ArmorPoints = changeEvent.Delta,
                                position = dynamicObject.cacheInfo.data.Position
                            });
                        }
                    }
                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is EffectIsAppliedEvent)
                {
                    // Applied effects are not filtered by ability template; any one in this source
                    // and command is folded into its target.
                    var changeEvent = events[i].evt as EffectIsAppliedEvent;
                    var id = EventQueueHandler.GetEntityID(changeEvent.Target);

                    if (string.IsNullOrEmpty (result.weaponTemplateId)) {
                        result.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId (changeEvent.Source);
                    }

                    if (dict.ContainsKey(id))
                    {
                        dict[id].appliedEffects.Add(changeEvent);
                    }
                    else
                    {
                        var dynamicObject = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
                        if (dynamicObject != null) {
                            dict.Add (id, new EventTarget () {
                                Id = id,
                                appliedEffects = new List<EffectIsAppliedEvent> () {
                                    changeEvent
                                },
                                position = dynamicObject.cacheInfo.data.Position
                            });
                        }
                    }

                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is EntityStatusEffectsChangedEvent)
                {
                    // Status changes are also unfiltered by template and, unlike the other
                    // branches, never fill the weapon template.
                    var changeEvent = events[i].evt as EntityStatusEffectsChangedEvent;
                    var id = EventQueueHandler.GetEntityID(changeEvent.Entity);
                    if (dict.ContainsKey(id))
                    {
                        dict[id].statusEffects.Add(changeEvent);
                    }
                    else
                    {
                        var dynamicObject = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
                        if (dynamicObject != null) {
                            dict.Add (id, new EventTarget () {
                                Id = id,
                                statusEffects = new List<EntityStatusEffectsChangedEvent> () {
                                    changeEvent
                                },
                                position = dynamicObject.cacheInfo.data.Position
                            });
                        }
                    }
                    events[i].isWithdrawn = true;
                }
                else if (events[i].evt is EntityActionPointsChangedEvent)
                {
                    // Action point changes from this ability are handed to AddEventToExecute
                    // instead of being folded into a target, and they are not marked withdrawn
                    // here.
                    var changeEvent = events[i].evt as EntityActionPointsChangedEvent;
                    var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(changeEvent.ChangeSource);
                    if (!string.Equals(abilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
                }
                else if (events[i].evt is EntityWeaponMagazineShotsChangedEvent)
                {
                    // Magazine shot changes are handled the same way as action point changes:
                    // passed on for execution, not merged or withdrawn.
                    var changeEvent = events[i].evt as EntityWeaponMagazineShotsChangedEvent;
                    var abilityTemplateId = EventQueueHandler.GetAbilityTemplateId(changeEvent.ChangeSource);
                    if (!string.Equals(abilityTemplateId, result.abilityTemplateId))
                    {
                        continue;
                    }
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
                }
            }

            // Can be an empty list when nothing matched; Use then still plays the sound and
            // completion steps.
            result.targets = dict.Values.ToList();
            return result;
        }

        /// <summary>
        /// Throws for owners that are not ICharacter; calling it first in Use lets a wrong setup
        /// fail before any state is changed.
        /// </summary>
        protected virtual ICharacter GetOwnerAsCharacter()
        {
            if ((this.Owner is ICharacter) == false)
            {
                throw new Exception(this.GetType() + " can use only for ICharacter");
            }

            return this.Owner as ICharacter;
        }

        /// <summary>
        /// Goes through the property, so playback is skipped only when both the cached player and
        /// the SoundManager lookup are null.
        /// </summary>
        public void PlaySound(SoundAnimations sound)
        {
            if (SoundPlayer == null) return;

            SoundPlayer.Play(sound);
        }
    }

	/// <summary>
	/// Extraction output: weapon, ability and main target ids, the main target position, and one
	/// entry per affected entity.
	/// </summary>
	public class ExtractResult<T>
    {
        public string weaponTemplateId;
        public string abilityTemplateId;
        public string mainTargetId;
        public Point mainTargetPosition;

        public List<T> targets = new List<T>();
    }

    /// <summary>
    /// Merged outcome for one entity in a single ability use; HitPoints and ArmorPoints hold summed
    /// deltas, not absolute values.
    /// </summary>
    public class EventTarget
    {
        public string Id;
        public bool IsMissing;
        public bool IsCriticalStrike;
        public Point position;
        public int HitPoints;
        public int ArmorPoints;
        /// <summary>
        /// Queue entry withdrawn during extraction and requeued by the use's visual step after
        /// damage is shown.
        /// </summary>
        public EventWrapper deathEvent;
        public List<EffectIsAppliedEvent> appliedEffects = new List<EffectIsAppliedEvent> ();
        public List<EntityStatusEffectsChangedEvent> statusEffects = new List<EntityStatusEffectsChangedEvent> ();
	}
}
