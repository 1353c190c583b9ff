/*
 * Renders one clan chat message with the sender's name, localized rank, short creation time and
 * text, aligned right when the sender is the local account and left otherwise. Message-of-the-day
 * entries also show a label and take their text from a ClanMessageOfTheDayEvent stored in Content.
 * Update reads the message stored by SetMessage, so SetMessage has to run first; for
 * message-of-the-day entries it hides the row once their expiration is earlier than the server
 * time.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Chat
{
    public class UiChatMessage : UiCanvasElement
    {
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text rankText;

        [SerializeField]
        private Text timeText;

        [SerializeField]
        private Text messageText;

        [SerializeField]
        private HorizontalLayoutGroup horizontalLayoutGroup;

        [SerializeField]
        private GameObject messageOfTheDayLabel;

        ClanMessageInfo message;
        TimeElapser timer = new TimeElapser(true);


        public void SetMessage(ClanMessageInfo mess)
        {
            message = mess;
            ClanMembershipInfo member = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == message.MemberId);

            // A sender missing from the member list hides the row and leaves the message stored,
            // so Update still runs its expiry check on it.
            if (member == null)
            {
                this.gameObject.Disable();
                return;
            }
            
            this.messageOfTheDayLabel.SetActiveFast(message.Type == ClanMessageType.MessageOfTheDay);
            this.nameText.text = member.Name;
            // The localization key is "UiClanRank_" followed by the rank's string form.
            this.rankText.text = GameData.GetLocalizationString("UiClanRank_" + member.Rank).Text;
            // Content is cast through object, so it must be a ClanMessageOfTheDayEvent for
            // message-of-the-day entries and a string for all others; any other type throws
            // InvalidCastException.
            this.messageText.text = message.Type == ClanMessageType.MessageOfTheDay ? ((ClanMessageOfTheDayEvent)(object)message.Content).Text : ((string)(object)message.Content);
            this.horizontalLayoutGroup.childAlignment = message.MemberId == this.StrategyGameInstance.AccountId ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
            this.timeText.text = UiTimeHelper.ParseDateShort(message.CreationDate);
        }

        private void Update()
        {
            if (message.Type == ClanMessageType.MessageOfTheDay)
            {
                // The timer limits the expiration comparison instead of letting it run every
                // frame.
                if (timer.TimeIsElapsed(1))
                {
                    if (((ClanMessageOfTheDayEvent)(object)message.Content).ExpirationTime < this.StrategyGameInstance.PlayerApi.ServerTime)
                    {
                        gameObject.Disable();
                    }
                }
            }
        }

        TimeSpan TimeLeft => this.StrategyGameInstance.PlayerApi.ServerTime - message.CreationDate;
    }
}
