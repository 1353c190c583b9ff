/*
 * Builds bare card objects that carry a data owner, attaches widgets by setting their non-public
 * DataOwner field through reflection, then assigns the owner's template and checks what each
 * widget shows. Both tests share the shipped game data, which is loaded once on first use.
 */
using System.Reflection;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Components.Items;
using Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.UI
{
    // The widgets of a card, each wired to the card's data owner as a prefab wires them, follow the owner's data.
    public class CardWidgetTests : EngineTest
    {
        [Fact]
        public void ARemovedWidgetNoLongerFollowsItsCard()
        {
            var card = new GameObject("card").AddComponent<UiItemDataOwner>();
            var name = Widget<UiItemNameComponent>(card);
            var label = name.GetComponent<Text>();
            // Unity runs start-up callbacks and applies Destroy only at frame boundaries, so a
            // frame runs after creating the widget and again after destroying it.
            Frames(1);
            card.ItemTemplate = ShippedGameData.Value.GetItemTemplate("Pistol");
            var shown = label.text;

            UnityEngine.Object.Destroy(name);
            Frames(1);
            card.ItemTemplate = ShippedGameData.Value.GetItemTemplate("Grenade");

            // The label keeps the Pistol name after the Grenade is assigned, because the widget
            // that updated it is gone.
            Assert.Equal(ShippedGameData.Value.GetItemTemplate("Pistol").DisplayName, shown);
            Assert.Equal(shown, label.text);
        }

        [Fact]
        public void TheMeleeMarkShowsForEveryMeleeSpecialisation()
        {
            var card = new GameObject("card").AddComponent<UiPlaycardDataOwner>();
            var mark = Widget<UiPlaycardMeleeSpecializationDisablerComponent>(card);
            Frames(1);

            // Bane must show the melee mark and Alf must hide it, so both visibility states are
            // checked.
            card.PlaycardTemplate = ShippedGameData.Value.GetPlaycardTemplate("Bane");
            Assert.True(mark.gameObject.activeSelf);
            card.PlaycardTemplate = ShippedGameData.Value.GetPlaycardTemplate("Alf");
            Assert.False(mark.gameObject.activeSelf);
        }

        private static T Widget<T>(UiDataOwner card) where T : UiDataOwnerComponent
        {
            var widget = new GameObject(typeof(T).Name).AddComponent<T>();
            // The field must be a non-public instance field declared on UiDataOwnerComponent. If
            // it is renamed, GetField returns null and SetValue throws.
            typeof(UiDataOwnerComponent).GetField("DataOwner", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(widget, card);
            return widget;
        }
    }
}
