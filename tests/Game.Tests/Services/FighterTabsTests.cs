using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common.Tabs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    // The gang and the fighter picker list the fighters outside the squad under one tab per weapon kind; the tutorial
    // enemies, kept out by their visibility, are never counted.
    public class FighterTabsTests : EngineTest, IClassFixture<ServerHost>
    {
        private static readonly Dictionary<WeaponType, string> Counts = new Dictionary<WeaponType, string>
        {
            { WeaponType.Club, "1" }, { WeaponType.Knife, "0" }, { WeaponType.Pistol, "0" },
            { WeaponType.MachineGun, "1" }, { WeaponType.Shotgun, "0" }, { WeaponType.Sniper, "1" }
        };

        private readonly ServerHost server;

        public FighterTabsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TheGangCountsItsFightersByKind()
        {
            var client = this.SignInWithFighters();

            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiGang);
            Frames(1);

            Assert.Equal(Counts, Tabs());
        }

        [Fact]
        public void TheFighterPickerCountsTheFreeFightersByKind()
        {
            var client = this.SignInWithFighters();

            client.Ui.UiCanvasManager.GetOrCreatePopup<UiInformantPlaycardChoise>().SetSelectedCards(new Entity[0]);
            Frames(1);

            Assert.Equal(Counts, Tabs());
        }

        private Client SignInWithFighters()
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            foreach (var fighter in new[] { "Bane", "Bola", "PlaycardPhilAnarchist", "TutorBane" })
                UiCheats.AddItemCheatCommand(client.Sgi, fighter, 1);
            return client;
        }

        private static Dictionary<WeaponType, string> Tabs()
        {
            return UnityEngine.Object.FindObjectsOfType<UiWeaponSpecializationTab>().Where(t => t.gameObject.activeInHierarchy)
                .Select(t => (UiWeaponSpecializationTabData)t.Data)
                .ToDictionary(d => (WeaponType)Enum.Parse(typeof(WeaponType), d.Id), d => d.Count);
        }
    }
}
