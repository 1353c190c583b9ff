/*
 * After the base ability runs, takes every EntityHasMovedEvent with this event's linkId whose
 * source is the owner or the target out of the queue's list and hands it to AddEventToExecute.
 */
namespace Game.Tactical.View
{
	using UnityEngine;
	using Evrino.MadDogs.Game.Events;
	using System.Linq;
	using System.Collections.Generic;
	using Assets.Scripts.Game.Sound;

	public class CastlingAbilityBehaviour : BaseAbilityBehaviour
	{	
		public override SequenceOfAction Use(EventWrapper evt)
		{
			var res = base.Use(evt);
		
			// ToArray copies the matches first, because the loop below removes items from the same
			// list.
			var list = TacticalViewInstance.Instance.EventsQueue.events.Where(x => x.linkId == evt.linkId && 
				(x.evt as EntityHasMovedEvent != null) && (x.sourceId == Owner.Id.ToString() || x.sourceId == evt.targetId)).ToArray();

			foreach (var item in list)
			{
				TacticalViewInstance.Instance.EventsQueue.events.Remove(item);
				TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item);
			}

			return res;
		}
	}
}
