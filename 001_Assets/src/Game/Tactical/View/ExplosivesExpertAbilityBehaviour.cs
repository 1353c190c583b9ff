/*
 * Defers the owner's death so that a linked ability use plays first. Awake registers DeferredDeath
 * for any EntityHasDiedEvent aimed at the owner. DeferredDeath looks for an AbilityIsUsedEvent
 * from the owner with the same linkId and the ability template "ItemGrenadeF1". If it finds one,
 * it returns that event's actions followed by the death's actions and removes the ability event
 * from the queue; otherwise it returns the death's own actions.
 */
using Evrino.MadDogs.Game.Events;
using System.Linq;

namespace Game.Tactical.View
{
	public class ExplosivesExpertAbilityBehaviour : BaseAbilityBehaviour
	{
        private SequenceOfAction _deferredDeath;

        protected override void Awake()
        {
            base.Awake();

            TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => ((x.evt is EntityHasDiedEvent) && x.targetId == Owner.Id.ToString()), DeferredDeath);
        }

        SequenceOfAction DeferredDeath(EventWrapper e)
        {
            // If the owner has no ability with this template id, the death plays unchanged.
            var ab = Owner.cacheInfo.data.Abilities.FirstOrDefault(a => a.TemplateId == "ItemGrenadeF1");
            if (ab == null)
            {
                return e.GetActions();
            }
            
            var atId = ab.TemplateId;
            var ev = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId && (x.evt is AbilityIsUsedEvent) && (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == Owner.Id.ToString());
            if (ev != null)
            {
                _deferredDeath = new SequenceOfAction();
                _deferredDeath.AddRange(ev.GetActions());
                _deferredDeath.AddRange(e.GetActions());
                _deferredDeath.SetEvent(e);
                // Removing the ability event from the queue leaves this combined sequence as the
                // only place its actions run.
                TacticalViewInstance.Instance.EventsQueue.events.Remove(ev);

                return _deferredDeath;
            }
            
            return e.GetActions();
        }
    }
}
