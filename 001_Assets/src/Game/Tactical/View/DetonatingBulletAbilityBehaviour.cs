/*
 * Plays an ability that fires a weapon at a main target and sets off a pooled explosion on the
 * target tile. Initialize prepares the explosion pool. Use builds a SequenceOfAction that waits
 * until the owner is free, swaps to the ability's weapon, installs two callbacks on the owner's
 * weapons and appends the weapon's own use steps. The callbacks make bystanders on the line of
 * attack flinch before the shot and show damage, effects and deaths at the moment of use. The last
 * step stops the flinching and completes the action.
 */
namespace Game.Tactical.View
{
	using UnityEngine;
	using Evrino.MadDogs;
	using Evrino.MadDogs.Game.Components.Tactical;
	using Evrino.MadDogs.Game.Events;
	using Evrino.MadDogs.GameParameters;
	using System.Collections.Generic;
	using Assets.Scripts.Game.Sound;
	using System.Linq;

	public class DetonatingBulletAbilityBehaviour : BaseAbilityBehaviour
	{
		protected static readonly ILog Log = Assets.Plugins.Logs.UnityLogManager.Default.GetLogger(typeof(DetonatingBulletAbilityBehaviour));

		public Explosion explosion;

		public override void Initialize(Ability ability, AbilityType type)
		{
			base.Initialize(ability, type);
			// Keeps two explosion copies pooled; when WarmUp returns a copy, it is exploded once
			// during setup.
			Pool.CreatePool(this.explosion.gameObject, 2, EmptyActionType.create);
			var it = WarmUp.Up(this.explosion.gameObject);
			if(it != null)
				it.GetComponent<Explosion>().Explode();
		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ICharacter card = GetOwnerAsCharacter();
			SequenceOfAction seq = new SequenceOfAction();

			// Waits until the owner is neither busy nor playing a hit animation before anything
			// else runs.
			seq.Add(SequenceOfAction.While(() => card.IsBusy || card.characterAnimation.IsHitAnimationPlay));
			seq.Add(PlayUseSound());// звук анимации.

			seq.Add(() =>
			{
				card.IsBusy = true;
				return SequenceOfAction.ActionStatus.Next;
			});

			// Effects are read while the sequence is being built; if there are none, the steps
			// added above are dropped and an empty sequence is returned.
			var effects = ExtractAbilityEffects(evt);
			if (effects == null)
				return new SequenceOfAction();

			string weaponTemplateId = effects.weaponTemplateId;
			// An empty weaponTemplateId falls back to the owner's current weapon.
			if(string.IsNullOrEmpty(weaponTemplateId))
			{
				Log.Warn("weaponTemplateId is empty");
				weaponTemplateId = card.weapons.CurrentWeapon.WeponTemplateId; 
			}

			bool isMelee = false;
			if(null != TacticalViewInstance.Instance.tacticalGame)
				isMelee = TacticalViewInstance.Instance.tacticalGame.GameData.GetWeaponTemplate(weaponTemplateId).IsMelee();

			// The hit entities are those whose key matches the id of an effect target that was not
			// missed.
			var targets = TacticalViewInstance.Instance.allEntities.
				Where( x => effects.targets.Any(t => !t.IsMissing && x.Key == int.Parse(t.Id))).
				Select(x => x.Value).ToList();
			var ImpactZoneTargets = new List<IDynamicObject>();
			
			var target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(effects.mainTargetId));
			
			var mainPos = TileMath.OrthoToUnit(new Vector3().From(effects.mainTargetPosition)); // ортогональная координата на которую установить оружие.
			
			// When the main target resolves, its TargetAim point in the view's local space
			// replaces the tile position as the aim, and the camera follows it.
			if (target != null)
			{
				mainPos = TacticalViewInstance.Instance.transform.InverseTransformPoint(target.TargetAim.position); // последняя известная координата.
				seq.Add(() =>
				{
					TacticalViewInstance.Instance.cameraController.Follow(target.transform, false);
					return SequenceOfAction.ActionStatus.Next;
				});
			}

			if(!string.IsNullOrEmpty(weaponTemplateId))
				seq.AddRange(card.weapons.SwapWeapon(weaponTemplateId));

