/*
 * Grenade ability whose owner may die from its own throw. At Awake it registers DeferredDeath with
 * the events queue as the handler for the owner's EntityHasDiedEvent. When the owner's
 * self-provided ability is ThrowGranadeF1 with charges left and an ExplosivesExpert use by the
 * owner shares the death event's linkId, the death actions are kept in _deferredDeath and nothing
 * plays for the death at that point. Use then splices those kept actions into the throw sequence
 * just before its final restore step.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using UnityEngine;

namespace Game.Tactical.View
{
    public class GrenadeSuicideAbilityBehaviour : GrenadeAbilityBehaviour
    {
        SequenceOfAction _deferredDeath;
        protected override void Awake()
        {
            base.Awake();
            // The predicate matches death events whose target is this behaviour's owner.
            TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => { return x.evt is EntityHasDiedEvent && x.targetId == Owner.Id.ToString(); }, DeferredDeath);
        }

        public override SequenceOfAction Use(EventWrapper evt)
        {
            var sq = base.Use(evt);
            if (_deferredDeath != null)
                sq.InsertRange(sq.Count - 1, _deferredDeath);
            return sq;
        }

        SequenceOfAction DeferredDeath(EventWrapper e)
        {
            var suicideAbility = Owner.cacheInfo.data.Abilities.FirstOrDefault(a => a.ProvidedBy.Type == IdentityType.Self);
            // Without a self-provided ThrowGranadeF1 ability that still has charges, the death
            // plays as usual.
            if (suicideAbility == null || suicideAbility.TemplateId != "ThrowGranadeF1" || suicideAbility.Charges.Value <= 0)
                return e.GetActions();

            const string atId = "ExplosivesExpert";
            var ev = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId &&
                                                                                       x.evt is AbilityIsUsedEvent &&
                                                                                       (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId &&
                                                                                       x.sourceId == Owner.Id.ToString());
            if (ev != null)//Owner has explosives expert
            {
                // The death actions and their event are kept for the next Use instead of playing
                // now.
                _deferredDeath = new SequenceOfAction();
                _deferredDeath.AddRange(e.GetActions());
                _deferredDeath.SetEvent(e);

                // The ExplosivesExpert event is removed from the queue and handed back through
                // AddEventToExecute.
                TacticalViewInstance.Instance.EventsQueue.events.Remove(ev);
                TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(ev);
                // An empty sequence tagged with the death event stands in for the death at this
                // point.
                return new SequenceOfAction().SetEvent(e);
            }
            return e.GetActions();
        }
    }
}
