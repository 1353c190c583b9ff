/*
 * Looks up a weapon template in the game data by ID and returns the full path of its prefab, or
 * null when the template has no prefab.
 */
using System;
using Assets.Scripts.Game;

namespace Game.Tactical.View
{
    public static class TacticalGameInstanceExtend
    {
        public static string GetWeaponPrefabPath(TacticalGameInstance tacticalGame, string weaponTemplateId)
        {
            if (tacticalGame == null) throw new ArgumentNullException("tacticalGame");
            var prefab = tacticalGame.GameData.GetWeaponTemplate(weaponTemplateId).Prefab;
            return prefab == null ? null : prefab.FullPath;
        }
    }
}
