using System.Linq;
using Assets.Scripts.Game.Sound;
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
                new Client(server.Address).LoadBundles();

                SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);

                var source = SoundManager.UiSoundContainer.GetComponentsInChildren<AudioSource>().Single();
                Assert.Contains("Sounds/Ui/Click", source.clip.name);
            }
        }
    }
}
