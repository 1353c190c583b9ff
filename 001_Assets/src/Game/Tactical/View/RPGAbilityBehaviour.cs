/*
 * Shows the RPG ability: the owner turns to the target, a temporary RPG is put in its right hand,
 * aimed and fired, and damage and effects are shown when the RPG reports a hit. Use builds the
 * action sequence, which waits on state set by the handler methods: first until OnEquipRPG creates
 * tempWeapon, later until OnRPGComplete clears _waitReady. OnRPGFire launches at the target, and
 * OnTargeted pushes the stored effects to the HUD. Each handler does nothing unless a Use is
 * active.
 */
using Assets.Scripts.Game.Sound;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
  public class RPGAbilityBehaviour : BaseAbilityBehaviour
  {
    public RPG rpg;

    bool _waitReady;

    ExtractResult<EventTarget> effects;
    IDynamicObject target;

    RPG tempWeapon;

    AbilityIsUsedEvent e;

    public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability,
      Evrino.MadDogs.GameParameters.AbilityType type)
    {
      base.Initialize(ability, type);
      // Pools one explosion instance and, if WarmUp returns an object, explodes it once during
      // initialization.
      Pool.CreatePool(this.rpg.explosion.gameObject, 1, EmptyActionType.create);
      var obj = WarmUp.Up(this.rpg.explosion.gameObject);
      if (obj != null)
      {
        Explosion exp = obj.GetComponent<Explosion>();
        exp.Explode();
      }
    }

    public override SequenceOfAction Use(EventWrapper evt)
    {
      ActivatedAbility = true;
      var card = GetOwnerAsCharacter();      

      var id = evt.targetId;
      // Any IDynamicObject is accepted here. MyTarget is set later through an as ICharacter cast,
      // so a non-character target leaves it null.
      this.target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(id));
      if (this.target == null)
        return new SequenceOfAction();
      this.e = evt.evt as AbilityIsUsedEvent;
      this.effects = this.ExtractAbilityEffects(evt);
      if (this.effects == null)
        return new SequenceOfAction();

      this.e = evt.evt as AbilityIsUsedEvent;

      var targetOrthoPosition = new Vector3().From(e.TargetPosition);
      var angle = 0.0f;

      this._waitReady = true;

      var action = new SequenceOfAction();
      // Lets any running hit reaction finish before the ability starts.
      action.Add(SequenceOfAction.While(() => card.characterAnimation.IsHitAnimationPlay));

      action.Add(this.PlayUseSound());
      action.Add(new SequenceOfAction.QAction(() =>
      {
        var p = this.Owner.orthoPosition;
        angle = TileMath.GetSideAngle(p, targetOrthoPosition, TileMath.Forward);
        return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
      }));

      action.Add(new SequenceOfAction.QAction(() =>
      {
        card.characterAnimation.animator.runtimeAnimatorController = this._controller;
        card.weapons.VisibilityWeapon(false);
        return SequenceOfAction.ActionStatus.NextFrame;
      }));

      // Holds until OnEquipRPG has created the launcher. Unity compares a destroyed object as
      // null, so a later use also waits for a fresh one.
      action.Add(SequenceOfAction.While(() => this.tempWeapon == null));
      action.Add(new SequenceOfAction.QAction(() =>
      {

        var param = card.characterAnimation.GetCurrentStateAndPlay(attackAimNode, attackLayer);
        // The aim point is converted into TacticalViewInstance's local space before the rotation
        // is computed relative to the launcher's transform.
        var t = TacticalViewInstance.Instance.transform.InverseTransformPoint(this.target.TargetAim.position);
        this.aimingRotation = card.characterAnimation.GetTargetRotation(t, this.tempWeapon.transform, false);
        card.characterAnimation.SetAnimationState(param);
        return SequenceOfAction.ActionStatus.Next;
      }));
      action.Add(new SequenceOfAction.QAction(() =>
      {
        return card.characterAnimation.AimTo(this.aimingRotation);
      }));
      action.Add(new SequenceOfAction.QAction(() =>
      {
        card.characterAnimation.animator.SetTrigger("Shot");
        this.PlaySound(SoundAnimations.Animation_Ability_LauncherStart);

        return SequenceOfAction.ActionStatus.NextFrame;
      }));

      // Cleared only by OnRPGComplete.
      action.Add(SequenceOfAction.While(() => this._waitReady));
      action.Add(new SequenceOfAction.QAction(() =>
      {
        return card.characterAnimation.RotateTorsoToIdle();
      }));
      action.Add(new SequenceOfAction.QAction(() =>
        {
          card.weapons.VisibilityWeapon(true);
          card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", BaseAbilityBehaviour.weaponLayer);
          card.characterAnimation.IsCaptureTorsoBone = false;
          card.MyTarget = this.target.IsDead ? null : this.target as ICharacter;

          this.Owner.OnActionComplete();
          this.ActivatedAbility = false;

          return SequenceOfAction.ActionStatus.NextFrame;
        }));

      return action;
    }

    void OnEquipRPG()
    {
      if (!this.ActivatedAbility)
        return;
      this.tempWeapon = (Instantiate(
        this.rpg.gameObject, (this.Owner as ICharacter).holders.RightHand) as GameObject).GetComponent<RPG>();
      this.tempWeapon.transform.localPosition = Vector3.zero;
      // The launcher sits at the right hand's origin, turned 90 degrees about Y. OnTargeted is
      // subscribed here and unsubscribed in OnUnEquipRPG.
      this.tempWeapon.transform.localRotation = Quaternion.Euler(0, 90, 0);
      this.tempWeapon.OnTargeted += this.OnTargeted;
    }

    void OnTargeted()
    {
    
      // Uses the effects stored by the current Use. A target with zero hit and armor change gets
      // no damage number but still gets lighting, HUD info and effect updates.
      if (effects != null)
      {
        
        foreach (var t in effects.targets)
        {

          if (t.HitPoints != 0 || t.ArmorPoints != 0)
            TacticalViewInstance.Instance.hudManager.VisualizeDamage(
              t.Id,
              Owner.Id.ToString(),
              t.HitPoints,
              t.ArmorPoints,
              DamageType.Explode,
              AttackType.ThrowUp,
              true);
         
          TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(t.Id, false);   
          TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, t.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);
          if (t.appliedEffects.Count > 0)
            foreach (EffectIsAppliedEvent effect in t.appliedEffects)
              TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);

          if (t.statusEffects.Count > 0)
            foreach (EntityStatusEffectsChangedEvent effect in t.statusEffects)
              TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(effect);

          // A target's death event is queued only here, after its damage is shown.
          if (t.deathEvent != null)
          {
          TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(t.deathEvent);
          }
        }
      }
    }


    void OnUnEquipRPG()
    {
      if (!this.ActivatedAbility)
        return;
      this.tempWeapon.OnTargeted -= this.OnTargeted;
      Destroy(this.tempWeapon.gameObject);
    }

    void OnRPGFire()
    {
      if (!this.ActivatedAbility)
        return;
      // Aims one unit above the target's local position.
      this.tempWeapon.Fire(this.target.GetLocalPosition() + Vector3.up);
      this.PlaySound(SoundAnimations.Animation_Ability_LauncherEnd);
    }

    void OnRPGComplete()
    {
      if (!this.ActivatedAbility)
        return;
      this._waitReady = false;
    }

  }

}
