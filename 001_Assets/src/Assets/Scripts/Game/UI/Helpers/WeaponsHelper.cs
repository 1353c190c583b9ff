/*
 * Maps between UI equipment categories and game weapon types, sorts weapon types into melee and
 * ranged, and builds display strings for weapon range and damage. GetWeaponRange samples a
 * generated attack zone along the non-negative X axis. GetWeaponDamage picks the entity's ranged
 * or melee weapon from the playcard's weapon specialization, and both utility-item damage
 * overloads build on it. The mapping methods and the melee/ranged checks throw
 * ArgumentOutOfRangeException for unlisted values, while IsItWeaponType and IsItModificationType
 * return false.
 */
using System;
using System.Linq;

using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Helpers {
    public static class WeaponsHelper {
        /// <summary>
        /// All yields null rather than a weapon type. Fist and Knife both collapse to Melee, so the
        /// mapping loses which of the two was chosen. Any value not listed, such as Club or a
        /// modification kind, throws.
        /// </summary>
        public static WeaponType? GetWeaponType(UiEquipmentType type)
        {
            switch (type) {
                case UiEquipmentType.All:
                    return null;
                case UiEquipmentType.Fist:
                case UiEquipmentType.Knife:
                    return WeaponType.Melee;
                case UiEquipmentType.MachineGun:
                    return WeaponType.MachineGun;
                case UiEquipmentType.SniperRifle:
                    return WeaponType.Sniper;
                case UiEquipmentType.Pistol:
                    return WeaponType.Pistol;
                case UiEquipmentType.Shotgun:
                    return WeaponType.Shotgun;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
        /// <summary>
        /// The true cases are exactly the values GetWeaponType accepts, so a true result here means
        /// GetWeaponType will not throw.
        /// </summary>
        public static Boolean IsItWeaponType(UiEquipmentType type)
        {
            switch (type) {
                case UiEquipmentType.All:
                case UiEquipmentType.Fist:
                case UiEquipmentType.Knife:
                case UiEquipmentType.MachineGun:
                case UiEquipmentType.SniperRifle:
                case UiEquipmentType.Pistol:
                case UiEquipmentType.Shotgun:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The generic Modifications value and the five specific modification slots return true.
        /// Every other value, including the weapon kinds, returns false without throwing.
        /// </summary>
        public static Boolean IsItModificationType(UiEquipmentType type)
        {
            switch (type)
            {
                case UiEquipmentType.Modifications:
                case UiEquipmentType.ModificationAmmunition:
                case UiEquipmentType.ModificationCollimatorSight:
                case UiEquipmentType.ModificationLaserSight:
                case UiEquipmentType.ModificationTelescopicSight:
                case UiEquipmentType.ModificationMountAndGrip:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// None maps to All and Melee to Fist. For example, UiEquipmentType.Knife goes through
        /// GetWeaponType to Melee and comes back here as Fist, not Knife.
        /// </summary>
        public static UiEquipmentType GetUiEquipmentType(this WeaponType type)
        {
	        switch (type)
	        {
		        case WeaponType.None:
			        return UiEquipmentType.All;
                case WeaponType.Melee:
			        return UiEquipmentType.Fist;
		        case WeaponType.Club:
			        return UiEquipmentType.Club;
		        case WeaponType.Knife:
			        return UiEquipmentType.Knife;
		        case WeaponType.Pistol:
			        return UiEquipmentType.Pistol;
		        case WeaponType.MachineGun:
			        return UiEquipmentType.MachineGun;
		        case WeaponType.Shotgun:
			        return UiEquipmentType.Shotgun;
		        case WeaponType.Sniper:
			        return UiEquipmentType.SniperRifle;
		        default:
			        throw new ArgumentOutOfRangeException();
	        }
        }

        /// <summary>
        /// None is treated as not ranged; unlisted values throw.
        /// </summary>
        public static Boolean IsItRangedType(this WeaponType type)
        {
	        switch (type)
	        {
                case WeaponType.None:
                case WeaponType.Melee:
		        case WeaponType.Knife:
		        case WeaponType.Club:
			        return false;
                case WeaponType.Pistol:
		        case WeaponType.MachineGun:
		        case WeaponType.Shotgun:
			    case WeaponType.Sniper:
			        return true;
		        default:
                    throw new ArgumentOutOfRangeException("type", type, null);
	        }
        }

        /// <summary>
        /// None is false here as well as in IsItRangedType, so the two checks are not exact
        /// opposites: None is neither melee nor ranged.
        /// </summary>
        public static Boolean IsItMeleeType(this WeaponType type)
        {
	        switch (type)
	        {
                case WeaponType.Melee:
			    case WeaponType.Knife:
		        case WeaponType.Club:
			        return true;
                case WeaponType.None:
		        case WeaponType.Pistol:
		        case WeaponType.MachineGun:
		        case WeaponType.Shotgun:
			    case WeaponType.Sniper:
			        return false;
		        default:
			        throw new ArgumentOutOfRangeException("type", type, null);
	        }
        }

        /// <summary>
        /// Builds the zone with ZoneConstructor.Default at Point.Zero, passing 0 as the second
        /// argument. It keeps only points with Y of 0 and X of 0 or more, then reports the smallest
        /// and largest X. If no point passes the filter, Min throws InvalidOperationException on
        /// the empty list.
        /// </summary>
        public static String GetWeaponRange(EffectZone templateAttackZone)
        {
            ZoneGenerator generator = templateAttackZone.ZoneGenerator(ZoneConstructor.Default);
            var values = generator(Evrino.MadDogs.GameParameters.Point.Zero, 0).Where(p => p.X >= 0 && p.Y == 0).ToList();
            int min = values.Min(p => p.X);
            int max = values.Max(p => p.X);
            // When the span starts at 0, only the maximum is shown: X values 0..3 give "3", while
            // X values 2..5 give "2-5".
            if (min == 0) {
                return max.ToString();
            }
            else {
                return string.Format("{0}-{1}", min, max);
            }
        }

        /// <summary>
        /// Only a ranged specialization selects RangedWeapon; None and the melee types use
        /// MeleeWeapon. The product is cast to int, which drops any fraction, so Damage 15 with
        /// modifier 1.5 gives 22.
        /// </summary>
        public static int GetWeaponDamage(EntityInfo info, PlaycardTemplate playcardTemplate)
        {
            if (IsItRangedType(playcardTemplate.WeaponSpecialization))
            {
                return (int)(info.RangedWeapon.Damage*info.RangedWeapon.DamageModifier);
            }
            return (int)(info.MeleeWeapon.Damage * info.MeleeWeapon.DamageModifier);
        }

        /// <summary>
        /// Both templates are looked up from the playcard's ids. A missing utility item template
        /// gives "x", the same placeholder the other overload returns for an unknown id.
        /// </summary>
        public static String GetUtilityItemDamage(EntityInfo info, GameData GameData)
        {
            var playcardTemplate = GameData.GetPlaycardTemplate(info.Playcard.TemplateId);
            var utilityItemTemplate = GameData.FindUtilityItemTemplate(info.Playcard.UtilityItemTemplateId);
            if (utilityItemTemplate == null)
            {
                return "x";
            }
            return GetUtilityItemDamage(info, playcardTemplate, utilityItemTemplate);
        }

        /// <summary>
        /// The result depends only on the template Id string. Trap and AntipersonnelMine give fixed
        /// percentage strings, Grenade gives the full weapon damage, and any id not listed gives
        /// "x".
        /// </summary>
        public static String GetUtilityItemDamage(EntityInfo info, PlaycardTemplate playcardTemplate, UtilityItemTemplate itemTemplate)
        {
            if (itemTemplate.Id == "Trap")
            {
                return "30%";
            }
            if (itemTemplate.Id == "AntipersonnelMine")
            {
                return "50%";
            }
            if (itemTemplate.Id == "Grenade")
            {
                int value = GetWeaponDamage(info, playcardTemplate);
                return value.ToString();
            }
            // These four ids get half the weapon damage using integer division, so a damage of 25
            // shows as "12".
            if (itemTemplate.Id == "Taser" || itemTemplate.Id == "RPG" || itemTemplate.Id == "Flamethrower" || itemTemplate.Id == "MolotovCocktail")
            {
                return (GetWeaponDamage(info, playcardTemplate) / 2).ToString();
            }
            return "x";
        }
    }
}
