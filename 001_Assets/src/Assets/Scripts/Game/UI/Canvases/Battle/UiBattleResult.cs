/*
 * Runs the post-battle result screen: reward cards, the rewarded-video offer and the way back to
 * the city. Initialize hides the screen, shuts down the tactical view and either shows the popup
 * after a returned video ad or claims the bonus reward for premium players. SetData builds
 * rewardList only once, and OnAnimationEnded wires Continue and shows the first card. Each later
 * Continue shows the next card, and after the last card the city loads. The ad path runs from the
 * button to a request popup, then the ad request, then leaving for the city and showing the ad,
 * then a coroutine that reports the result. Bonus items from GetMissionBonusRewardCommand arrive
 * through OnEvent and are appended to rewardList a single time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ads;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.Common;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiBattleResult : UiCanvas
    {
        public GameObject AnimationPrefab{ get; set; }

        [SerializeField]
        private Button continueButton;
        [SerializeField]
        private GameObject rewardsGameObject;
      
      
        [SerializeField]
        private Button addButton;
        [SerializeField]
        private Transform addText;
        [SerializeField]
        protected Text addButtonText;
        [SerializeField]
        protected Text addTitle;
        [SerializeField]
        private UiItemDataOwner itemDataOwner;
        [SerializeField]
        private Text rewardsCounterText;
        [SerializeField]
        private UiIconLabel iconLabel;
        [SerializeField]
        private GameObject back2;
        [SerializeField]
        private GameObject back3;

        /// <summary>
        /// Index of the next card to show; it is incremented after each display, so afterwards it
        /// equals the 1-based position of the card on screen.
        /// </summary>
        private int currentItemIndex = 0;

        /// <summary>
        /// Null until SetData; OnEvent can append bonus items to it later.
        /// </summary>
        private List<KeyValuePair<string, int>> rewardList;


        protected UiPool<UiPlaycardDataOwner> playcardPool;
        /// <summary>
        /// Makes SetData take effect only on its first call.
        /// </summary>
        private bool isSetted;
        /// <summary>
        /// When false, ChangeAdsButtonState keeps the ad button hidden.
        /// </summary>
        protected bool adsAvailable = true;
        /// <summary>
        /// Set once bonus reward events have been appended, so later events are ignored and the
        /// bonus is not added twice.
        /// </summary>
        private bool videoAdUpdateReceived;

        private ItemsWithQuantity rewards;

        private UiConfirm requestPopUp;

        public override void Initialize()
        {
            base.Initialize();
            // Stays hidden until OnAnimationEnded calls Show; the ad button is likewise off until
            // then.
            Hide(false);
            rewardsGameObject.Disable();
            
            ChangeAdsButtonState(false);
            
            addButtonText.text = GameData.LocalizationStrings.AdButtonToViewText();
            addTitle.text = GameData.LocalizationStrings.AdButtonWinDescription();
            
            UiCanvasManager.DestroyCanvas<UiBattleTimer>();
            addButton.onClick.AddListener(OnShowVideoAdPressed);

            // The sound manager drops the camera controller before the tactical camera and view
            // are disabled; this is skipped if either is missing.
            if (UiManager.TacticalViewInstance != null && UiManager.TacticalViewInstance.cameraController.mainCamera != null)
            {
                UiManager.SoundManager.DropCameraController();
                UiManager.TacticalViewInstance.cameraController.mainCamera.enabled = false;
                UiManager.TacticalViewInstance.gameObject.Disable();
            }

            // Returning after a finished ad shows the result popup; otherwise a premium player
            // receives the bonus reward immediately.
            if (UiManager.VideoAdWatched && UiManager.VideoFinished)
            {
                ShowRewardPopUp();
            }
            else
            {
                var player = GameWorld.Strategy.Player;
                if (player.HasPremium)
                    AddReward();
            }
        }

        protected virtual void ExitToCity()
        {
            // Exits silently when the managers are gone; otherwise it loads the city with a fake
            // loading screen popup on top.
            if (UiManager == null  || UiCanvasManager == null)
                return;
            UiManager.LoadCity();
            UiCanvasManager.GetOrCreatePopup<UiFakeLoadScreen>();

        }

        private void OnContinueClicked()
        {
            SoundManager.PlayUiSound(UiSound.ContinueButton);
            OnContinue();
        }

        private void OnContinue()
        {
            // Leaves for the city when there is no data or every card has been shown; with 3
            // rewards, displays happen at indexes 0, 1 and 2, and the next call (index 3) exits.
            if(rewardList == null || currentItemIndex >= rewardList.Count)
            {
                ExitToCity();
                return;
            }

            rewardsGameObject.Enable();
            
            var reward = rewardList[currentItemIndex];

            var template = GameData.GetItemTemplate(reward.Key);
            itemDataOwner.ItemTemplate = template;

            // The icon appears only for items that have a flat icon; quantities of zero or less
            // (possible for Score) use the not-enough colour.
            var flatIcon = UiResourcesHelper.GetFlatIcon(template.Id);
            if (flatIcon != UiFlatIcon.None)
                iconLabel.Sprite = UiResourcesHelper.LoadFlatIcon(flatIcon);
            iconLabel.gameObject.SetActiveFast(flatIcon != UiFlatIcon.None);
            iconLabel.Text = reward.Value.ToString();
            iconLabel.Value = reward.Value;
            iconLabel.TextColor = reward.Value <= 0 ? UiColor.NotEnoughtItemsTextColor : Color.white;

            // Stacked backs hint at the remaining cards, counting the current one; with 4 rewards
            // at index 2, two remain, so back2 shows and back3 hides.
            back3.gameObject.SetActiveFast((rewardList.Count - currentItemIndex) >= 3);
            back2.gameObject.SetActiveFast((rewardList.Count - currentItemIndex) >= 2);

            currentItemIndex++;
            UpdateRewardsCounter();
        }

        private void UpdateRewardsCounter()
        {
            // Shows the position against a greyed total, for example "1/3"; it is hidden when
            // there is only one reward.
            rewardsCounterText.text = string.Format("{0}/{1}", currentItemIndex, rewardList.Count.AddHtmlColorCode(Color.gray));
            rewardsCounterText.gameObject.SetActiveFast(rewardList.Count > 1);
        }

        public virtual void SetData(ItemsWithQuantity reward)
        {
            if (isSetted)
                return;

            isSetted = true;
            rewards = reward;
            // Score is always kept, other items only with a positive quantity and never Star, and
            // cases must also pass CheckCases.
            rewardList = reward
                .Where(item => item.Key == "Score" || (item.Value > 0 && item.Key != "Star"))
                .Where(CheckCases)
                .Select(i => new KeyValuePair<string, int>(i.Key, i.Value))
                .ToList();

            // The ad or premium decision happens only if a video ad has not already been watched
            // for this result.
            if (!UiManager.VideoAdWatched)
                CheckAdsAvailability();

        }

        private bool CheckCases(KeyValuePair<string, int> item)
        {
            // Non-case items always pass, and a case passes only while the player's case count is
            // below capacity, doubled for premium; with capacity 5, a non-premium player holding 5
            // cases loses the case reward, while a premium player keeps it up to 9.
            var template = GameData.GetItemTemplate(item.Key);
            if (template.Type != ItemType.Case) return true;
            var cases = GameWorld.Strategy.Items.List(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Case).ToList();
            var premium = GameWorld.Strategy.Player.HasPremium;
            return cases.Count < GameData.Global.CaseStorageCapacity * (!premium ? 1 : 2);
        }

        protected virtual void OnAnimationEnded()
        {
            // Continue is wired only after the animation, so clicks cannot advance cards before
            // the first one is shown here.
            continueButton.onClick.AddListener(OnContinueClicked);
            OnContinue();
            Show(false);
            ChangeAdsButtonState(true);
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (videoAdUpdateReceived)
                return;

            // Only the execution of GetMissionBonusRewardCommand matters; its item changes,
            // excluding Star, are appended with their attempted values and the counter is
            // refreshed.
            if (eventObject is CommandExecutedEvent)
            {
                var executedEvent = (CommandExecutedEvent)eventObject;
                if (executedEvent.Command is GetMissionBonusRewardCommand)
                {
                    var events = executedEvent.Events;
                    var itemsEvents = events.Where(e => e is ItemsChangedEvent).Cast<ItemsChangedEvent>()
                        .Where(e => e.ItemTemplateId != "Star");
                    foreach (var itemsEvent in itemsEvents)
                    {
                        rewardList.Add(new KeyValuePair<string, int>(itemsEvent.ItemTemplateId, itemsEvent.AttemptedValue));
                    }

                    videoAdUpdateReceived = true;
                    UpdateRewardsCounter();
                }

            }
        }

        private void ShowRequestPopUp()
        {
            // When a confirm popup is already open, none is created and requestPopUp keeps its
            // previous value.
            var popUp = UiCanvasManager.FindCanvas<UiConfirm>();
            if (popUp != null)
                return;
            requestPopUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
            requestPopUp.DisableBackGroundButton();
            requestPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingTitle();
            requestPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingDescription();
            requestPopUp.SetAlmostMaxSortLayer();
        }

        private void CheckAdsAvailability()
        {
            var player = GameWorld.Strategy.Player;
            // Premium players get the bonus reward automatically and no ad button; for others the
            // button is shown, subject to the checks in ChangeAdsButtonState.
            if (player.HasPremium)
            {
                ChangeAdsButtonState(false);
                AddReward();
            }
            else
            {
                ChangeAdsButtonState(true);
            }
        }

        protected void ChangeAdsButtonState(bool state)
        {
            // A request to show is overridden in the tutorial, after an ad was watched, when ads
            // are unavailable, or for premium players; hiding also hides addText when it exists.
            if (UiTutorial.IsTutorial || UiManager.VideoAdWatched || !adsAvailable)
                state = false;
            var player = GameWorld.Strategy.Player;
            if (player.HasPremium)
                state = false;
            if (state)
            {
                addButton.gameObject.Enable();
            }
            else
            {
                addButton.gameObject.Disable();
                if (addText != null)
                {
                    addText.gameObject.Disable();
                }
            }
        }

        protected void RequestVideoAd()
        {
            // The popup is created before the request so the callback has a popup to close or turn
            // into an error message.
            ShowRequestPopUp();
            AdsHelper.TryRequestRewardedVideoAd(AdsHelper.AdPlaceType.AfterFight, OnVideoAdRequestCallback);
        }

        private void OnVideoAdRequestCallback(bool result)
        {
            // Ignored when no popup was created; success closes the popup and shows the ad, while
            // failure rewrites the popup into an error with a close button.
            if (requestPopUp == null)
                return;
            if (result)
            {
                requestPopUp.Destroy();
                ShowVideoAd();
            }
            else
            {
                requestPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadTitle();
                requestPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadDescription();
                requestPopUp.AddTextButton(BuyButton.UiButtonStyleEnum.Red,
                    this.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), () => requestPopUp.Destroy(),
                    UiSound.CancelButton, false);
            }
        }

        private void OnShowVideoAdPressed()
        {
            RequestVideoAd();
        }

        private void ShowVideoAd()
        {
            // The city loads before the ad plays, and the outcome is handled later by the
            // coroutine rather than by this screen's flow.
            ExitToCity();
            UiManager.IsWatchingVideoAd = true;
            AdsHelper.TryShowRewardedVideoAd(AdsHelper.AdPlaceType.AfterFight, OnVideoAdShowCallback);
        }

        private void OnVideoAdShowCallback(bool result)
        {
            StartCoroutine(WatchedVideoAdsCourotine(result));
        }

        private IEnumerator WatchedVideoAdsCourotine(bool result)
        {
            // Hands the rewards and the ad result to the manager, waits one second, then
            // reconnects.
            UiManager.WatchedVideoAdsAfterBattle(rewards, result);
            yield return new WaitForSeconds(1f);
            UiManager.ReconnectAfterVideoAds(true);
        }

        private void AddReward()
        {
            // Runs only when the command's condition passes; the CommandExecutedEvent for this
            // command is what OnEvent uses to append the bonus items.
            var command = new GetMissionBonusRewardCommand();
            if (StrategyGameInstance != null && command.GetCondition().CheckFast(StrategyGameInstance))
            {
                StrategyGameInstance.CommandProcessor.Execute(command);
            }
        }

        private void ShowRewardPopUp()
        {
            var popUp = UiCanvasManager.FindCanvas<UiConfirm>();
            if (popUp == null)
            {
                // The flag is cleared only when a new popup is created, and the popup's close
                // button claims the bonus through AddReward.
                UiManager.VideoAdWatched = false;
                
                var videoAdPopUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                videoAdPopUp.DisableBackGroundButton();
                videoAdPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpTitle();
                videoAdPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpAfterFightDescription();
                videoAdPopUp.AddTextButton(BuyButton.UiButtonStyleEnum.Red,
                    this.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(),
                    AddReward,
                    UiSound.CancelButton, false);
                videoAdPopUp.SetAlmostMaxSortLayer();
            }
            ChangeAdsButtonState(false);
        }
    }
}
