/*
 * Loads UI sprites and materials from Resources, building each path from a fixed folder and an
 * enum name or id. Load is the single entry point: when an asset is missing it logs and returns
 * null instead of throwing. Flat icons map currency template ids to UiFlatIcon values, can swap in
 * colored variants, and fall back to the not-found sprite for unknown ids. The grayscale material
 * is loaded once and cached in a static field.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Custom.Tabs;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    public static class UiResourcesHelper
    {
        public const string IconNotFoundSource = "Icons/IconNotFound";

        private const string FlatIconsPath = "Icons/Flat/";

        private const string EquipmentTypeIconsPath = "Icons/EquipmentTypes/";

        private const string TabIconsPath = "Icons/Tabs/";

        private const string StatusEffectIconsPath = "Icons/StatusEffects/";

        private const string InformantCardsPath = "UiGraphics/Informant/Card_";

        private const string GrayscaleMaterialPath = "Materials/UiGrayscale";

        private static Material grayscaleMaterial;

        /// <summary>
        /// Loaded again through Load on each access.
        /// </summary>
        public static Sprite InvalidImage
        {
            get { return Load<Sprite>(IconNotFoundSource); }
        }

        public static T Load<T>(string path) where T : Object
        {
            // A missing asset is logged with its path and returns null, and every helper built on
            // Load passes that null on.
            var asset = Resources.Load<T>(path);
            if (asset == null)
            {
                Debug.LogError("UiResourcesHelper: resource not found: " + path);
                return null;
            }

            // A canvas prefab made in the editor always carries a Canvas and a GraphicRaycaster on
            // its root, and UiCanvas/UiCanvasHelper read both from it. The engine stand-in's blank
            // prefab only has what the script's fields and attributes name, so they are added here.
            var gameObject = asset as GameObject;
            if (gameObject != null && gameObject.GetComponent<UiCanvas>() != null && gameObject.GetComponent<UnityEngine.Canvas>() == null)
            {
                gameObject.AddComponent<UnityEngine.Canvas>();
                if (gameObject.GetComponent<GraphicRaycaster>() == null)
                {
                    gameObject.AddComponent<GraphicRaycaster>();
                }
            }

            return asset;
        }

        public static UiFlatIcon GetFlatIcon(string itemTemplateId)
        {
            // RealMoney maps to Gold; any other id, including null, gives None.
            switch (itemTemplateId)
            {
                case "Money":
                    return UiFlatIcon.Money;
                case "RealMoney":
                    return UiFlatIcon.Gold;
                case "WeaponParts":
                    return UiFlatIcon.WeaponParts;
                default:
                    return UiFlatIcon.None;
            }
        }

        public static Sprite LoadFlatIcon(UiFlatIcon icon)
        {
            // None never reaches Resources and always gives the not-found sprite; Money loads
            // "Icons/Flat/Money".
            return icon == UiFlatIcon.None ? InvalidImage : Load<Sprite>(FlatIconsPath + icon);
        }

        public static Sprite LoadFlatIcon(string itemTemplateId, bool colored = true)
        {
            var icon = GetFlatIcon(itemTemplateId);
            // With colored set, "RealMoney" becomes GoldColor and loads "Icons/Flat/GoldColor";
            // None is left as it is.
            if (colored)
            {
                switch (icon)
                {
                    case UiFlatIcon.Money:
                        icon = UiFlatIcon.MoneyColor;
                        break;
                    case UiFlatIcon.Gold:
                        icon = UiFlatIcon.GoldColor;
                        break;
                    case UiFlatIcon.WeaponParts:
                        icon = UiFlatIcon.WeaponPartsColor;
                        break;
                }
            }

            return LoadFlatIcon(icon);
        }

        public static string GetUiEquipmentTypeIcon(this UiEquipmentType type)
        {
            // The enum name forms the path, so Pistol gives "Icons/EquipmentTypes/Pistol".
            return EquipmentTypeIconsPath + type;
        }

        public static Sprite LoadUiEquipmentTypeIcon(UiEquipmentType type)
        {
            return Load<Sprite>(GetUiEquipmentTypeIcon(type));
        }

        public static Sprite LoadUiTabIcon(UiTabIconType type)
        {
            return Load<Sprite>(TabIconsPath + type);
        }

        public static Sprite LoadStatusEffectIcon(EffectStatus status)
        {
            return Load<Sprite>(StatusEffectIconsPath + status);
        }

        public static Sprite LoadInformantCardSprite(int index)
        {
            // Index 2 loads "UiGraphics/Informant/Card_2".
            return Load<Sprite>(InformantCardsPath + index);
        }

        public static Material GetUiGrayscaleMaterial()
        {
            // A failed load leaves the field null, so the next call tries again.
            if (grayscaleMaterial == null)
            {
                grayscaleMaterial = Load<Material>(GrayscaleMaterialPath);
            }

            return grayscaleMaterial;
        }
    }
}
