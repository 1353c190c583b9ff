/*
 * Plain UI data holders: UiItemData carries an item template and its entity, and UiWeaponData adds
 * a weapon component and weapon template.
 */
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Items {
    public class UiWeaponData : UiItemData {
        public WeaponComponent WeaponComponent;
        public WeaponTemplate WeaponTemplate;
    }

    public class UiItemData : UiData
    {
        public ItemTemplate ItemTemplate;
        public Entity Entity;
    }
}
