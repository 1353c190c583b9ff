/*
 * Applies, ticks and withdraws effects on tactical entities, and performs the attribute changes
 * behind them. AddEffect stores an effect and may apply it at once. Trigger runs at turn and round
 * events: it reapplies or counts down the active effects timed in that unit and passes expired
 * ones to Withdraw, which reverses the recorded AppliedValue. All attribute writes go through
 * Change, which returns the amount really changed. Every change is reported in context.Events,
 * plus a status event whenever the OR of the active statuses differs.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

namespace Evrino.MadDogs.Game.Events.Tactical
{
	public static class Effects
	{
		// Instant effects (no duration, resource attributes) are applied once and kept in Applied as history;
		// every other effect stays in Active until its duration runs out and is then withdrawn (stats reverted).
		public static void AddEffect(EntityInfo target, Effect effect, ExecutionContext context)
		{
			if (target == null) throw new ArgumentNullException("target");
			if (effect == null) throw new ArgumentNullException("effect");

			var effects = target.Effects ?? target.Entity.AddComponent(new EffectsComponent());
			// Instant effects taken here never enter Active, so they never count toward the status
			// and are never withdrawn.
			if (effect.Duration == null && IsInstant(effect.Attribute))
			{
				Apply(target, effect, context);
				effects.Applied.Add(effect);
				return;
			}

			var statusBefore = GetStatus(effects);
			effects.Active.Add(effect);
			// AfterEvent effects are not applied yet; Trigger applies them at the next matching
			// event.
			if (effect.ApplicationTime == EffectApplicationTime.BeforeEvent) Apply(target, effect, context);
			OnStatusChanged(target, effect.Source, statusBefore, context);
		}

		public static void ModifyAttribute(EntityInfo target, EffectAttribute attribute, float value, ExecutionContext context)
		{
			Change(target, attribute, value, Identity.World, context);
		}

		public static float Change(EntityInfo target, EffectAttribute attribute, float delta, Identity source, ExecutionContext context)
		{
			switch (attribute)
			{
				case EffectAttribute.Health:
				case EffectAttribute.HealthPercentMax:
					// Integer attributes round their delta with Math.Round, which sends halves to
					// even: 2.5 becomes 2 and 3.5 becomes 4.
					return ChangeHitPoints(target, (int)Math.Round(delta), source, context);
				case EffectAttribute.ActionPoints:
				case EffectAttribute.AP:
					return ChangeActionPoints(target, (int)Math.Round(delta), source, context);
				case EffectAttribute.Armor:
					return ChangeArmor(target, (int)Math.Round(delta), source, context);
				case EffectAttribute.MaxAP:
					// A missing component yields 0, so a later withdrawal reverts nothing.
					if (target.Activity == null) return 0;
					target.Activity.MaxActionPoints += (int)Math.Round(delta);
					return (int)Math.Round(delta);
				case EffectAttribute.Speed:
					if (target.Movement == null) return 0;
					target.Movement.Speed += delta;
					return delta;
				case EffectAttribute.DodgedAttack:
					if (target.Defense == null) return 0;
					target.Defense.Evasion += delta;
					return delta;
				case EffectAttribute.Accuracy:
				case EffectAttribute.CriticalChance:
				case EffectAttribute.Damage:
				case EffectAttribute.DamageAdd:
					ChangeWeapon(target.RangedWeapon, attribute, delta);
					ChangeWeapon(target.MeleeWeapon, attribute, delta);
					return attribute == EffectAttribute.DamageAdd ? (int)Math.Round(delta) : delta;
				default:
					// Other attributes change nothing here but still report the full delta.
					return delta;
			}
		}

		public static void Trigger(EntityInfo target, EntityEvent type, ExecutionContext context)
		{
			var effects = target.Effects;
			if (effects == null) return;

			// ToList takes a snapshot because Withdraw removes effects from Active during the
			// loop.
			foreach (var effect in effects.Active.Where(e => e.DurationUnits == type).ToList())
			{
				// An instant effect with a duration is reapplied at every tick when it is
				// AfterEvent, and while Duration > 1 when it is BeforeEvent. Other effects apply
				// only once. For example, a BeforeEvent health effect with Duration 3 applies when
				// added and at the ticks where Duration is 3 and 2, then is withdrawn on the third
				// tick.
				if (IsInstant(effect.Attribute) ? effect.ApplicationTime == EffectApplicationTime.AfterEvent || effect.Duration > 1 : !effect.IsApplied)
					Apply(target, effect, context);
				// Effects with a null duration stay active until Withdraw is called for them.
				if (effect.Duration == null) continue;

				effect.Duration--;
				if (effect.Duration > 0) continue;

				Withdraw(target, effect, context);
				// The check is an exact equality, so the overwatch end event fires only when
				// Overwatch is the effect's sole status.
				if (effect.Status == EffectStatus.Overwatch)
					context.Events.Add(new EntityOverwatchEndedEvent { Entity = Common.Identify(target) });
			}
		}

		public static void Withdraw(EntityInfo target, Effect effect, ExecutionContext context)
		{
			var effects = target.Effects;
			// Effects that are not in Active are ignored, so withdrawing the same effect a second
			// time does nothing.
			if (effects == null || !effects.Active.Contains(effect)) return;

			var statusBefore = GetStatus(effects);
			// Instant changes such as damage are never reversed. Other applied effects are undone
			// with the negated AppliedValue, which is the amount Change actually made.
			if (effect.IsApplied && !IsInstant(effect.Attribute))
				Change(target, effect.Attribute, -effect.AppliedValue, effect.Source, context);
			effect.IsWithdrawed = true;
			effects.Active.Remove(effect);
			effects.Applied.Add(effect);
			context.Events.Add(new EffectIsWithdrawedEvent(effect.Source, Common.Identify(target), effect.Attribute));
			OnStatusChanged(target, effect.Source, statusBefore, context);
		}

		public static EffectStatus GetStatus(EffectsComponent effects)
		{
			var status = EffectStatus.None;
			if (effects != null)
			{
				// Statuses of the active effects only are combined with a bitwise OR.
				foreach (var effect in effects.Active)
					status |= effect.Status;
			}
			return status;
		}

		private static void Apply(EntityInfo target, Effect effect, ExecutionContext context)
		{
			float delta;
			// HealthPercentMax takes a share of the maximum: 80 hit points with Value 25 gives 20.
			// Multiply adds current × (Value − 1), so Accuracy 60 with Value 1.5 gives +30.
			// Otherwise Value is added as is.
			if (effect.Attribute == EffectAttribute.HealthPercentMax)
				delta = target.Health == null ? 0 : target.Health.MaxHitPoints * effect.Value / 100f;
			else if (effect.ApplicationMethod == EffectApplicationMethod.Multiply)
				delta = GetValue(target, effect.Attribute) * (effect.Value - 1f);
			else
				delta = effect.Value;

			// Storing the actual change rather than delta lets Withdraw undo exactly what happened
			// after clamping.
			effect.AppliedValue = Change(target, effect.Attribute, delta, effect.Source, context);
			effect.AttributeValueAfterApply = GetValue(target, effect.Attribute);
			effect.IsApplied = true;
			context.Events.Add(new EffectIsAppliedEvent(effect.Source, Common.Identify(target), effect.Attribute, effect.AppliedValue));
		}

		public static bool IsInstant(EffectAttribute attribute)
		{
			return attribute == EffectAttribute.Health || attribute == EffectAttribute.HealthPercentMax || attribute == EffectAttribute.ActionPoints || attribute == EffectAttribute.AP;
		}

		private static float GetValue(EntityInfo target, EffectAttribute attribute)
		{
			// Reads prefer the ranged weapon while ChangeWeapon writes to both, so Multiply scales
			// both weapons from the ranged base. Ranged 60 and melee 40 with Value 1.5 become 90
			// and 70.
			var weapon = (WeaponComponent)target.RangedWeapon ?? target.MeleeWeapon;
			switch (attribute)
			{
				case EffectAttribute.Health:
				case EffectAttribute.HealthPercentMax:
					return target.Health == null ? 0 : target.Health.HitPoints;
				case EffectAttribute.ActionPoints:
				case EffectAttribute.AP:
					return target.Activity == null ? 0 : target.Activity.ActionPoints;
				case EffectAttribute.MaxAP:
					return target.Activity == null ? 0 : target.Activity.MaxActionPoints;
				case EffectAttribute.Armor:
					return target.Armor == null ? 0 : target.Armor.ArmorPoints;
				case EffectAttribute.Speed:
					return target.Movement == null ? 0 : target.Movement.Speed;
				case EffectAttribute.DodgedAttack:
					return target.Defense == null ? 0 : target.Defense.Evasion;
				case EffectAttribute.Accuracy:
					return weapon == null ? 0 : weapon.Accuracy;
				case EffectAttribute.CriticalChance:
					return weapon == null ? 0 : weapon.CriticalStrikeChance;
				case EffectAttribute.Damage:
					return weapon == null ? 0 : weapon.DamageModifier;
				case EffectAttribute.DamageAdd:
					return weapon == null ? 0 : weapon.Damage;
				default:
					return 0;
			}
		}

		private static void ChangeWeapon(WeaponComponent weapon, EffectAttribute attribute, float delta)
		{
			if (weapon == null) return;

			// Any attribute other than the first three is handled as DamageAdd and rounded to
			// whole damage.
			if (attribute == EffectAttribute.Accuracy) weapon.Accuracy += delta;
			else if (attribute == EffectAttribute.CriticalChance) weapon.CriticalStrikeChance += delta;
			else if (attribute == EffectAttribute.Damage) weapon.DamageModifier += delta;
			else weapon.Damage += (int)Math.Round(delta);
		}

		// Damage goes to the armour first; what the armour does not take is subtracted from the hit points.
		private static int ChangeHitPoints(EntityInfo target, int delta, Identity source, ExecutionContext context)
		{
			var health = target.Health;
			// Nothing changes for a missing health component, a zero delta or an entity already at
			// 0, so the dead are not healed and Die is reached only once.
			if (health == null || delta == 0 || health.HitPoints <= 0) return 0;

			if (delta < 0 && target.Armor != null && target.Armor.ArmorPoints > 0)
			{
				// Armor 3 against a delta of -5 absorbs 3 and leaves -2 for hit points; only the
				// hit-point part is returned.
				var absorbed = Math.Min(target.Armor.ArmorPoints, -delta);
				target.Armor.ArmorPoints -= absorbed;
				context.Events.Add(new EntityArmorPointsChangedEvent(Common.Identify(target), source, -absorbed, target.Armor.ArmorPoints));
				delta += absorbed;
			}

			// The result is clamped to [0, MaxHitPoints], so healing 10 at 95 of 100 changes only
			// 5.
			var hitPoints = Math.Max(0, Math.Min(health.MaxHitPoints, health.HitPoints + delta));
			var actual = hitPoints - health.HitPoints;
			if (actual == 0) return 0;

			health.HitPoints = hitPoints;
			context.Events.Add(new EntityHitPointsChangedEvent(Common.Identify(target), source, actual, hitPoints));
			if (hitPoints == 0) Common.Die(target, source, context);
			return actual;
		}

		private static int ChangeActionPoints(EntityInfo target, int delta, Identity source, ExecutionContext context)
		{
			var activity = target.Activity;
			if (activity == null) return 0;

			// Action points have a floor of 0 but no ceiling here.
			var actionPoints = Math.Max(0, activity.ActionPoints + delta);
			var actual = actionPoints - activity.ActionPoints;
			if (actual == 0) return 0;

			activity.ActionPoints = actionPoints;
			context.Events.Add(new EntityActionPointsChangedEvent(Common.Identify(target), source, actionPoints));
			return actual;
		}

		private static int ChangeArmor(EntityInfo target, int delta, Identity source, ExecutionContext context)
		{
			var armor = target.Armor ?? target.Entity.AddComponent(new ArmorComponent());
			// Max and current armor move by the same delta. Both are floored at 0, and current
			// armor is capped by the new max.
			armor.MaxArmorPoints = Math.Max(0, armor.MaxArmorPoints + delta);
			var armorPoints = Math.Max(0, Math.Min(armor.MaxArmorPoints, armor.ArmorPoints + delta));
			var actual = armorPoints - armor.ArmorPoints;
			armor.ArmorPoints = armorPoints;
			// The max-armor event is added on every call; the armor event only when current armor
			// changed.
			context.Events.Add(new EntityMaxArmorPointsChangedEvent { Entity = Common.Identify(target), ChangeSource = source, MaxArmorPoints = armor.MaxArmorPoints });
			if (actual != 0) context.Events.Add(new EntityArmorPointsChangedEvent(Common.Identify(target), source, actual, armorPoints));
			// Returns the requested delta, not the clamped change. Max 5, current 2 and delta -3
			// give max 2, current 0 and actual -2, but the call returns -3.
			return delta;
		}

		private static void OnStatusChanged(EntityInfo target, Identity source, EffectStatus statusBefore, ExecutionContext context)
		{
			var status = GetStatus(target.Effects);
			if (status != statusBefore)
				context.Events.Add(new EntityStatusEffectsChangedEvent(Common.Identify(target), source, statusBefore, status));
		}
	}
}
