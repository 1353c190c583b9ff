/*
 * Plays a flamethrower ability. Use turns the owner toward the target, disables the bullet
 * collider, hides the weapon, swaps in the ability controller and fires "Shot", then waits until
 * OnFlameThrowerComplete clears _waitReady. Animation callbacks create a temporary flamethrower in
 * the right hand, fire it, and on each collision show the hit character's record and remove it
 * from effects.targets. The step after the wait shows the records left over, so each target is
 * shown once. The last step restores the collider, the weapon and the idle controller.
 */
using Evrino.MadDogs.Game.Events;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
    public class FlameThrowerAbilityBehaviour : BaseAbilityBehaviour
    {
        /// <summary>
        /// Prefab that is instantiated each time the equip callback runs.
        /// </summary>
        public FlameThrower weapon;

        private bool _waitReady;
        private ExtractResult<EventTarget> effects;
        private AbilityIsUsedEvent e;
        /// <summary>
        /// Created in OnEquipFlameThrower and destroyed in OnUnEquipFlameThrower; OnFireFlame uses
        /// it, so the animation must equip before it fires.
        /// </summary>
        FlameThrower tempWeapon;

        public override SequenceOfAction Use(EventWrapper evt)
        {
            // Set first so the animation callbacks, which all check this flag, respond during this
            // use.
            ActivatedAbility = true;
            
            var card = GetOwnerAsCharacter();
            e = evt.evt as AbilityIsUsedEvent;

            effects = ExtractAbilityEffects(evt);
            if (effects == null)
            {
                return new SequenceOfAction();
            }

            var targetOrthoPosition = Vector3Extend.From(new Vector3(), e.TargetPosition);
            float angle = 0f;
            _waitReady = true;
            var sequence = new SequenceOfAction();
            sequence.Add(PlayUseSound());
            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                Vector3 ownerOrthoPosition = Owner.orthoPosition;
                angle = TileMath.GetSideAngle(ownerOrthoPosition, targetOrthoPosition, TileMath.Forward);

                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));

            }));


            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                // The collider stays off for the whole animation and is turned back on in the
                // final step.
                card.EnableBulletCollider = false;
                card.characterAnimation.animator.runtimeAnimatorController = _controller;
                card.weapons.VisibilityWeapon(false);
                return SequenceOfAction.ActionStatus.NextFrame;
            }));

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                PlaySound(Assets.Scripts.Game.Sound.SoundAnimations.Animation_Ability_FlamethrowerStart);

                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            }));

            // Holds the sequence until OnFlameThrowerComplete clears _waitReady.
            sequence.Add(SequenceOfAction.While(() => { return _waitReady; }));

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                // Only records the flame never collided with remain here; for example, with
                // targets A and B, if only A is touched, A was shown on collision and B is shown
                // now.
                foreach (EventTarget item in effects.targets)
                {
                    // The damage popup is skipped when both deltas are zero, but the HUD info and
                    // highlight still show.
                    if (item.HitPoints != 0 || item.ArmorPoints != 0)
                        TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, Owner.Id.ToString(), item.HitPoints, item.ArmorPoints, DamageType.Burn, AttackType.Attack1, true);

                    TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, item.Id, HUDManager.AbilityTypeEffect.Negative);
                    TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(item.Id, false);

                    if (item.appliedEffects.Count > 0)
                    {
                        foreach (EffectIsAppliedEvent effect in item.appliedEffects)
                        {
                            TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
                        }
                    }

                    if (item.statusEffects.Count > 0)
                    {
                        foreach (EntityStatusEffectsChangedEvent status in item.statusEffects)
                        {
                            TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);
                        }
                    }

                    if (item.deathEvent != null)
                    {
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item.deathEvent);
                    }
                }

                return SequenceOfAction.ActionStatus.Next;
            }));

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                card.EnableBulletCollider = true;
                card.weapons.VisibilityWeapon(true);

                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);
                Owner.OnActionComplete();

                ActivatedAbility = false;
                return SequenceOfAction.ActionStatus.NextFrame;
            }));
            return sequence;
        }
		
		void OnFireFlame()
		{
            if (!ActivatedAbility)
                return;

            tempWeapon.Fire();
            Debug.LogWarning("FIREFLAME OnFireFlame");
        }

		//callBacks from animation
		void OnFireFlameComplete()
		{
			if (!ActivatedAbility)
				return;

            Debug.LogWarning("FIREFLAME OnFireFlameComplete");
        }

		void OnEquipFlameThrower()
		{
            if (!ActivatedAbility)
                return;
			// The copy is parented to the right-hand holder, and its local position and rotation
			// are reset so it sits in the hand.
			tempWeapon = (Instantiate(weapon.gameObject, (Owner as ICharacter).holders.RightHand) as GameObject).GetComponent<FlameThrower>();
            tempWeapon.transform.localPosition = Vector3.zero;
            tempWeapon.transform.localRotation = Quaternion.identity;
            // Unsubscribed in OnUnEquipFlameThrower before the copy is destroyed.
            tempWeapon.collision.OnCollision += OnCillision;
        }

        void OnCillision(ICharacter card)
        {
            if (!ActivatedAbility)
                return;
            // Matches by id string; a character with no record, or whose record was already shown,
            // is ignored.
            EventTarget t = effects.targets.FirstOrDefault(x => x.Id == card.Id.ToString());
            if (t != null)
            {
                // Removing the record stops the step after the wait from showing this target a
                // second time.
                effects.targets.Remove(t);
                if (t.HitPoints != 0 || t.ArmorPoints != 0)
                    TacticalViewInstance.Instance.hudManager.VisualizeDamage(t.Id, Owner.Id.ToString(), t.HitPoints, t.ArmorPoints, DamageType.Burn, AttackType.Attack1, true);

                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, t.Id, HUDManager.AbilityTypeEffect.Negative);
                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(t.Id, false);

                if (t.appliedEffects.Count > 0)
                {
                    foreach (EffectIsAppliedEvent effect in t.appliedEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
                    }
                }

                if (t.statusEffects.Count > 0)
                {
                    foreach (EntityStatusEffectsChangedEvent status in t.statusEffects)
                    {
                        TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);
                    }
                }

                if (t.deathEvent != null)
                {
                    TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(t.deathEvent);
                }
            }
        }

		void OnUnEquipFlameThrower()
		{
            if (!ActivatedAbility)
                return;

            // Unsubscribes before the destroy so the handler is not left on the destroyed
            // collision object.
            tempWeapon.collision.OnCollision -= OnCillision;
            Destroy(tempWeapon.gameObject);
        } 

		void OnFlameThrowerComplete()
		{
			if (!ActivatedAbility)
				return;
			// Releases the While step in Use so the display and restore steps run.
			_waitReady = false;
		}
	}
}
