/*
 * Checks a signed-in client's language and sound settings. Switching language changes localized
 * strings and the saved choice, an unsupported code falls back to the system language, and the
 * sound button toggles the listener volume while the muted value reaches the server account. Each
 * test gets a fresh client from SignedIn. SavedVolume requests the account from the server and
 * waits until that request completes.
 */
using System;
using Assets.Scripts.Game.UI.Custom.Buttons;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Utils;
using Xunit;

namespace Game.Tests.Services
{
    public class SettingsTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public SettingsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TheChosenLanguageSwitchesTextsAndIsSavedForTheNextStart()
        {
            var client = SignedIn();
            // The strings object is taken once before both switches, so the assertions show that
            // it answers in whichever language is current at each call.
            var strings = client.Sgi.GameData.LocalizationStrings;

            client.Ui.SetCurrentLanguage(GameData.Languages.ru_RU, true);
            Assert.Equal("Банк", strings.ScreenTitleBank());
            Assert.Equal(GameData.Languages.ru_RU, LanguageHelper.GetSavedLanguage());

            client.Ui.SetCurrentLanguage(GameData.Languages.en_US, true);
            Assert.Equal("Bank", strings.ScreenTitleBank());
            Assert.Equal(GameData.Languages.en_US, LanguageHelper.GetSavedLanguage());
            // The English choice must also be written into the client's custom state.
            Assert.Equal(GameData.Languages.en_US, client.Ui.CustomState.GetString("Language"));
        }

        [Fact]
        public void AnUnsupportedLanguageFallsBackToTheSystemOne()
        {
            var client = SignedIn();

            client.Ui.SetCurrentLanguage("de-DE", true);

            // The expected value depends on the machine's system language, so the test holds on
            // either kind of system.
            var expected = LanguageHelper.IsRussianSystemLanguage() ? GameData.Languages.ru_RU : GameData.Languages.en_US;
            Assert.Equal(expected, client.Ui.currentLanguage);
            Assert.Equal(expected, LanguageHelper.GetSavedLanguage());
        }

        [Fact]
        public void TheSoundButtonMutesAndUnmutesAndTheServerKeepsTheVolume()
        {
            var client = SignedIn();
            // Sets a known default so the unmuted volume can be checked against 0.7.
            client.Ui.SoundManager.SetDefalutVolume(0.7f);
            var button = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UiSoundButton")).GetComponent<UiSoundButton>();
            Frames(1);

            button.onClick.Invoke();
            Assert.Equal(0f, AudioListener.volume);
            // The saved value is polled because it reaches the server account after the click.
            // Equals compares boxed values, so a missing value (null) never matches 0f.
            Client.Until(() => Equals(0f, SavedVolume(client)));

            button.onClick.Invoke();
            Assert.Equal(0.7f, AudioListener.volume);
            Assert.Equal(0.7f, client.Ui.CustomState.GetFloat("SoundVolume"));
        }

        [Fact]
        public void DuringTheTutorialTheSoundButtonIsDrawnAboveIt()
        {
            var client = SignedIn();
            client.Ui.UiTutorial.Init();
            try
            {
                var button = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UiSoundButton"));
                Frames(1);

                var canvas = button.GetComponent<Canvas>();
                Assert.True(canvas.overrideSorting);
                Assert.Equal(50, canvas.sortingOrder);
            }
            finally
            {
                client.Ui.UiTutorial.FinishTutorial();
            }
        }

        private static object SavedVolume(Client client)
        {
            var account = client.Sgi.PlayerApi.GetAccount();
            Client.Until(() => account.IsCompleted);
            object volume;
            // A missing key gives null. A stored value is converted to a float so it can compare
            // equal to a boxed 0f.
            return account.GetResult().Account.CustomState.TryGetValue("SoundVolume", out volume) ? (object)Convert.ToSingle(volume) : null;
        }

        private Client SignedIn()
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            return client;
        }
    }
}
