/*
 * Shows a clan chat message in which a member asks for a playcard: it fills the labels from the
 * ask event and the clan member list, counts down to expiry, and lets other members donate one
 * card. SetEvent is the entry point, and UpdateMessage runs it again when a donation event reports
 * a new remaining quantity, so each refresh rebuilds the labels and the button listener from
 * scratch. Update polls the timer and calls UpdateTime until the request expires, which sets the
 * ended flag. OnGiveClicked sends a one-card donation, and its promise is handled in
 * OnCardDonated, which shows a popup for errors and for the listed failure results.
 */
namespace Assets.Scripts.Game.UI.Chat
{
    using System;
    using System.Linq;
    using Assets.Plugins.Async;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiChatPlaycardAsk : UiCanvasElement
    {
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text profileName;

        [SerializeField]
        private Text rankText;

        [SerializeField]
        private Text timeText;

        [SerializeField]
        private Text countNeedText;

        [SerializeField]
        private Text countGiftedText;

        [SerializeField]
        private Button giveButton;

        [SerializeField]
        private Text giveButtonText;

        [SerializeField]
        private UiPlaycardDataOwner playacardDataOwner;

        /// <summary>
        /// Polled by Update with TimeIsElapsed(1) every frame, so the countdown label is refreshed
        /// only when the elapser reports elapsed time, not on every frame.
        /// </summary>
        private TimeElapser timer = new TimeElapser(true);

        /// <summary>
        /// UpdateMessage changes this event's Quantity in place and passes the same object back to
        /// SetEvent, so it has to hold the event last given to SetEvent.
        /// </summary>
        public ClanPlaycardAskedEvent ClanPlaycardAskedEvent;

        /// <summary>
        /// Set once the time left reaches zero, which stops Update from calling UpdateTime;
        /// SetEvent clears it so that a rebuilt message counts down again.
        /// </summary>
        private bool ended;

        public void SetEvent(ClanPlaycardAskedEvent askEvent)
        {
            // If the asker is not among the current clan members, the whole message is hidden and
            // none of the state below is touched.
            var askingMember = this.UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == askEvent.AskingMemberId);

            if (askingMember == null)
            {
                this.gameObject.Disable();
                return;
            }

            // Every visual state changed later in this method or in UpdateTime is reset here
            // first, so a repeated call from UpdateMessage starts from the default "open request"
            // look.
            this.ended = false;
            this.title.text = Localization.UiClanAskPlaycardMessageMessage();
            this.giveButtonText.text = Localization.UiClanAskPlaycardMessageGiveButton();
            this.timeText.gameObject.Enable();
            this.countGiftedText.gameObject.Disable();

            this.ClanPlaycardAskedEvent = askEvent;

            this.profileName.text = askingMember.Name;
            this.rankText.text = GameData.GetLocalizationString("UiClanRank_" + askingMember.Rank).Text;
            // Clearing listeners before the AddListener below keeps exactly one OnGiveClicked
            // handler, even though SetEvent runs on every update; without it, one click would send
            // several donations.
            this.giveButton.onClick.RemoveAllListeners();
            
            this.giveButton.gameObject.Enable();

            // If the request has already expired, this disables the button that was just enabled
            // and shows the completion text instead of the timer.
            this.UpdateTime();

            // An owned card is shown as the player's own entity, and an unowned one falls back to
            // its bare template.
            var playcardEntity = UiPlaycardsHelper.GetPlaycardEntity(GameWorld.Strategy.Items, askEvent.PlaycardTemplateId);
            if (playcardEntity != null)
            {
                this.playacardDataOwner.Entity = playcardEntity;
            }
            else
            {
                this.playacardDataOwner.PlaycardTemplate = GameData.GetPlaycardTemplate(askEvent.PlaycardTemplateId);
            }

            // Shows donated against maximum, with Quantity read as the amount still missing: for a
            // maximum of 5 and a Quantity of 3 the text is "2/5".
            this.countNeedText.text = (GameData.ClanSettings.MaxPlaycardsPerRequest - askEvent.Quantity) + "/" + GameData.ClanSettings.MaxPlaycardsPerRequest;

            this.giveButton.onClick.AddListener(this.OnGiveClicked);
            // A remaining quantity of 0 means the request is fulfilled, so it gets the same look
            // as an expired one: no button, a completion title and no timer.
            if (this.ClanPlaycardAskedEvent.Quantity == 0)
            {
                this.giveButton.gameObject.Disable();
                this.countGiftedText.text = Localization.UiClanAskPlaycardMessageCompleteTitle();
                this.countGiftedText.gameObject.Enable();
                this.timeText.gameObject.Disable();
            }
            else if (this.ClanPlaycardAskedEvent.AskingMemberId == this.StrategyGameInstance.AccountId)
            {
                // The asker cannot donate to their own request, so only the button is hidden and
                // the countdown stays visible.
                this.giveButton.gameObject.Disable();
            }
        }

