/*
 * Drives a signed-in client through gang, armory, garage, talent and battle-prepare screens with
 * typed click and drag commands, then reads the resulting state back from the client's strategy
 * item store. Each test first calls Open or SignIn, which makes a new client against the shared
 * ServerHost, skips the tutorial, grants items through the cheat command and runs frames so the
 * screen builds. Click issues one click per path and runs five frames after each. Playcard, Id and
 * Count then read the same item store the UI changed.
 */
using System.Linq;
using System.Threading;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Components.Weapons;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    // The squad, sheet, arsenal, garage, talent and loadout jobs that run through what the views put on the cards,
    // clicked and dragged as a player does.
    public class CardViewJobsTests : EngineTest, IClassFixture<ServerHost>
    {
        /// <summary>
        /// xUnit creates one ServerHost for the whole class and passes it to every test instance;
        /// only its Address is used, so each new Client points at the same host.
        /// </summary>
        private readonly ServerHost server;

        public CardViewJobsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void AGangFighterDroppedOnASquadFighterTakesItsPlace()
        {
            var client = this.Open(UiScreen.UiGang, "PlaycardPhilAnarchist", 1);

            // The path syntax after the verb is resolved by TypedInput. The ten frames after the
            // drop let it complete before the squad fields are read.
            TypedInput.Execute("drag gangPlaycardDataOwner#2/UiGangPlaycardDragComponent squadPlaycardDataOwner#2");
            Frames(10);

            Assert.Equal(1, Playcard(client, "PlaycardPhilAnarchist").SquadOrdinalNumber);
            Assert.Equal(0, Playcard(client, "Barger").SquadId);
        }

        [Fact]
        public void TheSheetLevelsAFighterUpAndItsWeaponManagementEquipsAWeapon()
        {
            var client = this.Open(UiScreen.UiGang, "Alf", 2);

            // The paths are clicked strictly in this order, with frames between them, because the
            // later paths name elements that the earlier clicks bring up.
            Click("squadPlaycardDataOwner#3/UiPlaycardInfoButtonComponent", "UiPlaycardLevelUpButtonComponent", "rangedWeaponButton",
                "weaponTab#2", "UiItemEquipButton");

            Assert.Equal(2, Playcard(client, "Alf").Level);
            Assert.Equal(Id(client, "Pistol"), Playcard(client, "Alf").RangeWeaponItemId);
        }

        [Fact]
        public void AWeaponsInfoUpgradesItAndAnothersInfoSellsIt()
        {
            var client = this.Open(UiScreen.UiArmory, "Pistol", 1, "Experience", 100);

            Click("iconTab#4", "itemDataOwner/UiItemDisablerComponent/UiItemInfoButtonComponent", "UiWeaponUpgradeButton",
                "weaponUpgradeContainer/TextButton(Clone)", "continueButton");
            // Checks the level shown by the open item info right after the upgrade, before
            // backButton leaves this view.
            Assert.Equal("2", UnityEngine.Object.FindObjectOfType<UiItemInfo>().GetComponentInChildren<UiWeaponLevelComponent>().GetComponent<UiLabel>().Text);
            // The sell goes through the second card, not the upgraded one, so the upgraded Pistol
            // keeps its level. The account starts with one Pistol and one more is granted, which
            // makes two (the popup test below expects the same), so selling one leaves one.
            Click("backButton", "itemDataOwner#2/UiItemDisablerComponent/UiItemInfoButtonComponent", "UiItemSellButton",
                "buttonsContainer/TextButton(Clone)");

            Assert.Equal(2, client.Sgi.GameWorld.Strategy.Items.GetWeapon(Id(client, "Pistol")).Level);
            Assert.Equal(1, Count(client, "Pistol"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<UiItemInfo>());
        }

        [Fact]
        public void ClosingAllPopupsClosesTheSellConfirmWithoutSelling()
        {
            var client = this.Open(UiScreen.UiArmory, "Pistol", 1);

            // Stops at the sell confirm without answering it.
            Click("iconTab#4", "itemDataOwner/UiItemDisablerComponent/UiItemInfoButtonComponent", "UiItemSellButton");
            // The test requires a true result while the confirm is open.
            Assert.True(client.Ui.UiCanvasManager.TryDestroyAllPopups());
            // Unity applies Destroy at the end of a frame, so frames run before the canvas is
            // looked up.
            Frames(2);

            Assert.Null(client.Ui.UiCanvasManager.FindCanvas<UiConfirm>());
            Assert.Equal(2, Count(client, "Pistol"));
        }

        [Fact]
        public void AModificationIsFittedFromAWeaponsInfoAndTakenOffForItsPrice()
        {
            var client = this.Open(UiScreen.UiArmory, "ModScope", 1, "Experience", 350);
            // The balance is read after sign-in and the grants, so the later comparison isolates
            // what removing the modification costs, whatever the starting balance.
            var money = Count(client, "Money");

            Click("iconTab#4", "itemDataOwner/UiItemDisablerComponent/UiItemInfoButtonComponent", "UiModificationSlotComponent",
                "uiWeaponModification/AddButtonPanel/AddButton", "setButton");
            // The weapon component is fetched once and checked again after removal, so the test
            // relies on that same object being updated in place.
            var pistol = client.Sgi.GameWorld.Strategy.Items.GetWeapon(Id(client, "Pistol"));
            Assert.Equal(new[] { "ModScope" }, pistol.WeaponModificationTemplateIds);
            Assert.Equal(0, Count(client, "ModScope"));

            Click("ForgoButtonComponent", "buttonsContainer/BuyButton(Clone)");

            Assert.Empty(pistol.WeaponModificationTemplateIds);
            Assert.Equal(1, Count(client, "ModScope"));
            Assert.Equal(money - 200, Count(client, "Money"));
        }

        [Fact]
        public void AnotherCarBecomesTheSquadCar()
        {
            var client = this.Open(UiScreen.UiGarage, "CarMuscle", 1);

            Click("carTab#2", "UiCarSetToSquadButton");

            Assert.True(client.Sgi.GameWorld.Strategy.Items.GetCar(Id(client, "CarMuscle")).IsInSquad);
        }

        [Fact]
        public void ATalentStartsTrainingAndIsBoostedToTheEnd()
        {
            var client = this.SignIn("TalentToughness", 1);
            // Set before the redirect so the talents screen opens for Alf. Single fails the test
            // unless exactly one Alf entity exists.
            UiTalents.playCardEntity = client.Sgi.GameWorld.Strategy.Items.List("Alf").Single();
            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiTalents);
            Frames(2);

            Click("uiPlaycardTalent/AddButtonPanel/AddButton", "UiTalentLearnButtonComponent", "closeButton");
            Thread.Sleep(1100);  // the boost button prices itself once a second
            Frames(1);
            Click("UiBoostButtonComponent");

            // Single requires exactly one talent-training process. Finish is checked against the
            // world's current time, so the boost alone must have completed it.
            var training = client.Sgi.GameWorld.Strategy.Processes.List(ProcessType.TalentTraining).Single().GetComponent<ProcessComponent>();
            Assert.True(training.IsFinished(client.Sgi.GameWorld.Time));
        }

        [Fact]
        public void AUtilityItemDroppedOnAFighterGoesIntoTheLoadout()
        {
            var client = this.Open(UiScreen.UiBattlePrepare);

            // No frames run after the drop, so the loadout is expected to change within the
            // Execute call itself.
            TypedInput.Execute("drag itemDataOwner/UiUtilityItemDragComponent playcardDataOwner#2");

            Assert.Equal("Grenade", client.Sgi.GameWorld.Strategy.Items.GetItem(Playcard(client, "Alf").UtilityItemId).TemplateId);
        }

        private Client Open(UiScreen screen, params object[] items)
        {
            var client = this.SignIn(items);
            client.Ui.UiScreenManager.RedirectTo(screen);
            Frames(2);
            return client;
        }

        // A player past the tutorial (skipped, as in the player), given the items named with their quantities.
        private Client SignIn(params object[] items)
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            client.Ui.UiTutorial.FinishTutorial();
            // Items are read in pairs of template name and quantity; for example ("Pistol", 1,
            // "Experience", 100) makes two grants. A pair in the wrong order fails the cast, and
            // an odd count runs past the end of the array.
            for (var i = 0; i < items.Length; i += 2)
                UiCheats.AddItemCheatCommand(client.Sgi, (string)items[i], (int)items[i + 1]);
            Frames(2);
            return client;
        }

        private static void Click(params string[] paths)
        {
            foreach (var path in paths)
            {
                TypedInput.Execute("click " + path);
                // Five frames per click give each step's effects time to settle before the next
                // path is looked up.
                Frames(5);
            }
        }

        private static PlaycardComponent Playcard(Client client, string templateId)
        {
            return client.Sgi.GameWorld.Strategy.Items.GetPlaycard(Id(client, templateId));
        }

        private static int Id(Client client, string itemTemplateId)
        {
            var items = client.Sgi.GameWorld.Strategy.Items;
            // First throws when the template is not held. When several copies exist, such as two
            // Pistols, the first listed one is chosen.
            return items.GetItem(items.List(itemTemplateId).First()).Id;
        }

        private static int Count(Client client, string itemTemplateId)
        {
            // The total quantity of the template across all entities, not one entity's count.
            return client.Sgi.GameWorld.Strategy.Items.GetQuantity(itemTemplateId);
        }
    }
}
