/*
 * Shows the RoundKick ability: the owner swaps to the ability animator, a temporary object spawns
 * in its right hand, and each frame Update checks which effect targets lie ahead of that object.
 * For each one it shows damage and effects, applies a pending move and queues a death. Use waits
 * on _waitReady until OnRoundKikComplete clears it. OnShowDubina starts hit detection and
 * OnRoundKikComplete stops it; both do nothing unless a Use is active.
 */
using Assets.Scripts.Game;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Game.Sound;

namespace Game.Tactical.View
{
  public class RoundKickAbilityBehaviour : BaseAbilityBehaviour
  {
    public GameObject dubina;

    bool _waitReady;

    ExtractResult<EventTarget> effects;

    /// <summary>
    /// True only between OnShowDubina and OnRoundKikComplete; Update does nothing otherwise.
    /// </summary>
    bool _detectHit;

    AbilityIsUsedEvent e;

    Vector3 forward;
    
    GameObject tempWeapon;

    public override SequenceOfAction Use(EventWrapper evt)
    {
      var card = GetOwnerAsCharacter();
      this.effects = this.ExtractAbilityEffects(evt);
      if (this.effects == null)
        return new SequenceOfAction();
      this.e = evt.evt as AbilityIsUsedEvent;

      ActivatedAbility = true;
      var q = new SequenceOfAction();
      q.Add(this.PlayUseSound());
      q.Add(new SequenceOfAction.QAction(() =>
      {
        card.characterAnimation.animator.runtimeAnimatorController = _controller;
        card.weapons.VisibilityWeapon(false);
        // Set inside the step, so the flag turns true only when the sequence starts running.
        _waitReady = true;
        return SequenceOfAction.ActionStatus.NextFrame;
      }));

      q.Add(SequenceOfAction.While(() => this._waitReady));
      q.Add(new SequenceOfAction.QAction(() =>
      {
        card.weapons.VisibilityWeapon(true);
        card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller,
          "Base Layer.Idles.Idle", BaseAbilityBehaviour.weaponLayer);
        this.Owner.OnActionComplete();
        this.ActivatedAbility = false;
        return SequenceOfAction.ActionStatus.NextFrame;
      }));
      return q;
    }

    // Update is called once per frame
    void Update()
    {
      // Each target is processed once, because its slot is set to null at the end and later frames
      // skip it.
      if (_detectHit)
      {
        var c = 0;
        var ct = this.effects.targets.Count;

        for (c = 0; c < ct; c++)
        {
          var t = this.effects.targets[c];
          if (t == null)
            continue;
          var orthoPos = TileMath.OrthoToUnit(new Vector3().From(t.position));
          var dir = orthoPos - this.Owner.GetLocalPosition();
      
          forward = this.tempWeapon.transform.forward;
          // forward is a unit vector but dir is not normalized, so the test mixes angle and
          // distance. A target 1 unit straight ahead gives 1 and is hit, while one at 90 degrees
          // gives 0 and is skipped until the object turns toward it.
          var angle = Vector3.Dot(forward, dir);
          if (angle < 0.8f)
         continue;


          ICharacter target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(t.Id)) as ICharacter;
          if (target != null)
          {
            target.TurnImmediately(Owner.orthoPosition);
            // A pending, non-withdrawn move event for the target is applied at once and removed
            // from the queue, so the position change shows at the moment of impact.
            var q = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x =>
              x != null && !x.isWithdrawn && x.evt is EntityHasMovedEvent && x.targetId == target.Id.ToString());

            if (q != null)
            {
              ((IDynamicObject)target).SetPositionOrtho(new Vector3().From((q.evt as EntityHasMovedEvent).NewPosition), false);
              TacticalViewInstance.Instance.EventsQueue.RemoveEvent(q);
            }
         
          }
         
          if (t.HitPoints != 0 || t.ArmorPoints != 0)
            TacticalViewInstance.Instance.hudManager.VisualizeDamage(
              t.Id,
              Owner.Id.ToString(),
              t.HitPoints,
              t.ArmorPoints,
              DamageType.SingleHit,
              AttackType.Attack1,
              true);

          TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(t.Id, false);

          TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, t.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);
          

          if (t.appliedEffects.Count > 0)
            foreach (EffectIsAppliedEvent effect in t.appliedEffects)
              TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);

          if (t.statusEffects.Count > 0)
            foreach (EntityStatusEffectsChangedEvent effect in t.statusEffects)
              TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(effect);

          // Death is queued only after the target's damage and effects are shown.
          if (t.deathEvent != null)
          {

          TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(t.deathEvent);
          }
          effects.targets[c] = null;
        }
      }
    }

    void OnShowDubina()
    {
      if (!this.ActivatedAbility)
        return;
      this.tempWeapon = Instantiate(
        this.dubina, (this.Owner as ICharacter).holders.RightHand) as GameObject;
      this.tempWeapon.transform.localPosition = Vector3.zero;
      this.tempWeapon.transform.localRotation =  Quaternion.identity;
      this._detectHit = true;
      
      if (SoundManager.IsReady)
        TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(this.Owner, SoundAnimations.Animation_Ability_BitStart.ToString());
    }

    void OnRoundKikComplete()
    {
      if (!this.ActivatedAbility)
        return;
      this._waitReady = false;
      this._detectHit = false;
      // Destroying the object after clearing _detectHit keeps Update from reading tempWeapon once
      // it is gone.
      Destroy(this.tempWeapon);
    }
  }
}
