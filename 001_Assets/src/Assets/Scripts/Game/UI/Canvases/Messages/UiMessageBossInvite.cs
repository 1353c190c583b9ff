/*
 * Shows a mail message inviting the player to a boss fight. SetData shows the boss card, which is
 * the first id in BossPlaycards, the rest of the boss side, the friend side and the player's
 * squad, each in its own pooled row. The accept button works in two steps: the first click hides
 * the boss view, shows the squad and rewires the button to close the window, and the second click
 * closes it. A countdown over a five-minute window from Data.Time is redrawn on the button each
 * second, and the button is disabled once it reaches zero.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    [UiResource("Mail/UiMessageBossInvite")]
    public class UiMessageBossInvite : UiMessageCanvas
    {
        [SerializeField]
        private UiPlaycardDataOwner bossPlaycardDataOwner;

        [SerializeField]
        private UiPlaycardDataOwner enemyPlaycardDataOwner;

        [SerializeField]
        private UiPlaycardDataOwner friendPlaycardDataOwner;

        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        private Text yesText;

        [SerializeField]
        private GameObject boss;

        [SerializeField]
        private GameObject myCards;

        public BossInviteMessage Data { get; private set; }

        protected void Start()
        {
            // Dropping every listener first keeps the first click from closing the window,
            // including the Destroy listener that UiMessageCanvas.Initialize adds when that has
            // already run.
            yesButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(OnYesClicked);
        }

        private void OnYesClicked()
        {
            // The rewiring makes the second click close the window, and UpdateTexts now shows
            // ВЫБРАТЬ because myCards is active.
            yesButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(Destroy);
            boss.Disable();
            myCards.Enable();

            UpdateTexts();
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();

            if (Data == null)
                return;

            UpdateTexts();
        }

        private void UpdateTexts()
        {
            var battleInvite = Data;
            // 3000000000 ticks are 300 seconds, so passed is the time left before five minutes
            // after Data.Time.
            var passed = new TimeSpan(battleInvite.Time - DateTime.Now.Ticks + 3000000000L);
            if (passed <= TimeSpan.Zero)
            {
                yesButton.gameObject.Disable();
            }
            var yestButtonText = !myCards.activeSelf
                ? "ПРИНЯТЬ"
                : "ВЫБРАТЬ";
            yesText.text = string.Format("{0} {1}:{2:D2}", yestButtonText, passed.Minutes, passed.Seconds);
        }

        public void SetData(BossInviteMessage data)
        {
            Data = data;

            var itemsHelper = GameWorld.Strategy.Items;
            var passed = new TimeSpan(Data.Time - DateTime.Now.Ticks + 3000000000L);
            if (passed <= TimeSpan.Zero)
            {
                yesButton.gameObject.Disable();
            }

            // The first boss id is the boss itself, and Skip(1) below takes the rest; First throws
            // if BossPlaycards is empty or if no owned playcard matches.
            bossPlaycardDataOwner.Entity = itemsHelper.ListPlaycards()
                .First(e => e.GetComponent<PlaycardComponent>().TemplateId == data.BossPlaycards.First());

            var enemyPool = new UiPool<UiPlaycardDataOwner>(enemyPlaycardDataOwner, false);
            foreach (var templateId in data.BossPlaycards.Skip(1))
            {
                var dataOwner = enemyPool.GetNextElement();
                dataOwner.Entity = itemsHelper.ListPlaycards().First(e => e.GetComponent<PlaycardComponent>().TemplateId == templateId);
            }

            var friendPool = new UiPool<UiPlaycardDataOwner>(friendPlaycardDataOwner, false);
            foreach (var templateId in data.FriendPlaycards)
            {
                var dataOwner = friendPool.GetNextElement();
                dataOwner.Entity = itemsHelper.ListPlaycards().First(e => e.GetComponent<PlaycardComponent>().TemplateId == templateId);
            }

            var myCardsPool = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);

            // The player's own cards come from the owned playcards filtered by IsInSquad, not from
            // the message.
            foreach (var generalPlaycard in GameWorld.Strategy.Items.ListPlaycards(PlaycardsFilter.IsInSquad))
            {
                var dataOwner = myCardsPool.GetNextElement();
                dataOwner.Entity = generalPlaycard;
            }
        }
    }
}
