/*
 * Plays weapon shot sounds by choosing the shot entry from a weapon type and playing it on the
 * shooting character's transform, or under the UI sound container when played by name. The weapon
 * type comes from the character's current weapon template, or from the caller when fromRaid is
 * set.
 */
using System;
using Evrino.MadDogs.GameParameters;
using Game.Tactical.View;

namespace Assets.Scripts.Game.Sound.Players
{
    public class WeaponShotSoundPlayer : SoundEventPlayer
    {
        /// <summary>
        /// Starts at the global volume times the weapon shot volume.
        /// </summary>
        public WeaponShotSoundPlayer(SoundManager soundManager)
            : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.WeaponShootVolume)
        {

        }

        public void Play(ICharacter icharacter, WeaponType weaponType = WeaponType.Undefined, bool fromRaid = false)
        {
            if (icharacter == null) throw new ArgumentNullException("icharacter");
            // The cast needs the concrete Character type; any other ICharacter implementation
            // throws InvalidCastException.
            var character = (Character)icharacter;
            WeaponShoot weaponShoot = null;
            // Outside a raid the weaponType argument is ignored; in a raid it is used as given, so
            // the default Undefined plays the unarmed sound.
            if (!fromRaid)
            {
                var abilityTemplate = character.abilities.Current.TemplateId;
                var weaponId = character.weapons.CurrentWeapon.WeponTemplateId;
                var weapon = GameData.GetWeaponTemplate(weaponId);
                weaponShoot = SoundData.GetWeaponShoot(CastToWeaponShoot(weapon.Type));
                SoundManager.Log.Info(string.Format("PlayShot for character: {0}, ability: {1}, weapon: {2},  sound: {3}"
                    , character.Id, abilityTemplate, weaponId, weaponShoot.Id));
            }
            else
            {
                weaponShoot = SoundData.GetWeaponShoot(CastToWeaponShoot(weaponType));
            }
            PlayShot(weaponShoot, character.transform);
        }

        private string CastToWeaponShoot(WeaponType weaponType)
        {
            // Maps a weapon type to the name of its shot entry; Undefined shares the unarmed
            // sound, and any unlisted value throws ArgumentOutOfRangeException.
            switch (weaponType)
            {
                case WeaponType.Undefined:
                case WeaponType.Unarmed:
                    return SoundWeaponShots.WeaponShot_Unarmed.ToString();
                case WeaponType.Pistol:
                    return SoundWeaponShots.WeaponShot_Pistol.ToString();
                case WeaponType.MachineGun:
                    return SoundWeaponShots.WeaponShot_MachineGun.ToString();
                case WeaponType.Shotgun:
                    return SoundWeaponShots.WeaponShot_Shotgun.ToString();
                case WeaponType.SniperRifle:
                    return SoundWeaponShots.WeaponShot_SniperRifle.ToString();
                case WeaponType.Edged:
                    return SoundWeaponShots.WeaponShot_Edged.ToString();
                case WeaponType.Blunt:
                    return SoundWeaponShots.WeaponShot_Blunt.ToString();
                default:
                    throw new ArgumentOutOfRangeException("weaponType", weaponType, null);
            }
        }

        public void Play(SoundWeaponShots weaponShot)
        {
            Play(weaponShot.ToString());
        }

        /// <summary>
        /// Plays the named entry under the UI container instead of at a character.
        /// </summary>
        public override void Play(string eventName)
        {
            var weaponShoot = SoundData.GetWeaponShoot(eventName);
            PlayShot(weaponShoot, SoundManager.UiSoundContainer);
        }
    }
}
