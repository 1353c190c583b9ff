/*
 * Stores a raid character's weapon, its type and the owning character, and turns shot and reload
 * handlers into sounds and weapon shot start and end. The private handlers have no caller in this
 * code; Unity animation events can call such methods by name.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;

using Evrino.MadDogs.GameParameters;

using Game.Tactical.View;

namespace Game.UI.Road
{
    using UnityEngine;

    public class RaidWeaponManager : MonoBehaviour
    {
        private ICharacter owner;
        private WeaponType weaponType;
        private IWeapon weapon;
        private bool weaponReady;

        public void SetOwner(ICharacter character)
        {
            this.owner = character;
        }

        public void SetWeapon(string id, WeaponType wtype, IWeapon iweapon)
        {
            this.weaponType = wtype;
            this.weapon = iweapon;
            RangeWeapon rarngeWeapon = this.weapon as RangeWeapon;

            // Non-range weapons leave weaponReady false, so the shot handlers return early; the
            // reload sound plays regardless.
            if (rarngeWeapon == null) return;

            rarngeWeapon.SetIsFromRaid();

            this.weaponReady = true;
        }

        private void OnShotAnimationStart()
        {
            if (!this.weaponReady) return;

            {
                SoundManager.GetPlayer<WeaponShotSoundPlayer>().Play(owner, weaponType, true);
                this.weapon.StartShot();
            }
        }

        private void OnShotAnimationEnd()
        {
            if (!this.weaponReady) return;

            this.weapon.EndShot();
        }

        private void OnReload()
        {
            SoundManager.GetPlayer<AnimationSoundPlayer>().PlayReload(owner, weaponType, "null");
        }
    }
}
