/*
 * Loads the small content-type icons, such as money, gold, weapons, playcards, talents, weapon
 * parts and cars, as sprites through UiResourcesHelper. Each icon method joins ContentPath with a
 * fixed asset name. LoadIcon picks one of these methods from a case drop type.
 */
using System;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Helpers
{
    public static class UiContentIcons
    {
        /// <summary>
        /// This is a mutable public static, so changing it redirects every later icon load in this
        /// class.
        /// </summary>
        public static string ContentPath = "Icons/Items/";

        public static Sprite LoadMoneyIcon()
        {
            // For example, with the default folder this loads
            // "Icons/Items/Dollars_content_icon_small".
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Dollars_content_icon_small");
        }

        public static Sprite LoadGoldIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Gold_small");
        }

        public static Sprite LoadWeaponsIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Gun_content_icon_small");
        }

        public static Sprite LoadPlaycardsIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Playcards_content_icon_small");
        }

        public static Sprite LoadTalentsIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Talent_content_icon_small");
        }

        public static Sprite LoadWeaponPartsIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "WeaponParts_content_icon_small");
        }

        public static Sprite LoadCarIcon()
        {
            return UiResourcesHelper.Load<Sprite>(ContentPath + "Cars_content_icon_small");
        }

        /// <summary>
        /// Each drop type maps to one icon: RealMoney gives the dollar icon and VirtualMoney gives
        /// the gold icon, and the remaining types map to the icon named after them.
        /// </summary>
        public static Sprite LoadIcon(CaseDropType dropType)
        {
            switch (dropType)
            {
                case CaseDropType.Playcard:
                    {
                        return LoadPlaycardsIcon();
                    }
                case CaseDropType.Weapon:
                    {
                        return LoadWeaponsIcon();
                    }
                case CaseDropType.Car:
                    {
                        return LoadCarIcon();
                    }
                case CaseDropType.WeaponPart:
                    {
                        return LoadWeaponPartsIcon();
                    }
                case CaseDropType.RealMoney:
                    {
                        return LoadMoneyIcon();
                    }
                case CaseDropType.VirtualMoney:
                    {
                        return LoadGoldIcon();
                    }
                case CaseDropType.Talent:
                    {
                        return LoadTalentsIcon();
                    }
            }

            // Any drop type value without a case above reaches this throw, and the value is
            // included in the exception.
            throw new System.ArgumentOutOfRangeException("dropType", dropType, null);
        }
    }
}
