/*
 * Checks that the sound players take their clips from the bundles a client loads from a
 * ServerHost: a UI click sound, and a sniper shot and a shotgun reload played on a character. Each
 * test starts its own server in a using block, so the server is stopped when the test ends. Each
 * test then asserts that exactly one AudioSource exists and that its clip name contains the
 * expected bundle path.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Evrino.MadDogs.GameParameters;
using Game.Tactical.View;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class SoundTests : EngineTest
    {
        [Fact]
        public void AUiSoundPutsItsClipFromTheSoundBundlesOnASource()
        {
            using (var server = new ServerHost())
            {
                // Loading the bundles is the only thing the client is used for, so the Client
                // object is not kept.
                new Client(server.Address).LoadBundles();

                SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);

                var source = SoundManager.UiSoundContainer.GetComponentsInChildren<AudioSource>().Single();
                Assert.Contains("Sounds/Ui/Click", source.clip.name);
            }
        }

        [Fact]
        public void ASnipersShotPlaysTheSniperRifleShot()
        {
            using (var server = new ServerHost())
            {
                new Client(server.Address).LoadBundles();
                // The shot is played on the character itself, so the AudioSource is looked for
                // among the character's children.
                var sniper = Object.Instantiate(Resources.Load<GameObject>("Character")).GetComponent<Character>();

                SoundManager.GetPlayer<WeaponShotSoundPlayer>().Play(sniper, WeaponType.Sniper, true);

                Assert.Contains("Sounds/WeaponShots/WeaponShot_SniperRifle", sniper.GetComponentsInChildren<AudioSource>().Single().clip.name);
            }
        }

        [Fact]
        public void AShotgunsReloadPlaysTheReloadSound()
        {
            using (var server = new ServerHost())
            {
                new Client(server.Address).LoadBundles();
                var gunner = Object.Instantiate(Resources.Load<GameObject>("Character")).GetComponent<Character>();

                SoundManager.GetPlayer<AnimationSoundPlayer>().PlayReload(gunner, WeaponType.Shotgun);

                Assert.Contains("Sounds/Animations/Reload", gunner.GetComponentsInChildren<AudioSource>().Single().clip.name);
            }
        }
    }
}