			seq.Add(() =>
			{
		
				var line = TacticalViewInstance.Instance.GetLineOfAttack(this.Owner.orthoPosition.ToPoint(), effects.mainTargetPosition, !isMelee); // линия атаки.
				var inZone = TacticalViewInstance.Instance.GetEntitiesInZone(new HashSet<Point>(line)); // все Vis в линии атаки + dis + 1.
				// missTargets is a deferred LINQ query, evaluated when ApplyBeforeUsingFunc
				// enumerates it; ImpactZoneTargets holds both bystanders and hit targets, so the
				// final step can stop every flinch.
				var missTargets = inZone.Where(i => !targets.Contains(i)); // элимитировать тех в кого попали.
				ImpactZoneTargets.AddRange(missTargets);
				ImpactZoneTargets.AddRange(targets); // в ргяд ли есть тот в кого мы стреляем.
				
				card.weapons.ApplyBeforeUsingFunc = () =>
				{
					foreach (var item in missTargets)
					{
						TacticalViewInstance.Instance.FlinchCharacter(this.Owner.Id.ToString(), item.Id.ToString(), weaponTemplateId, false);
					}
					// The plain attack templates skip the ability HUD banner and the target
					// highlight.
					if(this.TemplateId!="RangedAttack" && this.TemplateId != "MeleeAttack")
					{
						var ev = evt.evt as AbilityIsUsedEvent;					
						TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(ev, null, HUDManager.AbilityTypeEffect.Auto);
						if(target!=null)
							TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id.ToString(), false);
					}
				};

				card.weapons.ApplyAtTheTimeOfUseFunc = () =>
				{
					var e = Pool.GetItem(explosion.gameObject.name);
					if (null != e)
					{
						e.transform.parent = TacticalViewInstance.Instance.transform;
						// The explosion is placed on the main target's tile, not on mainPos.
						e.transform.localPosition = TileMath.OrthoToUnit(new Vector3().From(effects.mainTargetPosition));
						e.transform.rotation = Quaternion.identity;
						e.GetComponent<Explosion>().Explode();
					}

					if (TacticalViewInstance.Instance != null)
					{
						foreach (var item in effects.targets)
						{
							TacticalViewInstance.Instance.hudManager.ShowWeaponHudInfo(item.Id, item.IsCriticalStrike && !item.IsMissing, item.IsMissing, isMelee);
							// Damage is shown only when hit or armor points changed; each target's
							// death event is queued for execution.
							if (item.HitPoints != 0 || item.ArmorPoints != 0)
							{
								TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, this.Owner.Id.ToString(), item.HitPoints, item.ArmorPoints, DamageType.Explode, AttackType.ThrowUp, item.Id != this.Owner.Id.ToString());
							}
							if (item.appliedEffects.Count > 0)
							{
								foreach (var effect in item.appliedEffects)
								{
									TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
								}
							}
							if (item.statusEffects.Count > 0)
							{
								foreach (var statusEffect in item.statusEffects)
								{
									TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);
								}
							}
							if (null != item.deathEvent)
								TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item.deathEvent);
						}
					}

				};
				return SequenceOfAction.ActionStatus.Next;
			});

			// The weapon found by template id, or else the current one, adds its firing steps
			// aimed at mainPos; they run between the callback setup and the final step.
			var weapon = card.weapons.GetWeaponById(weaponTemplateId) ?? card.weapons.CurrentWeapon;
			if(null != weapon)
			{
				seq.AddRange(weapon.Use(mainPos));
			}
			else
			{
				Log.Error("Weapon not found weaponTemplateId: "+ weaponTemplateId);
			}

			
			seq.Add(() =>
			{
				if(null != ImpactZoneTargets)
				{
					foreach (var i in ImpactZoneTargets)
					{
						var c = i as ICharacter;
						if (null != c)
							c.StopFlinch();
					}
				}
				// Only a surviving target stays as the owner's target; the current weapon is then
				// checked for reload.
				card.MyTarget = target == null || target.IsDead ? null : target as ICharacter;
				card.weapons.CheckReload(card.weapons.CurrentWeapon);		
				Owner.OnActionComplete();
				return SequenceOfAction.ActionStatus.Next;
			});

			return seq;
		}
	}
}
