/*
 * Defines roulette bet data with an icon path, plus a tab that shows the bet's cost item, quantity
 * and icon and keeps a UiItemDataOwner on the same object set to the cost item.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Labels;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
	using Evrino.MadDogs.GameParameters;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiRouletteBetData : UiData
    {
        public RouletteBet Bet { get; set; }
        public string IconPath;
    }

    /// <summary>
    /// RequireComponent makes Unity add the UiItemDataOwner that OnDataUpdated fetches.
    /// </summary>
    [RequireComponent(typeof(UiItemDataOwner))]
    public class UiRouletteBetTab : UiTab
    {
        [SerializeField]
        private GameObject selectionGameObject;

        [SerializeField]
        private UiIconLabel iconLabel;

        [SerializeField]
        private Image Icon;

        public UiRouletteBetData ItemData
        {
            get { return (UiRouletteBetData)this.Data; }
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            
            this.selectionGameObject.SetActive(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            // Nothing is null-checked: Data, its Bet and the bet's Cost must all be set before
            // this runs.
            this.GetComponent<UiItemDataOwner>().ItemTemplate = this.ItemData.Bet.Cost.Item;
            this.iconLabel.Sprite = UiResourcesHelper.LoadFlatIcon(ItemData.Bet.Cost.Item.Id, false);
            Icon.sprite = UiResourcesHelper.Load<Sprite>(ItemData.IconPath);
            // The quantity is shown as plain text, so a cost of 250 displays "250".
            this.iconLabel.Text = ItemData.Bet.Cost.Quantity.ToString();

        }
    }
}
