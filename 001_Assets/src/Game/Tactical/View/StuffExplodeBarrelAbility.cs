/*
 * Plays an exploding barrel's ability: for each target it shows damage, effects and death events,
 * then spawns a pooled explosion at the barrel. Awake registers DeferredDeath for the owner's own
 * death events. When a death is linked to this owner's BarrelExplosion use, its actions are held
 * in _deferredDeath and the ability event is re-queued for execution. Use later appends those held
 * actions after the explosion. Initialize creates a pool of two explosions and fires one warmed
 * instance.
 */
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using UnityEngine;
using System.Collections.Generic;
using Evrino.MadDogs.GameParameters;
using System.Linq;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/StuffExplodeBarrelAbility")]
public class StuffExplodeBarrelAbility : BaseAbilityBehaviour 
{
	public Explosion Explosion_prefab;
	private SequenceOfAction _deferredDeath;
#region UNITY

	public StuffExplodeBarrelAbility()
	{
	}

	protected override void Awake()
	{
		base.Awake();	

		// The predicate matches only EntityHasDiedEvent entries whose target is this owner;
		// DeferredDeath supplies the actions for those entries.
		var events = TacticalViewInstance.Instance.EventsQueue;
		events.ReplaceActionOnExecute(
			x => x.evt is EntityHasDiedEvent && x.targetId == Owner.Id.ToString(),
			(x) => DeferredDeath(x));
	}

    public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, AbilityType type)
    {
        base.Initialize(ability, type);	

        Pool.CreatePool(Explosion_prefab.gameObject, 2, EmptyActionType.create);
        // Explodes a warmed-up instance once, when WarmUp returns one.
        var item = WarmUp.Up(Explosion_prefab.gameObject);
        if (item != null)
        {
            item.GetComponent<Explosion>().Explode();
        }
    }

	#endregion

	#region AbilityBehaviour

	public override SequenceOfAction Use(EventWrapper evt)
	{
		var effects = ExtractAbilityEffects(evt);
        if (effects == null)
        {
            // Without extracted effects the ability shows nothing and returns an empty sequence.
            return new SequenceOfAction();
        }

        SequenceOfAction subView = new SequenceOfAction();

        subView.Add(PlayUseSound());
        
		subView.Add(new SequenceOfAction.QAction(() => 
		{
            if (effects != null)
            {
                foreach (var effect in effects.targets)
                {
					// A damage popup appears only when hit or armor points changed; a target with
					// zero of both gets none.
					if ((effect.HitPoints != 0) || (effect.ArmorPoints != 0)) {
						TacticalViewInstance.Instance.hudManager.VisualizeDamage(effect.Id, Owner.Id.ToString(), effect.HitPoints, effect.ArmorPoints, DamageType.Explode, AttackType.Attack1, true);
					}

					if (effect.appliedEffects.Count > 0) {
						foreach (var ae in effect.appliedEffects) {
							TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(ae);
						}
					}

					if (effect.statusEffects.Count > 0) {
						foreach (var se in effect.statusEffects) {
							TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(se);
						}
					}
                    
                    if (effect.deathEvent != null)
                    {
                        // Death events go to the events queue instead of being played inside this
                        // step.
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(effect.deathEvent);
                    }
                }
            }
            // The explosion spawns in the same step, after every target has been processed.
            Explode();

			return SequenceOfAction.ActionStatus.Next;
		}));

        SequenceOfAction qActions = subView;
		// Held death actions, when DeferredDeath captured any, run after the explosion step.
		if (_deferredDeath != null) {
        	qActions.AddRange(_deferredDeath);
		}

        return qActions;
	}

    protected void Explode()
	{
        if (Explosion_prefab != null)
        {
            GameObject obj = Pool.GetItem(Explosion_prefab.gameObject.name, transform.position, Quaternion.identity);
            if (null != obj)
            {
                obj.GetComponent<Explosion>().Explode();
            }
        }
	}

	SequenceOfAction DeferredDeath(EventWrapper e) {
		var atId = "BarrelExplosion";
		// Finds the BarrelExplosion ability use that shares the death's linkId and comes from this
		// owner.
		var evt = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId && x.evt is AbilityIsUsedEvent && (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == Owner.Id.ToString());
		if (evt != null) {
			_deferredDeath = new SequenceOfAction();
			_deferredDeath.AddRange(e.GetActions());
			_deferredDeath.SetEvent(e);
			
			// The ability event is taken out of the list and handed back through
			// AddEventToExecute. The death itself receives an empty sequence, and its actions wait
			// in _deferredDeath.
			TacticalViewInstance.Instance.EventsQueue.events.Remove(evt);
			TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(evt);

			var subView = new SequenceOfAction();
			return subView.SetEvent(e);
		}
        // Any other death keeps its own actions unchanged.
        return e.GetActions();
	}

	#endregion
}
}
