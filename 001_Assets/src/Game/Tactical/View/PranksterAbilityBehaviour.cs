/*
 * Shows the Prankster ability: the owner turns to one character target, balloons spawn at it, and
 * the target stays hidden until a fall-and-stand-up animation brings it back. Use builds the
 * owner's action sequence and hands the target's matching status-effect and hit-point events to
 * Fall and Hit. Hit only stores the damage event, and Fall emits it once the target is standing.
 * OnPrankComplete ends the wait inside Use, so the owner's sequence finishes only after it is
 * called while the ability is active.
 */
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tactical.View
{
  public class PranksterAbilityBehaviour : BaseAbilityBehaviour
  {
    public GameObject balloons;

    /// <summary>
    /// Set by Use and cleared by OnPrankComplete; the While step in Use holds the owner's sequence
    /// while it is true.
    /// </summary>
    bool _waitReady;

    ICharacter target;

    GameObject tempWeapon;

    /// <summary>
    /// Damage event captured by Hit. Fall's last step emits it, so if Hit has not run by then,
    /// nothing is emitted from here.
    /// </summary>
    private EventWrapper hitevent;

    public override SequenceOfAction Use(EventWrapper evt)
    {
      ActivatedAbility = true;
      var card = GetOwnerAsCharacter();
      
      var id = evt.targetId;
      // targetId must be a decimal entity id, or int.Parse throws. An unknown or non-character
      // target gives an empty sequence.
      this.target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id)) as ICharacter;
      if (this.target == null)
        return new SequenceOfAction();
      var e = evt.evt as AbilityIsUsedEvent;
      var effects = this.ExtractAbilityEffects(evt);
      if (effects == null)
        return new SequenceOfAction();
      var targetOrthoPosition = new Vector3().From(e.TargetPosition);
      var angle = 0.0f;

      this._waitReady = true;

      // The predicates capture id, so only this target's events match. Its status change that
      // passes CheckBit with 1024 goes to Fall, and its hit-point change sourced from the
      // Prankster template goes to Hit.
      TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.targetId == id && x.evt is EntityStatusEffectsChangedEvent && TileMath.CheckBit((int)(x.evt as EntityStatusEffectsChangedEvent).OriginalStatusEffect, 1024), this.Fall);
      TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.targetId == id && x.evt is EntityHitPointsChangedEvent && EventQueueHandler.GetAbilityTemplateId((x.evt as EntityHitPointsChangedEvent).ChangeSource) == "Prankster", this.Hit);

      var action = new SequenceOfAction();

      action.Add(this.PlayUseSound());
     
      action.Add(new SequenceOfAction.QAction(() =>
      {

        TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(this.target.Id.ToString(), false);
        
        TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(evt.evt as AbilityIsUsedEvent, this.target.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);
         
        return SequenceOfAction.ActionStatus.Next;
      }));
      
      action.Add(new SequenceOfAction.QAction(() =>
      {
        angle = TileMath.GetSideAngle(this.Owner.orthoPosition, targetOrthoPosition, TileMath.Forward);
        return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
      }));
      action.Add(new SequenceOfAction.QAction(() =>
      {
        this.PlaySound(SoundAnimations.AbilityPrunk);
        // The target stays hidden from the HUD and inactive until Fall's last step restores both.
        this.target.HUD.Visible = false;
        this.target.IsInactive = true;
        this.target.TurnImmediately(this.Owner.orthoPosition);
        this.target.characterAnimation.animator.runtimeAnimatorController = this._targetController;
        card.characterAnimation.animator.runtimeAnimatorController = this._controller;
        card.characterAnimation.movement.DiagonalPosition();
        card.characterAnimation.animator.SetTrigger("run");
        card.weapons.VisibilityWeapon(false);
        this.target.weapons.VisibilityWeapon(false);
        this.tempWeapon = Instantiate(this.balloons, this.target.transform.position, this.target.transform.rotation) as GameObject;
        return SequenceOfAction.ActionStatus.NextFrame;
      }));

      action.Add(SequenceOfAction.While(() => this._waitReady));

      action.Add(new SequenceOfAction.QAction(() =>
      {
        card.weapons.VisibilityWeapon(true);
        card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", BaseAbilityBehaviour.weaponLayer);

        card.MyTarget = this.target.IsDead ? null : this.target;

        this.Owner.OnActionComplete();
        this.ActivatedAbility = false;

        return SequenceOfAction.ActionStatus.NextFrame;
      }));

      return action;
    }

    void OnPrankComplete()
    {
      // Ignored unless a Use is in progress, because ActivatedAbility is true only from Use's
      // start to its final step.
      if (!this.ActivatedAbility)
        return;
      this.target.Visible = false;
      this._waitReady = false;
      if (this.target.FakeShadow != null)
        this.target.FakeShadow.gameObject.SetActive(false);
    }

    SequenceOfAction Fall(EventWrapper e)
    {
      var a = new SequenceOfAction();

      a.Add(new SequenceOfAction.QAction(() =>
        {
          // Each step skips its work for a dead target but still advances, so the event's own
          // actions appended below still run.
          if (this.target.IsDead)
            return SequenceOfAction.ActionStatus.Next;
          this.target.Visible = true;
          if (this.target.FakeShadow != null)
            this.target.FakeShadow.gameObject.SetActive(true);
          // AlwaysAnimate keeps the animator running off screen, so the next step's state check
          // can reach the end. The last step sets CullUpdateTransforms back.
          this.target.characterAnimation.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
          this.target.characterAnimation.animator.SetTrigger("fall");
          if (SoundManager.IsReady)
            TacticalViewInstance.Instance.animationSoundPlayer.PlayAnimation(this.Owner, SoundAnimations.AbilityPrunkBodyFall.ToString());
          return SequenceOfAction.ActionStatus.Next;
        }));

      a.Add(new SequenceOfAction.QAction(() =>
      {
        if (target.IsDead)
          return SequenceOfAction.ActionStatus.Next;

        var s = target.characterAnimation.animator.GetCurrentAnimatorStateInfo(0);
        // Advances once the fall-and-stand-up state reports normalizedTime of 1 or more, which is
        // one full play. Any other state keeps the step Pending.
        if (s.IsName("Gacy_ability_fall and standUP") && s.normalizedTime >= 1)
          return SequenceOfAction.ActionStatus.Next;

        return SequenceOfAction.ActionStatus.Pending;
      }));

       a.Add(new SequenceOfAction.QAction(() =>
        {
          if (this.target.IsDead)
            return SequenceOfAction.ActionStatus.Next;
          (this.Owner as ICharacter).weapons.VisibilityWeapon(true);
          this.target.HUD.Visible = true;
          this.target.IsInactive = false;
          this.target.characterAnimation.SetController(this.target.weapons.CurrentWeapon.controller,
            baseAnimationNode, BaseAbilityBehaviour.weaponLayer);

          Destroy(tempWeapon);

          this.target.characterAnimation.animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;

          if (hitevent != null)
          {
            TacticalViewInstance.Instance.EventsQueue.EmitImmediatelly(hitevent.evt, false);
          }
          return SequenceOfAction.ActionStatus.NextFrame;
        }));
        // Binds the sequence to the status event and appends that event's own actions, so its
        // normal effect runs after the fall.
        a = a.SetEvent(e);
        a.AddRange(e.GetActions());
    

      return a;
    }

    SequenceOfAction Hit(EventWrapper e)
    {
      // Returns an empty sequence bound to the event, so the damage is not shown when the queue
      // reaches it. Fall emits it later.
      hitevent = e;
      
    SequenceOfAction action = new SequenceOfAction();
      return action.SetEvent(e);
    }

  }

}
