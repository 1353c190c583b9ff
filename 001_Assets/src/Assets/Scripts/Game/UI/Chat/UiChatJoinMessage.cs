/*
 * Fills one clan chat row that announces a member joining or being kicked. Each overload looks the
 * member up by id in UiManager.ClanInfo.Members, colors the background (money color for a join,
 * hit points color for a kick), and shows the member's name with a localized message.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Chat
{
    public class UiChatJoinMessage : UiCanvasElement
    {
        [SerializeField]
        private Image backgoundImage;

        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text messageText;
        public void SetMessage(ClanMemberJoinedEvent joinEvent)
        {
            ClanMembershipInfo joined = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == joinEvent.JoinedProfileId);

            // When the id is not in the current member list, the whole row is hidden and the texts
            // and color keep whatever they held before.
            if (joined == null)
            {
                this.gameObject.Disable();
                return;
            }

            this.backgoundImage.color = UiColor.MoneyColor;
            this.nameText.text = joined.Name;
            this.messageText.text = GameData.LocalizationStrings.UiClanJoinClanMessage();
        }

        public void SetMessage(ClanMemberKickedEvent kickedEvent)
        {
            ClanMembershipInfo kicked = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == kickedEvent.KickedMemberId);

            // The same hiding rule as for a join: no name to show means no row.
            if (kicked == null)
            {
                this.gameObject.Disable();
                return;
            }

            this.backgoundImage.color = UiColor.HitPointsColor;
            this.nameText.text = kicked.Name;
            this.messageText.text = GameData.LocalizationStrings.UiClanKickedFromClanMessage();
        }
    }
}
