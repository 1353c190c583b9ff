/*
 * Debug canvas that lists every currency and item template as a row whose buttons grant fixed
 * quantities through cheat commands. Initialize builds the full row list once. ShowRows then
 * filters it against the search field on each edit and pushes the matching rows into a pooled list
 * of UiCheatItem views. Each button's action runs AddItemCheatCommand through the game's command
 * processor.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.UI.Cheats;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands.Strategy.Cheats;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    [UiResource("Cheats/UiCheats")]
    public class UiCheats : UiCanvas
    {
        /// <summary>
        /// Quantities offered for each currency row, one button per amount.
        /// </summary>
        private static readonly int[] CurrencyAmounts = { 100, 1000, 10000 };

        /// <summary>
        /// Quantities offered for playcard, car, weapon, utility and modification rows.
        /// </summary>
        private static readonly int[] ItemAmounts = { 1, 10 };

        [SerializeField]
        private UiCheatItem cheatItem;

        [SerializeField]
        private InputField searchField;

        /// <summary>
        /// Every row built in Initialize stays here unfiltered, so a search can be widened again.
        /// </summary>
        private readonly List<UiCheatItemData> rows = new List<UiCheatItemData>();

        private UiPoolDataAccepter<UiCheatItem> rowsPool;

        public static void AddItemCheatCommand(IStrategyGameInstance strategyGameInstance, string itemTemplateId, int quantity)
        {
            strategyGameInstance.CommandProcessor.Execute(new AddItemCheatCommand { ItemTemplateId = itemTemplateId, Quantity = quantity });
        }

        public override void Initialize()
        {
            base.Initialize();
            // The pool is created before any rows are shown, because ShowRows writes into it.
            this.rowsPool = new UiPoolDataAccepter<UiCheatItem>(this.cheatItem, true);

            var items = this.GameData.Items;
            // Experience has no entry on Items, so its template is fetched by id alongside the
            // three currencies.
            foreach (var currency in new[] { items.Money, items.RealMoney, items.WeaponParts, this.GameData.GetItemTemplate(PlayerHelper.ExperienceItemId) })
            {
                this.AddRow(currency, CurrencyAmounts);
            }

            var templates = this.GameData.GetPlaycardTemplates().Cast<ItemBasedTemplate>()
                .Concat(this.GameData.GetCarTemplates().Cast<ItemBasedTemplate>())
                .Concat(this.GameData.GetWeaponTemplates().Cast<ItemBasedTemplate>())
                .Concat(this.GameData.GetUtilityItemTemplates().Cast<ItemBasedTemplate>())
                .Concat(this.GameData.GetWeaponModificationTemplates().Cast<ItemBasedTemplate>());
            foreach (var template in templates)
            {
                this.AddRow(template.Item, ItemAmounts);
            }

            // Subscribing keeps the list in step with later edits, and the direct call covers text
            // already in the field.
            this.searchField.onValueChanged.AddListener(this.ShowRows);
            this.ShowRows(this.searchField.text);
        }

        private void AddRow(ItemTemplate item, IEnumerable<int> amounts)
        {
            // The id is copied to a local so each button lambda captures this row's id, and each
            // lambda also captures its own amount.
            var itemTemplateId = item.Id;
            // Search text joins the id and the display name in lower case. Button ids join the id
            // and the amount, so "Money" with 100 gives "Money100".
            this.rows.Add(new UiCheatItemData
            {
                Id = itemTemplateId,
                Text = itemTemplateId,
                SearchText = (itemTemplateId + " " + item.DisplayName).ToLowerInvariant(),
                ButtonsData = amounts.Select(amount => new UiButtonData
                {
                    Id = itemTemplateId + amount,
                    Text = "+" + amount,
                    Action = () => AddItemCheatCommand(this.StrategyGameInstance, itemTemplateId, amount)
                }).ToArray()
            });
        }

        private void ShowRows(string search)
        {
            // A null search becomes empty and case is folded, so "  GUN " matches any search text
            // containing "gun".
            var text = (search ?? string.Empty).Trim().ToLowerInvariant();
            // Rows with IgnoreSearch stay visible under any filter, and an empty filter shows
            // every row.
            var shown = this.rows.Where(row => row.IgnoreSearch || text.Length == 0 || row.SearchText.Contains(text));
            this.rowsPool.SetData(shown.Cast<IUiData>());
        }
    }
}
