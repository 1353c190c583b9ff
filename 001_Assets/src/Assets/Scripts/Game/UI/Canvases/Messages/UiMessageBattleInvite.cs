/*
 * Shows a mail message inviting the player to a battle. SetData fills a row of playcard views from
 * the invite's template ids and checks whether the invite has already expired. EachSecondUpdate
 * then redraws a countdown on the accept button and disables the button once the time runs out.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    [UiResource("Mail/UiMessageBattleInvite")]
    public class UiMessageBattleInvite : UiMessageCanvas
    {
        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;
        [SerializeField]
        private Text yesText;

        public BattleInviteMessage Data { get; private set; }

        public override void EachSecondUpdate()
        {
            if (Data == null)
                return;

            var battleInvite = Data;
            // 3000000000 ticks are 300 seconds, so passed is the time left in a five-minute window
            // after Data.Time; an invite 210 s old leaves 90 s and reads ПРИНЯТЬ 1:30.
            var passed = new TimeSpan(battleInvite.Time - DateTime.Now.Ticks + 3000000000L);
            if (passed <= TimeSpan.Zero)
            {
                yesButton.gameObject.Disable();
            }

            yesText.text = string.Format("ПРИНЯТЬ {0}:{1:D2}", passed.Minutes, passed.Seconds);
        }

        public void SetData(BattleInviteMessage data)
        {
            Data = data;

            var itemsHelper = GameWorld.Strategy.Items;
            var passed = new TimeSpan(Data.Time - DateTime.Now.Ticks + 3000000000L);
            if (passed <= TimeSpan.Zero)
            {
                yesButton.gameObject.Disable();
            }

            var pool = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);

            foreach (var templateId in data.Playcards)
            {
                var dataOwner = pool.GetNextElement();
                // First throws if no owned playcard has this template id, and ListPlaycards is
                // scanned again for each id.
                dataOwner.Entity = itemsHelper.ListPlaycards().First(e => e.GetComponent<PlaycardComponent>().TemplateId == templateId);
            }
        }
    }
}
