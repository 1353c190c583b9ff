/*
 * Shared UI color palette, with each color parsed once from a hex string when the class is first
 * touched. Several entries hold the same value under separate names.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using UnityEngine;

    public static class UiColor
    {
        /// <summary>
        /// Fully transparent, with every channel zero.
        /// </summary>
        public static readonly Color Transparent = new Color(0f, 0f, 0f, 0f);
        /// <summary>
        /// Black at half opacity, which UiPriceComponentStyle uses for a price's wrong state.
        /// </summary>
        public static readonly Color TransparencyBlack = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// A malformed string here would make GetColorByHexCode throw during type initialization,
        /// so every entry must have six or eight hex digits.
        /// </summary>
        public static readonly Color MoneyColor = "2ea555".GetColorByHexCode();
        public static readonly Color GoldColor = "e7b711".GetColorByHexCode();
        public static readonly Color BuyButtonMoneyBackColor = "2e6ea5".GetColorByHexCode();
        public static readonly Color RedButtonBackColor = "d80e1e".GetColorByHexCode();
        public static readonly Color ButtonsBack = "524e49".GetColorByHexCode();
        public static readonly Color HitPointsColor = "e03a2f".GetColorByHexCode();
        public static readonly Color DamageColor = "e03a2f".GetColorByHexCode();
        public static readonly Color HealColor = "56a934".GetColorByHexCode();
        public static readonly Color ActionPoints = "fec62a".GetColorByHexCode();
        public static readonly Color ActionPointsDisabledBack = "18130c".GetColorByHexCode();
        public static readonly Color ActionPointsDisabledText = "6e6e6e".GetColorByHexCode();
        public static readonly Color AbilityOnCooldown = "6e6e6e".GetColorByHexCode();
        public static readonly Color NotEnoughtAmmo = "e03a2f".GetColorByHexCode();
        public static readonly Color NotEnoughtItemsTextColor = "e03a2f".GetColorByHexCode();
        public static readonly Color InformantRaidNotEnoughSqadPower = "e03a2f".GetColorByHexCode();
        public static readonly Color TutorialTextColor = "fec62a".GetColorByHexCode();
        public static readonly Color DarkStarColor = "3a3630".GetColorByHexCode();
        public static readonly Color AllyFrameColor = "00a74f".GetColorByHexCode();
        public static readonly Color EnemyFrameColor = "d80e1e".GetColorByHexCode();
    }
}
