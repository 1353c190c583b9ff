/*
 * Drives the screen for preparing one raid mission tier: the player fills four playcard slots and
 * picks a car, sees squad power against the required power, and starts the mission. SetPath runs
 * from Initialize and does the setup in order: it parses the tier, fills the slots and fixed
 * required cards, wires the buttons, sets up the ad button, and finally restores the saved
 * selection through SetLoadedTierData. Every pick goes through SelectCard and OnCardSelected or
 * OnCarSelected, and each one updates tierData, saves it through UiInformantTiersHelper and
 * rechecks the start button. A rewarded video ad can ease the mission; players with premium get
 * the same FacilitateRaidMissionCommand without watching.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ads;
    using Common;
    using Common.Buttons;
    using Game.Attributes;
    using Common.Canvas;
    using DataOwner.Components.RaidMissions;
    using DataOwner.Owners;
    using Evrino.MadDogs.Game;
    using Helpers;
    using Sound;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Commands.Strategy.Raids;
    using Evrino.MadDogs.Game.Commands.Strategy.Tiers;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;
    using global::Game.UI.Helpers;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

    [UiResource("Informant/UiInformantMission")]
    [UiTopPanelDisabled]
    public class UiInformantMission : UiCanvas
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        private UiCarDataOwner carDataOwner;

        [SerializeField]
        private UiRaidMissionDataOwner missionDataOwner;

        [SerializeField]
        private Text neededRating;

        [SerializeField]
        private Text squadPowerRating;

        [SerializeField]
        private HorizontalLayoutGroup squadLayoutGroup;

        [SerializeField]
        private GameObject separator;

        [SerializeField]
        private Text missionHint;

        [SerializeField]
        private UiRaidMissionTimeDurationComponent uiRaidMissionTimeDurationComponent;

        /// <summary>
        /// Shown only while the ad-based easing is on offer; ChangeAddButtonState toggles its
        /// visibility and interactability together.
        /// </summary>
        [SerializeField]
        private Button addButton;

        /// <summary>
        /// Tier name taken from UiPath; SetPath parses it into the tier field.
        /// </summary>
        private string path { get; set; }

        /// <summary>
        /// Four slot views cloned from playcardDataOwner, created in SetPath; slots with a required
        /// template are fixed, the others open the card chooser.
        /// </summary>
        private UiPool<UiPlaycardDataOwner> playcardsPool;

        /// <summary>
        /// Slot awaiting a pick; SelectCard sets it and the chooser callback later reads it in
        /// OnCardSelected.
        /// </summary>
        private UiPlaycardDataOwner targetCard;

        private GameObject raidPref;

        private RaidMissionTier tier;

        /// <summary>
        /// Saved selection for this tier, with template ids in PlayecardsTemplateId and the
        /// matching slot views in Cards; both lists are added to and removed from together.
        /// </summary>
        private UiInformantTierData tierData;

        private UiConfirm requestPopUp;

        /// <summary>
        /// True for picks made through the chooser popup, false when SelectCard restores saved
        /// cards, so restoring does not rewrite tierData.
        /// </summary>
        private bool needToSave = false;

        public override void Initialize()
        {
            base.Initialize();
            button.onClick.AddListener(StartMission);
            addButton.onClick.AddListener(OnAddButtonPressed);
            
            addButton.gameObject.Disable();
            // SetPath does the whole screen setup, so it has to run after the listeners are
            // attached and the add button is hidden.
            SetPath(this.UiPath["Tier"]);

            // These flags are read on return from an ad; ShowRewardPopUp clears VideoAdWatched so
            // the reward popup appears once.
            if (UiManager.VideoAdWatched && UiManager.VideoFinished)
            {
                ShowRewardPopUp();
            }
        }

        private void SetLoadedTierData()
        {

            // Empties the old lists before reloading, so any slot views still held from earlier
            // are dropped.
            if (tierData != null)
            {
                tierData.PlayecardsTemplateId.Clear();
                tierData.Cards.Clear();
            }
            tierData = UiInformantTiersHelper.LoadTierData(tier);

            // If nothing is saved for this tier, an empty record is used so later picks have
            // somewhere to be stored.
            if (tierData == null)
            {
                tierData = new UiInformantTierData();
                return;
            }
            
            Entity carEntity;
            if (!string.IsNullOrEmpty(tierData.CarTemplateId))
            {
                carEntity = GameWorld.Strategy.Items.ListCars(tierData.CarTemplateId).FirstOrDefault();
                if (carEntity != null)
                {
                    OnCarSelected(carEntity);
                }
            }

            // cardsNeeded starts at the number of required cards, which already fill slots, and
            // grows with each restored card. For example, 2 required plus 2 restored makes 4, and
            // the loop stops.
            int cardsInTierData = tierData.PlayecardsTemplateId.Count;
            int cardsNeeded = missionDataOwner.RaidMissionComponent.RequiredPlaycardsTemplateIds.Count;
            List<UiPlaycardDataOwner> redunant = new List<UiPlaycardDataOwner>();
            for (int i = 0; i < cardsInTierData; i++)
            {
                // Scans from the first slot each time and skips slots that already hold an entity
                // or a required template placeholder, so it lands on the first free slot.
                playcardsPool.ResetEnumerator();
                UiPlaycardDataOwner card = playcardsPool.GetNextElement();
                while (card.Entity != null || card.PlaycardTemplate != null)
                {
                    card = playcardsPool.GetNextElement();
                }
                
                // An empty saved id gives a null entity, which leaves the slot empty.
                Entity tierDataCard = (!string.IsNullOrEmpty(tierData.PlayecardsTemplateId[i])) ?
                    UiPlaycardsHelper.GetPlaycardEntity(GameWorld.Strategy.Items, tierData.PlayecardsTemplateId[i]) : null;
                card.Entity = tierData.PlayecardsTemplateId.Count <= i ? null : tierDataCard;
                if (card.PlaycardComponent != null)
                {
                    bool hasOccupation = card.Entity != null && 
                                         card.Entity.GetComponent<OccupationComponent>() != null;
                    // This checks the restored card's own component, so each card is judged on
                    // its own state.
                    bool cardInSquad = StrategyCommand.Check.PlaycardIsInSquad(StrategyGameInstance, card.PlaycardComponent.Id) == true;
                    // A saved card is dropped if it is busy with an occupation, already in a
                    // squad, or has a hidden template. It is collected and cleaned up after the
                    // loop, not while the lists are still being indexed.
                    if (hasOccupation || cardInSquad || card.PlaycardComponent.SquadId > 0 ||
                        GameData.GetPlaycardTemplate(card.PlaycardComponent.TemplateId).Visibility == PlaycardTemplateVisibility.Hidden)
                    {
                        redunant.Add(card);
                        continue;
                    }
                }
                
                if (card.PlaycardComponent != null && card.Entity != null && card.PlaycardComponent.SquadId == 0)
                {
                    cardsNeeded++;
                    // A forced selection shows the card without changing tierData, because
                    // needToSave is set to false.
                    SelectCard(card, true);
                }

                if (cardsNeeded >= 4)
                {
                    break;
                }
            }

            // Removes the dropped cards from the saved data and clears their slots, so they are
            // not restored again next time.
            int count = redunant.Count;
            for (int i = 0; i < count; i++)
            {
                PlaycardComponent pc = GameWorld.Strategy.Items.GetPlaycard(redunant[i].Entity);
                tierData.PlayecardsTemplateId.Remove(pc.TemplateId);
                tierData.Cards.Remove(redunant[i]);
                redunant[i].Entity = null;
            }
        }

        private void SelectCar()
        {
            SoundManager.PlayUiSound(UiSound.InformantTeamCardClick);
            var choise = UiCanvasManager.GetOrCreatePopup<UiInformantCarChoise>();
            // Preselects the saved car in the chooser, if there is one.
            if (tierData != null && !string.IsNullOrEmpty(tierData.CarTemplateId))
            {
                choise.SetCurrentCar(tierData.CarTemplateId);
            }
            choise.OnChoiseAction = OnCarSelected;
        }

        private void OnCarSelected(Entity entity)
        {
            // Shows the car, rechecks the start button, then saves the car's template id so
            // SetLoadedTierData can find a matching car later.
            carDataOwner.Entity = entity;
            UpdateMissionButton();
            var car = GameWorld.Strategy.Items.GetCar(entity);
            tierData.CarTemplateId = car.TemplateId;
            UiInformantTiersHelper.SaveTier(tier, tierData, false);

            uiRaidMissionTimeDurationComponent.OnDataUpdated();
        }

        private void StartMission()
        {
            // Empty slots give id 0 and are skipped; the ordered set keeps slot order and drops
            // duplicates.
            var ids = new OrderedSet<int>();
            foreach (int id in playcardsPool.GetAllElements().Select(p => { return p.PlaycardComponent != null ? p.PlaycardComponent.Id : 0; }))
            {
                if (id != 0)
                {
                    ids.Add(id);
                }
            }

            var command = new StartRaidMissionCommand
            {
                CarItemId = carDataOwner.CarComponent != null ? carDataOwner.CarComponent.Id : -1,
                PlaycardItemIds = ids,
                Tier = tier
            };

            // The command's own condition decides whether to start; on failure only the failure
            // sound plays and the selection stays as it is.
            if (!command.GetCondition().CheckFast(StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.InformantTeamStartRaidFailed);
                return;
            }

            // The saved selection for this tier is discarded once the mission starts, before the
            // command runs and the screen closes.
            UiInformantTiersHelper.RemoveTier(tier);

            SoundManager.PlayUiSound(UiSound.InformantTeamStartRaid);
            StrategyGameInstance.CommandProcessor.Execute(command, null);
            UiManager.UiScreenManager.OnBackPressed();
        }

        private void SelectCard(UiPlaycardDataOwner card, bool force = false)
        {
            targetCard = card;
            targetCard.Entity = card.Entity;
            // Chooser picks set needToSave to true so OnCardSelected updates and saves tierData;
            // forced restores set it to false.
            needToSave = !force;

            if (force)
            {
                OnCardSelected(targetCard.Entity);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.InformantTeamCardClick);
                var choise = UiCanvasManager.GetOrCreatePopup<UiInformantPlaycardChoise>();
                // Passes every slot's entity, empty ones included, so the chooser knows which
                // cards are already placed.
                choise.SetSelectedCards(playcardsPool.GetAllElements().Select(pdo => pdo.Entity));
                choise.OnChoiseAction = (entity) => { OnCardSelected(entity); };
            }
        }

        private void OnCardSelected(Entity entity)
        {
            if (targetCard == null)
            {
                return;
            }
            
            // Before the slot changes, the previous card's template and slot are taken out of
            // tierData, so replacing card A (template x) with card B (template y) leaves y saved
            // and not x.
            Entity savedEntity = targetCard.Entity;
            PlaycardComponent savedPc = savedEntity == null ? null : GameWorld.Strategy.Items.GetPlaycard(savedEntity);
            if (needToSave && savedEntity != null && savedPc != null)
            {
                if (tierData.Cards.Contains(targetCard) || tierData.PlayecardsTemplateId.Contains(savedPc.TemplateId))
                {
                    tierData.PlayecardsTemplateId.Remove(savedPc.TemplateId);
                    tierData.Cards.Remove(targetCard);
                }
            }

            targetCard.Entity = entity;
            UpdateMissionButton();

            // Only adds when the slot is not already tracked, which keeps one entry per slot in
            // Cards.
            if (needToSave && !tierData.Cards.Contains(targetCard))
            {
                PlaycardComponent pc = GameWorld.Strategy.Items.GetPlaycard(entity);
                tierData.PlayecardsTemplateId.Add(pc.TemplateId);
                tierData.Cards.Add(targetCard);
                UiInformantTiersHelper.SaveTier(tier, tierData, false);
            }
        }

        private void UpdateMissionButton()
        {
            OrderedSet<int> ids = new OrderedSet<int>();
            // Counts only cards that could actually go: a real id, no squad and no
            // OccupationComponent. This differs from StartMission, which sends every non-empty
            // slot.
            foreach (PlaycardComponent pc in playcardsPool.GetAllElements().Select(p => p.PlaycardComponent))
            {
                if (pc == null || pc.Id == 0 || pc.SquadId != 0)
                {
                    continue;
                }
                Entity card = StrategyGameInstance.GameWorld.Strategy.Items.Get(pc.Id);
                bool hasOccupation = card.GetComponent<OccupationComponent>() != null;
                if (hasOccupation)
                {
                    continue;
                }
                ids.Add(pc.Id);
            }

            int squadRating = missionDataOwner.RaidMissionComponent.RequiredSquadPower;
            // Power is drawn white when it meets RequiredSquadPower and in the warning color
            // otherwise; with no eligible cards, 0 is shown in the warning color.
            if (ids.Count > 0)
            {
                int currentPower = GameWorld.Strategy.RaidMissions.GetSquadPower(ids.ToArray());
                var newColor = squadRating <= currentPower ? Color.white : UiColor.InformantRaidNotEnoughSqadPower;
                string htmlColor = UiColorHelper.AddHtmlColorCode(currentPower, newColor);
                squadPowerRating.text = htmlColor;
                neededRating.text = squadRating.ToString();
            }
            else
            {
                string htmlColor = UiColorHelper.AddHtmlColorCode(0, UiColor.InformantRaidNotEnoughSqadPower);
                squadPowerRating.text = htmlColor;
                neededRating.text = squadRating.ToString();
            }
            // The mission needs all four slots filled with eligible cards before the command
            // condition is even checked.
            if (ids.Count != 4)
            {
                button.interactable = false;
                return;
            }

            var command = new StartRaidMissionCommand
            {
                CarItemId = carDataOwner.CarComponent != null ? carDataOwner.CarComponent.Id : -1,
                PlaycardItemIds = ids,
                Tier = tier
            };

            if (command.GetCondition().CheckFast(StrategyGameInstance))
            {
                button.interactable = true;
            }
            else
            {
                button.interactable = false;
                // Runs the full check only to log each failed requirement; the button stays
                // disabled.
                foreach (RequirementCheckResult requirementCheckResult in command.GetCondition().Check(StrategyGameInstance, true))
                {
                    Debug.LogWarning(requirementCheckResult);
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            DestroyImmediate(raidPref);
        }

        public void SetPath(string path)
        {
            this.path = path;
            // Enum.Parse throws if the name is not a RaidMissionTier member.
            this.tier = (RaidMissionTier)Enum.Parse(typeof(RaidMissionTier), this.path);
            missionDataOwner.Entity = GameWorld.Strategy.RaidMissions.Get(this.tier);
            // A new pool is created on each call, so each call to SetPath rebuilds all four slots.
            playcardsPool = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);
            List<string> defaultIds = new List<string>();
            if (missionDataOwner.RaidMissionComponent.RequiredPlaycardsTemplateIds != null)
                defaultIds = missionDataOwner.RaidMissionComponent.RequiredPlaycardsTemplateIds.ToList();


            int backstoryId = missionDataOwner.RaidMissionComponent.BackstoryId;
            missionHint.text = missionDataOwner.GameData.GetRaidMissionBackstory(backstoryId).Description_ByLanguage;
            // The first slots take the mission's required templates in order. Each one uses the
            // first owned visible card of that template if it is free, otherwise a template
            // placeholder, and stays fixed with no click handler.
            for (int i = 0; i < 4; i++)
            {
                var card = playcardsPool.GetNextElement();
                card.Entity = null;
                if (defaultIds.Count > i)
                {
                    string reqId = defaultIds[i];
                    Entity cardEntity = GameWorld.Strategy.Items.ListPlaycards(reqId).FirstOrDefault(p => missionDataOwner.GameData.GetPlaycardTemplate(p.GetComponent<PlaycardComponent>().TemplateId).Visibility == PlaycardTemplateVisibility.Visible);
                    if (cardEntity != null && cardEntity.GetComponent<PlaycardComponent>().SquadId == 0 && PlaycardsFilter.IsNotBusy(cardEntity) && missionDataOwner.GameData.GetPlaycardTemplate(cardEntity.GetComponent<PlaycardComponent>().TemplateId).Visibility == PlaycardTemplateVisibility.Visible)
                    {
                        card.Entity = cardEntity;
                    }
                    else
                    {
                        card.PlaycardTemplate = GameData.GetPlaycardTemplate(reqId);
                    }
                }
                else
                {
                    // card is declared inside the loop body, so each lambda captures its own slot.
                    card.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        SelectCard(card);
                    });
                }
            }

            carDataOwner.gameObject.GetComponent<Button>().onClick.AddListener(SelectCar);

            UpdateMissionButton();
            carDataOwner.Entity = null;
            // Moves the car and then the separator after the pooled cards, so the separator ends
            // up last in the layout.
            carDataOwner.transform.SetAsLastSibling();
            separator.transform.SetAsLastSibling();
            float playcardMinWidth = playcardDataOwner.GetComponent<LayoutElement>().minWidth;

            // Spacing is five sixths of a card's minimum width; a 120 unit card gives 100.
            squadLayoutGroup.UpdateSpacings(playcardMinWidth * (5.0f / 6.0f), 0, LayoutPaddingMode.SplitSpacingOnPaddings);

            // After an ad has been watched, the add button stays hidden; otherwise
            // CheckAdsAvailability decides.
            if (!UiManager.VideoAdWatched)
            {
                CheckAdsAvailability();
            }
            else
            {
                ChangeAddButtonState(false);
            }
            // Restoring comes last because it needs the pool, required slots and mission entity
            // set up above.
            SetLoadedTierData();
        }

        private void ShowRequestPopUp()
        {
            // Does nothing if any UiConfirm is already open, so the request popup and the reward
            // popup never stack.
            var uiConfirm1 = UiCanvasManager.FindCanvas<UiConfirm>();
            if (uiConfirm1 != null)
            {
                return;
            }

            requestPopUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
            requestPopUp.DisableBackGroundButton();
            requestPopUp.Title = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingTitle();
            requestPopUp.Message = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingDescription();
        }

      
        /// <summary>
        /// Returns true when easing no longer applies: the mission is already eased, or there is no
        /// mission owner.
        /// </summary>
        private bool CheckCheckMissionForLightweight()
        {
            if (missionDataOwner == null)
                return true;

            return missionDataOwner.RaidMissionComponent.IsEased;
        }

        private void ChangeAddButtonState(bool state)
        {
            if (addButton == null)
                return;

            if (state)
            {
                addButton.gameObject.Enable();
            }
            else
            {
                addButton.gameObject.Disable();
            }

            addButton.interactable = state;
        }

        private void CheckAdsAvailability()
        {
            // Hides the offer when the mission is already eased. Premium players get the easing at
            // once, without an ad.
            if (CheckCheckMissionForLightweight())
            {
                ChangeAddButtonState(false);
                return;
            }

            var player = GameWorld.Strategy.Player;

            if (player.HasPremium)
            {
                ChangeAddButtonState(false);
                AddReward();
            }
            else
            {
                ChangeAddButtonState(true);
            }
        }

        private void RequestVideoAd()
        {
            // The waiting popup is stored in requestPopUp, which the request callback checks
            // before acting.
            ShowRequestPopUp();

            AdsHelper.TryRequestRewardedVideoAd(AdsHelper.AdPlaceType.Aimer, OnVideoAdRequestCallback);
        }

        private void OnVideoAdRequestCallback(bool result)
        {
            // If no request popup was created, the result is ignored.
            if (requestPopUp == null)
            {
                return;
            }

            // On success the waiting popup is closed before the ad plays; on failure the same
            // popup switches to the failed-load text and gets a close button.
            if (result)
            {
                requestPopUp.Destroy();
                ShowVideoAd();
            }
            else
            {
                requestPopUp.Title = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadTitle();
                requestPopUp.Message = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadDescription();
                requestPopUp.AddTextButton(BuyButton.UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), delegate
                {
                    requestPopUp.Destroy();
                }, UiSound.CancelButton, false);
            }
        }

        private void OnAddButtonPressed()
        {
            RequestVideoAd();
        }

        private void ShowVideoAd()
        {
            // Set before the ad is shown, so UiManager knows an ad is playing when it returns.
            UiManager.IsWatchingVideoAd = true;
            AdsHelper.TryShowRewardedVideoAd(AdsHelper.AdPlaceType.Aimer, OnVideoAdShowCallback);
        }

        private void OnVideoAdShowCallback(bool result)
        {
            StartCoroutine(WatchedVideoAdsCourotine(result));
        }

        /// <summary>
        /// Reports the ad result for this screen, then waits one second before reconnecting.
        /// </summary>
        IEnumerator WatchedVideoAdsCourotine(bool result)
        {
            UiManager.WatchedVideoAds(UiScreen.UiInformantMission, null, result);
            yield return new WaitForSeconds(1.0f);
            UiManager.ReconnectAfterVideoAds(true);
        }

        private void AddReward()
        {
            // Applied only when the command's condition passes, so a second call on an eased
            // mission does nothing.
            var command = new FacilitateRaidMissionCommand() { Tier = tier };
            if (command.GetCondition().CheckFast(StrategyGameInstance))
            {
                StrategyGameInstance.CommandProcessor.Execute(command, null);
            }
        }

        private void ShowRewardPopUp()
        {
            var uiConfirm = UiCanvasManager.FindCanvas<UiConfirm>();
            // Shown only when no other confirm popup is open. VideoAdWatched is cleared first so
            // reopening the screen does not show the popup again.
            if (uiConfirm == null)
            {
                UiManager.VideoAdWatched = false;

                var uiConfirm1 = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                uiConfirm1.DisableBackGroundButton();
                uiConfirm1.Title = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpTitle();
                uiConfirm1.Message = StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpRaidDescription();
                // The reward is granted by this popup's close button, not when the popup appears.
                uiConfirm1.AddTextButton(BuyButton.UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), delegate
                {
                    AddReward();
                }, UiSound.CancelButton, false);
            }
        }
        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            // When a RaidMissionEasedEvent arrives, the power display and the start button are
            // recomputed.
            if (eventObject is RaidMissionEasedEvent)
            {
                UpdateMissionButton();
            }
        }
    }
}
