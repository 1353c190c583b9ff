/*
 * Holds back the owner's death when the owner dies during its own Revenge attack, so the
 * counterattack plays first. Awake routes the owner's death events to DeferredDeath, which stores
 * their actions. If the queue holds a linked Revenge use by the owner, the death is swallowed
 * there, and Use appends it after the base attack.
 */
using Assets.Scripts.Game;
using Evrino.MadDogs.Game.Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
  public class RevengeAbilityBehaviour : SingleAttackAbilityBehaviour
  {
    SequenceOfAction _deferredDeath;

    protected override void Awake()
    {
      base.Awake();
      TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x =>
        x.evt is EntityHasDiedEvent && x.targetId == Owner.Id.ToString(), this.DeferredDeath);
    }

    public override SequenceOfAction Use(EventWrapper evt)
    {
      var a = base.Use(evt);
      if (this._deferredDeath != null)
        a.AddRange(this._deferredDeath);
      return a;
    }

    private SequenceOfAction DeferredDeath(EventWrapper e)
    {
      this._deferredDeath = e.GetActions();
      var atId = "Revenge";
      var res = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId && x.evt is AbilityIsUsedEvent && 
        (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == Owner.Id.ToString());

      if (res == null)
        return e.GetActions();
    
        var q = new SequenceOfAction();
        return q.SetEvent(e);
    }
  }
}
