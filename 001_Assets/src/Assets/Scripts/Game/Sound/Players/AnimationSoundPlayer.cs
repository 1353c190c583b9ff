/*
 * Plays animation sound events (reloads, footsteps and named animation sounds) at the global
 * volume times the animations volume. Each method looks up an event in SoundData by a
 * SoundAnimations name or a caller's string, logs it, and passes it to PlayShot. The target
 * decides where the sound plays: a character's own transform, a dynamic object's parent with its
 * local position, or the UI sound container when no object is given.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using Game.Tactical.View;
using UnityEngine;

namespace Assets.Scripts.Game.Sound.Players
{
    public class AnimationSoundPlayer : SoundEventPlayer
    {
        public AnimationSoundPlayer(SoundManager soundManager) : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.AnimationsVolume) { }

        public void PlayReload(global::Game.Tactical.View.ICharacter iCharacter)
        {
            if (iCharacter == null) throw new ArgumentNullException("iCharacter");

            // The cast expects each ICharacter passed here to be a Character; any other
            // implementation throws InvalidCastException.
            var character = (Character)iCharacter;
            var info = character.cacheInfo.data;

            // Without a ranged weapon the type becomes WeaponType.None, which the overload below
            // treats as silent, and the literal "null" is passed only for the log line.
            PlayReload(character, info.RangedWeapon != null ? ((WeaponComponent)info.RangedWeapon).Type : WeaponType.None, info.RangedWeapon != null ? ((WeaponComponent)info.RangedWeapon).TemplateId : "null");
        }

        public void PlayReload(global::Game.Tactical.View.ICharacter iCharacter, WeaponType weaponType, string weaponTemplateId = "null")
        {
            if (iCharacter == null) throw new ArgumentNullException("iCharacter");

            var character = (Character)iCharacter;
            Animations animation;
            // Melee, skill, throw and no-weapon reloads return with no sound, and each firearm
            // type maps to one reload event; an enum value not listed here throws.
            switch (weaponType)
            {
                case WeaponType.None:
                case WeaponType.Mele:
                case WeaponType.CharacterSkill:
                case WeaponType.Throw:
                    return;
                case WeaponType.Pistol:
                    animation = SoundData.GetAnimations(SoundAnimations.Animation_Reload_Glock.ToString());
                    break;
                case WeaponType.MachineGun:
                    animation = SoundData.GetAnimations(SoundAnimations.Animation_Reload_Machingun.ToString());
                    break;
                case WeaponType.ShotGun:
                    animation = SoundData.GetAnimations(SoundAnimations.Animation_Reload_Shotgun_Reload.ToString());
                    break;
                case WeaponType.SniperRifle:
                    animation = SoundData.GetAnimations(SoundAnimations.Animation_Reload_Sniper.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            SoundManager.Log.Info(string.Format("PlayReload for character: {0}, weapon: {1},  sound: {2}", character.Id, weaponTemplateId, animation.Id));
            PlayShot(animation, character.transform);
        }

        public void PlayStep(global::Game.Tactical.View.ICharacter iCharacter, bool isRun)
        {
            if (iCharacter == null) throw new ArgumentNullException("iCharacter");

            // isRun picks the running footstep event over the walking one.
            var animations = isRun ? SoundData.GetAnimations(SoundAnimations.Animation_FootstepsShotRun.ToString()) : SoundData.GetAnimations(SoundAnimations.Animation_FootstepsShot.ToString());

            SoundManager.Log.Info(string.Format("PlayStep for character: {0}, sound: {1}", iCharacter.Id, animations.Id));

            PlayShot(animations, iCharacter.transform);
        }

        public void PlayAnimation(IDynamicObject iDynamicObject, string soundName)
        {
            if (iDynamicObject == null) throw new ArgumentNullException("iDynamicObject");

            if (soundName == null) throw new ArgumentNullException("soundName");

            var animation = SoundData.GetAnimations(soundName);

            SoundManager.Log.Info(string.Format("PlayAnimation for character: {0}, sound: {1}", iDynamicObject.Id, animation.Id));

           
            // Characters play the sound on their own transform; other dynamic objects use the
            // three-argument PlayShot with their parent and their local position.
            if (iDynamicObject is ICharacter)
            {
                PlayShot(animation, iDynamicObject.transform);
            }
            else
            {
                PlayShot(animation, iDynamicObject.transform.parent, iDynamicObject.transform.localPosition);
            }
        }

        public void Play(SoundAnimations animation)
        {
            Play(animation.ToString());
        }

        public override void Play(string animationName)
        {
            var animation = SoundData.GetAnimations(animationName);
            // With no target object the event plays on the UI sound container, and this path logs
            // at warning level rather than info.
            SoundManager.Log.Warn(string.Format("PlayAnimation for character: NONE, sound: {0}", animation.Id));
            PlayShot(animation, SoundManager.UiSoundContainer);
        }
    }
}
