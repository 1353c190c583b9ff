/*
 * Checks GameData as built from a JSON stream. References in the shipped file resolve to the same
 * template objects the lookups return. The language can be switched, and unknown ids and keys are
 * handled. Data with a duplicated playcard or without English texts is refused with
 * InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evrino.MadDogs.GameParameters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameParameters
{
    using Data = Evrino.MadDogs.GameParameters.GameData;

    public class GameDataTests
    {
        /// <summary>
        /// The shipped data file from streaming assets, read fresh by every Load.
        /// </summary>
        private static readonly string ShippedFile = Path.Combine(Application.streamingAssetsPath, "gamedata.json");

        private static Data Load(string json = null)
        {
            // With no JSON the shipped file is read; otherwise the string's UTF-8 bytes are. The
            // stream is disposed once the constructor returns, so GameData must read everything
            // while being built.
            using (var stream = json == null ? (Stream)File.OpenRead(ShippedFile) : new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return new Data(stream);
        }

        [Fact]
        public void ShippedGameDataLinksWhatTheBattlesUse()
        {
            var data = Load();

            Assert.Contains(Data.Languages.en_US, data.SupportedLanguages);
            Assert.Contains(Data.Languages.ru_RU, data.SupportedLanguages);
            foreach (var mission in data.GetMissionTemplates())
            {
                Assert.NotNull(mission.Map);
                // Assert.Same checks identity: an enemy's playcard is the very object
                // GetPlaycardTemplate returns, not a copy.
                Assert.All(mission.Enemies, e => Assert.Same(e.Enemy.Playcard, data.GetPlaycardTemplate(e.Enemy.Playcard.Id)));
            }
            foreach (var id in new[] { "Tutorial_Battle_1", "Tutorial_Battle_2", "Tutorial_Battle_3", "Tutorial_Battle_4", "Tutorial_Battle_5" })
                Assert.Equal(id, data.GetMissionTemplate(id).Id);
            foreach (var id in new[] { "Barger", "Alf", "Bane", "TutorFudoHarada", "TutorBola", "TutorBane", "TutorBarger" })
                Assert.All(data.GetPlaycardTemplate(id).Abilities, a => Assert.Same(a, data.GetAbilityTemplate(a.Id)));
            Assert.Same(data.BattleSettings.DefaultPistolWeapon, data.GetWeaponTemplate(data.BattleSettings.DefaultPistolWeapon.Id));
            Assert.NotEmpty(data.GetAdviceStrings());
        }

        [Fact]
        public void SetLanguageSwitchesTextsAndRefusesUnknownLanguages()
        {
            var data = Load();
            // Before any SetLanguage call, the typed accessor and the key lookup give the same
            // text.
            Assert.Equal(data.GetLocalizationString("BattlePrepareSearchButton").Text, data.LocalizationStrings.BattlePrepareSearchButton());

            data.SetLanguage(Data.Languages.en_US);
            var english = data.LocalizationStrings.BattleEnemyTurn();
            data.SetLanguage(Data.Languages.ru_RU);
            var russian = data.LocalizationStrings.BattleEnemyTurn();

            Assert.NotEqual(english, russian);
            // An unknown language and null both throw, and the last assert shows that a refused
            // call keeps Russian in force.
            Assert.Throws<ArgumentOutOfRangeException>(() => data.SetLanguage("de-DE"));
            Assert.Throws<ArgumentOutOfRangeException>(() => data.SetLanguage(null));
            Assert.Equal(russian, data.LocalizationStrings.BattleEnemyTurn());
        }

        [Fact]
        public void UnknownIdsAreRefusedAndMissingKeysShowTheKey()
        {
            var data = Load();

            Assert.Throws<KeyNotFoundException>(() => data.GetPlaycardTemplate("NoSuchPlaycard"));
            // A null id gives KeyNotFoundException too, not ArgumentNullException.
            Assert.Throws<KeyNotFoundException>(() => data.GetMissionTemplate(null));
            Assert.Throws<KeyNotFoundException>(() => data.GetAbilityTemplate("NoSuchAbility"));
            // Weapons are probed with HasWeaponTemplate, which answers false rather than throwing.
            Assert.False(data.HasWeaponTemplate("NoSuchWeapon"));

            Assert.False(data.HasLocalizationString("NoSuchKey"));
            // A missing localization key does not throw; its text is the key itself, while a known
            // key gives other text.
            Assert.Equal("NoSuchKey", data.GetLocalizationString("NoSuchKey").Text);
            Assert.True(data.HasLocalizationString("BattleEnemyTurn"));
            Assert.NotEqual("BattleEnemyTurn", data.GetLocalizationString("BattleEnemyTurn").Text);
        }

        [Fact]
        public void DamagedGameDataIsRefused()
        {
            var root = JObject.Parse(File.ReadAllText(ShippedFile));
            var playcards = (JArray)root["Playcards"];
            // An exact copy of the first playcard is appended, so its entry appears twice.
            playcards.Add(playcards[0].DeepClone());
            Assert.Throws<InvalidDataException>(() => Load(root.ToString()));

            // The file is parsed again so this case has only the missing English table, not the
            // duplicate as well.
            root = JObject.Parse(File.ReadAllText(ShippedFile));
            ((JObject)root["Localization"]).Remove(Data.Languages.en_US);
            Assert.Throws<InvalidDataException>(() => Load(root.ToString()));
        }
    }
}
