/*
 * An item template for a weapon. Type, base damage and attack zone are required; prefab, per-level
 * damage bonus, accuracy, critical chance and magazine size are optional. MagazineSize is
 * nullable, so when it is absent from the JSON it stays null, while absent floats read as 0.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class WeaponTemplate : ItemBasedTemplate
    {
        private WeaponTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public WeaponType Type { get; private set; }

        [JsonProperty]
        public WeaponPrefab Prefab { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int DamageHitPoints { get; private set; }

        [JsonProperty]
        public float DamageMultiplierBonusPerLevel { get; private set; }

        [JsonProperty]
        public float Accuracy { get; private set; }

        [JsonProperty]
        public float CriticalStrikeChance { get; private set; }

        [JsonProperty]
        public int? MagazineSize { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public EffectZone AttackZone { get; private set; }

        /// <summary>
        /// Alias names such as Fist, Unarmed, Blunt and Sword share these three values, so they
        /// count as melee too; None, Throw, Hit and all firearms return false.
        /// </summary>
        public bool IsMelee()
        {
            switch (this.Type)
            {
                case WeaponType.Melee:
                case WeaponType.Club:
                case WeaponType.Knife:
                    return true;
                default:
                    return false;
            }
        }
    }
}