        private void Update()
        {
            if (this.timer.TimeIsElapsed(1) && !this.ended)
            {
                this.UpdateTime();
            }
        }

        private void UpdateTime()
        {
            // Expiry is reached when server time passes ExpirationTime, and the view then switches
            // to the completed look.
            if (this.TimeLeft <= TimeSpan.Zero)
            {
                this.ended = true;
                this.giveButton.gameObject.Disable();
                this.countGiftedText.text = Localization.UiClanAskPlaycardMessageCompleteTitle();
                this.countGiftedText.gameObject.Enable();
                this.timeText.gameObject.Disable();
            }
            else
            {
                this.timeText.text = UiTimeHelper.ParseTimeToRefresh(this.TimeLeft);
            }
        }

        /// <summary>
        /// Uses server time from PlayerApi, not the local clock: an expiration of 12:00:30 at a
        /// server time of 12:00:00 gives 30 seconds.
        /// </summary>
        private TimeSpan TimeLeft
        {
            get
            {
                return this.ClanPlaycardAskedEvent.ExpirationTime - this.StrategyGameInstance.PlayerApi.ServerTime;
            }
        }

        private void OnGiveClicked()
        {
            // Refreshes the shown card with the player's current entity, when they own one, before
            // reading its level for analytics.
            var playcardEntity = UiPlaycardsHelper.GetPlaycardEntity(GameWorld.Strategy.Items, this.ClanPlaycardAskedEvent.PlaycardTemplateId);
            if (playcardEntity != null)
            {
                this.playacardDataOwner.Entity = playcardEntity;
            }

            var cardLevel = GameWorld.Strategy.Items.GetPlaycard(playcardEntity).Level;
            var cardQuantity = GameWorld.Strategy.Items.GetQuantity(this.ClanPlaycardAskedEvent.PlaycardTemplateId);
            // Analytics are sent only when the current player is found in the member list.
            var member = this.UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == this.StrategyGameInstance.AccountId);
            if (member != null)
            {
                // MembershipDate minus the current UTC time, so a date ten days in the past gives
                // -10 days.
                var remainingMemberTime = member.MembershipDate - DateTime.UtcNow;
                // The Quantity == 1 flag is true when this single-card donation is the last one
                // the request needs.
                this.UiManager.AnaliticsController.TryClanDonatePlayCard(this.ClanPlaycardAskedEvent.PlaycardTemplateId, cardLevel, cardQuantity, (float)remainingMemberTime.TotalDays, this.ClanPlaycardAskedEvent.Quantity, this.ClanPlaycardAskedEvent.Quantity == 1, GameData.ClanSettings.PlaycardDonationReward.Count);
            }

            // 1 - этот параметр здесь выступает остаток, который нужно подарить до исполнения запроса о помощи.
            this.StrategyGameInstance.Clan.DonatePlaycards(this.ClanPlaycardAskedEvent.AskingMemberId, this.ClanPlaycardAskedEvent.PlaycardTemplateId, 1, default(TimeSpan)).ContinueWith(this.OnCardDonated);
        }

        private void OnCardDonated(Promise<ClanDonationResponse> promise)
        {
            // A failed promise gets the generic error popup and a log entry and skips the result
            // switch.
            if (promise.HasErrors)
            {
                this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                UiCanvas.Log.Error("OnCardDonated is ended with error: " + promise.Error);
                return;
            }

            var result = promise.GetResult().DonationResult;

            // Only Success is silent, apart from analytics; any result value not listed here
            // throws, so new results need a case.
            switch (result)
            {
                case ClanDonationResult.Success:
                    this.UiManager.AnaliticsController.ClanCardDonateSuccess();
                    break;
                case ClanDonationResult.UnknownError:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                    break;
                case ClanDonationResult.AlreadyFulfilledOrExpired:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanClanDonationResultAlreadyFulfilledOrExpired(), Localization.OkButton());
                    break;
                case ClanDonationResult.AskerNotInClan:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanClanDonationResultAskerNotInClan(), Localization.OkButton());
                    break;
                case ClanDonationResult.NotEnoughCards:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanClanDonationResultNotEnoughCards(), Localization.OkButton());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            UiCanvas.Log.Info("OnCardDonated complete with result: " + result);
        }

        public void UpdateMessage(ClanPlaycardDonatedEvent clanPlaycardDonatedEvent)
        {
            // Copies the server's remaining count into the stored event and rebuilds the view: a
            // remaining count of 0 switches it to the completed look.
            this.ClanPlaycardAskedEvent.Quantity = clanPlaycardDonatedEvent.QuantityRemaining;

            this.SetEvent(this.ClanPlaycardAskedEvent);
        }
    }
}
