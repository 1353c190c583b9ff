/*
 * Checks the icon sets of item, car and playcard templates and turns them into resource paths or
 * loaded assets, falling back to placeholder resources when data is missing. Each IsIconValid
 * overload logs every missing piece with Debug.LogError and returns false instead of throwing. The
 * shop lot methods prefer the lot's ItemIconOverride over the item's own icon set, and the generic
 * getters load whatever path they resolve through UiResourcesHelper. The playcard loaders add a
 * second fallback when the loaded sprite is named InvalidImage.
 */
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Helpers
{
    public static class UiIconHelper
    {
        /// <summary>
        /// Returns true only when the item, its IconSet, and both the Small and Big icons are all
        /// non-null.
        /// </summary>
        public static bool IsIconValid(ItemTemplate item)
        {
            if (item == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>item is null</color>");
                return false;
            }
            
            if (item.IconSet == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>item.IconSet is null</color> templateId:" + item.Id + " itemType: "  + item.Type);
                return false;
            }

            // Each size is checked separately inside this block, so a single call logs every
            // missing size rather than only the first one.
            if (item.IconSet.Small == null || item.IconSet.Big == null)
            {
                if (item.IconSet.Small == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>item.IconSet.Small is null</color>" +  " templateId:" + item.Id + " itemType: " + item.Type);
                }

                if (item.IconSet.Big == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>item.IconSet.Big is null</color>"+  " templateId:" + item.Id + " itemType: " + item.Type);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires all four views to be present: front and back, each in small and big sizes. The
        /// log messages read car.Item.Type, so car.Item must be non-null whenever this check fails
        /// past the null-car test.
        /// </summary>
        public static bool IsIconValid(CarTemplate car)
        {
            if (car == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car is null</color>");
                return false;
            }

            if (car.IconSet == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet is null</color> templateId:" + car.Id + " itemType: "  + car.Item.Type);
                return false;
            }

            if (car.IconSet.FrontSmall == null ||
                car.IconSet.FrontBig == null ||
                car.IconSet.BackSmall == null ||
                car.IconSet.BackBig == null)
            {
                if (car.IconSet.FrontSmall == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet.FrontSmall is null</color> templateId:" + car.Id + " itemType: " + car.Item.Type);
                }

                if (car.IconSet.FrontBig == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet.FrontBig is null</color> templateId:" + car.Id + " itemType: " + car.Item.Type);
                }

                if (car.IconSet.BackSmall == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet.BackSmall is null</color> templateId:" + car.Id + " itemType: " + car.Item.Type);
                }

                if (car.IconSet.BackBig == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet.BackBig is null</color> templateId:" + car.Id + " itemType: " + car.Item.Type);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires the Small, Medium and Big icons. As with cars, the failure logs read
        /// playcard.Item.Type.
        /// </summary>
        public static bool IsIconValid(PlaycardTemplate playcard)
        {
            if (playcard == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car is null</color>");
                return false;
            }

            if (playcard.IconSet == null)
            {
                Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>car.IconSet is null</color> templateId:" + playcard.Id + " itemType: " + playcard.Item.Type);
                return false;
            }

            if (playcard.IconSet.Small == null ||
                playcard.IconSet.Medium == null ||
                playcard.IconSet.Big == null)
            {
                if (playcard.IconSet.Small == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>playcard.IconSet.Small is null</color> templateId:" + playcard.Id + " itemType: " + playcard.Item.Type);
                }

                if (playcard.IconSet.Medium == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>playcard.IconSet.Medium is null</color> templateId:" + playcard.Id + " itemType: " + playcard.Item.Type);
                }

                if (playcard.IconSet.Big == null)
                {
                    Debug.LogError("UiIconHelper.IsIconValid has error: <color=brown>playcard.IconSet.Big is null</color> templateId:" + playcard.Id + " itemType: " + playcard.Item.Type);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the path in this order: a null lot gives the not-found path. With no override,
        /// the path is the item's small icon if the item's icons are valid, and the not-found path
        /// otherwise. With an override, the path is the override's Small id, or the not-found path
        /// if Small is null.
        /// </summary>
        public static string GetSmallIconPath(ShopLot shopLot)
        {
            if (shopLot == null)
            {
                Debug.LogError("UiIconHelper.GetSmallIconPath has error: <color=brown>shopLot is null</color>");
                return UiResourcesHelper.IconNotFoundSource;
            }

            if (shopLot.ItemIconOverride == null)
            {
                // Item validity also requires a Big icon, so an item that has a Small icon but no
                // Big one still falls back to the not-found path here.
                if (IsIconValid(shopLot.Item))
                {
                    return shopLot.Item.IconSet.Small.Id;
                }

                return UiResourcesHelper.IconNotFoundSource;
            }

            // Only Small is checked on the override. A missing Big on the override does not affect
            // the small path.
            if (shopLot.ItemIconOverride.Small == null)
            {
               Debug.LogError("UiIconHelper.GetSmallIconPath has error: <color=brown>shopLot.ItemIconOverride.Small is null</color>" + " templateId:" + shopLot.Id);
                return UiResourcesHelper.IconNotFoundSource;
            }

            return shopLot.ItemIconOverride.Small.Id;
        }

        /// <summary>
        /// If either size is missing, the not-found resource is loaded as T instead of the item's
        /// icon.
        /// </summary>
        public static T GetSmallIcon<T>(ItemTemplate item) where T : Object
        {
            if (IsIconValid(item))
            {
                return UiResourcesHelper.Load<T>(item.IconSet.Small.Id);
            }

            return UiResourcesHelper.Load<T>(UiResourcesHelper.IconNotFoundSource);
        }

        public static T GetBigIcon<T>(ItemTemplate item) where T : Object
        {
            if (IsIconValid(item))
            {
                return UiResourcesHelper.Load<T>(item.IconSet.Big.Id);
            }

            return UiResourcesHelper.Load<T>(UiResourcesHelper.IconNotFoundSource);
        }

        /// <summary>
        /// An extension form that follows the same resolution as GetSmallIconPath and then loads
        /// the result as T.
        /// </summary>
        public static T GetSmallIcon<T>(this ShopLot shopLot) where T : Object
        {
            return UiResourcesHelper.Load<T>(GetSmallIconPath(shopLot));
        }

        /// <summary>
        /// Mirrors GetSmallIconPath, but uses the Big icons. An override with Big set and Small
        /// missing still resolves here.
        /// </summary>
        public static string GetBigIconPath(ShopLot shopLot)
        {
            if (shopLot == null)
            {
                Debug.LogError("UiIconHelper.GetBigIconPath has error: <color=brown>shopLot is null</color>");
                return UiResourcesHelper.IconNotFoundSource;
            }

            if (shopLot.ItemIconOverride == null)
            {
                if (IsIconValid(shopLot.Item))
                {
                    return shopLot.Item.IconSet.Big.Id;
                }

                return UiResourcesHelper.IconNotFoundSource;
            }

            if (shopLot.ItemIconOverride.Big == null)
            {
                Debug.LogError("UiIconHelper.GetBigIconPath has error: <color=brown>shopLot.ItemIconOverride.Big is null</color>" + " templateId:" + shopLot.Id);
                return UiResourcesHelper.IconNotFoundSource;
            }

            return shopLot.ItemIconOverride.Big.Id;
        }

        public static T GetBigIcon<T>(this ShopLot shopLot) where T : Object
        {
            return UiResourcesHelper.Load<T>(GetBigIconPath(shopLot));
        }

        /// <summary>
        /// There are two fallbacks to the Unknown_small placeholder: a template whose icon set
        /// fails validation, and a loaded sprite whose name is InvalidImage.
        /// </summary>
        public static Sprite LoadSmallIcon(this PlaycardTemplate playcard)
        {
            if (IsIconValid(playcard))
            {
                var icon = UiResourcesHelper.Load<Sprite>(playcard.IconSet.Small.Id);
                if (icon.name == "InvalidImage")
                    return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_small");
                return icon;
            }

            return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_small");
        }

        /// <summary>
        /// Same two-step fallback as LoadSmallIcon, using the Medium icon and the Unknown_medium
        /// placeholder.
        /// </summary>
        public static Sprite LoadMediumIcon(this PlaycardTemplate playcard)
        {
            if (IsIconValid(playcard))
            {
                var icon = UiResourcesHelper.Load<Sprite>(playcard.IconSet.Medium.Id);
                if (icon.name == "InvalidImage")
                    return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_medium");
                return icon;
            }

            return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_medium");
        }

        /// <summary>
        /// Same two-step fallback as LoadSmallIcon, using the Big icon and the Unknown_big
        /// placeholder.
        /// </summary>
        public static Sprite LoadBigIcon(this PlaycardTemplate playcard)
        {
            if (IsIconValid(playcard))
            {
                var icon = UiResourcesHelper.Load<Sprite>(playcard.IconSet.Big.Id);
                if (icon.name == "InvalidImage")
                    return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_big");
                return icon;
            }

            return UiResourcesHelper.Load<Sprite>("Icons/Playcards/Unknown_big");
        }

        /// <summary>
        /// The sprite is loaded again on every access and is not cached here.
        /// </summary>
        public static Sprite TransparentSprite
        {
            get
            {
                return (UiResourcesHelper.Load<Sprite>("UiGraphics/Transparent"));
            }
        }

        /// <summary>
        /// The icon's Id is passed straight to the resource loader as the sprite path.
        /// </summary>
        public static Sprite Load(this Icon icon)
        {
            return UiResourcesHelper.Load<Sprite>(icon.Id);
        }

        public static Sprite ClanIcon(string clanPicture)
        {
            return TransparentSprite;
        }
    }
}
