/*
 * Builds and loads clan emblem sprites by name: GetIconString(3) gives "ClanEmblem_3", which
 * GetIcon loads from "Icons/ClanEmblems/ClanEmblem_3".
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
    using UnityEngine;

    public static class UiClanIconHelper
    {
        private const string ClanIconsPath = "Icons/ClanEmblems/";

        private const string IconPrefix = "ClanEmblem_";

        public static string GetIconString(int number)
        {
            return IconPrefix + number;
        }

        public static Sprite GetIcon(string picture)
        {
            // A null or empty name yields the not-found sprite instead of a load, and so does a
            // null ClanInfo.
            return string.IsNullOrEmpty(picture) ? UiResourcesHelper.InvalidImage : UiResourcesHelper.Load<Sprite>(ClanIconsPath + picture);
        }

        public static Sprite LoadSprite(ClanInfo clanInfo)
        {
            return GetIcon(clanInfo == null ? null : clanInfo.Picture);
        }
    }
}
