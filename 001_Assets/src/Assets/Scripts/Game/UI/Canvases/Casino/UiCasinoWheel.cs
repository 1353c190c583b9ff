/*
 * Runs a casino wheel screen. Bets from the casino settings fill a tab panel, and picking one sets
 * the price and paints each wheel sector with the icon for its drop type. The paid, free and
 * ad-reward paths each issue a roulette command through TrySpin, which locks input until the spin
 * ends. The result comes back through OnEvent as a roll event. That handler stores the event,
 * picks a sector that matches the rewarded item and sends the arrow to it. When the arrow
 * finishes, OnAnimationComplete unlocks input, shows the reward and clears the stored event, while
 * EachSecondUpdate refreshes timers and button visibility only when no ad flow or roll is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Ads;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Casino;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Casino
{
	[UiResource("Casino/UiCasinoWheel")]
	public class UiCasinoWheel : UiCanvas
	{
		[SerializeField]
		private UiButtonComponent freeButton;
		[SerializeField]
		private UiButtonComponent adButton;
		[SerializeField]
		private UiBuyButtonComponent buyButton;
		[SerializeField]
		private UiRouletteBetTab tab;
		[SerializeField]
		private UiCasinoWheelArrow arrow;
		[SerializeField]
		private Image[] rewardsImages;
		[SerializeField]
		private UiLabel freeTimerLabel;
		[SerializeField]
		private UiLabel adTimerLabel;
		[SerializeField]
		private Sprite carsSprite;
		[SerializeField]
		private Sprite playcardsSprite;
		[SerializeField]
		private Sprite weaponsSprite;
		[SerializeField]
		private Sprite weaponPartsSprite;
		[SerializeField]
		private Sprite moneySprite;
		[SerializeField]
		private Sprite goldSprite;
		[SerializeField]
		private Sprite modificationsSprite;
		[SerializeField]
		private Sprite talentsSprite;
		[SerializeField]
		private Sprite utilityItemsSprite;
		/// <summary>
		/// Built in Initialize from the tab template, with one tab per bet.
		/// </summary>
		private UiTabPanel<UiTab> tabPanel;
		/// <summary>
		/// Id of the selected bet, used by TrySpin, CheckFreeRoll and SetImagesToSectors.
		/// </summary>
		private string betId;
		/// <summary>
		/// Roll event kept from OnEvent until OnAnimationComplete clears it. While it is set,
		/// EachSecondUpdate skips CheckFreeRoll.
		/// </summary>
		private CasinoRouletteRollEvent evnt;
		/// <summary>
		/// Sectors of the selected bet in wheel order. OnEvent turns indexes into this list into
		/// sector numbers for the arrow, so its order must match rewardsImages.
		/// </summary>
		private List<CaseDropSlot> setList;
		/// <summary>
		/// Caps how many images SetImagesToSectors paints. rewardsImages needs at least this many
		/// entries, or as many as the bet has sectors if that is fewer.
		/// </summary>
		private int sectorsCount = 24;
		private UiConfirm requestPopUp;

		public override void Initialize()
		{
			base.Initialize();
			// Completion is wired here so every spin started later ends in OnAnimationComplete.
			this.arrow.OnComplete = new UnityEngine.Events.UnityAction(this.OnAnimationComplete);
			this.buyButton.OnClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBuyButtonClick));
			this.adButton.OnClick.AddListener(new UnityEngine.Events.UnityAction(this.OnAdButtonClick));
			this.freeButton.OnClick.AddListener(new UnityEngine.Events.UnityAction(this.OnFreeButtonClick));
			this.tabPanel = new UiTabPanel<UiTab>(this.tab, false);
			this.tabPanel.OnTabSelected = new UnityEngine.Events.UnityAction<IUiData>(this.OnTabSelected);
			this.tabPanel.OnClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBetClick));
			// Bets must be loaded before selecting index 0. If nothing can be selected, for
			// example with no bets, the buy button is hidden.
			this.FillBets();
			if (!this.tabPanel.TrySetSelection(0))
			{
				this.buyButton.gameObject.Disable();
			}
			// Coming back after an ad, the reward popup is offered only when the UI manager
			// reports both a watched and a finished video.
			if (this.UiManager.VideoAdWatched)
            {
				if(this.UiManager.VideoFinished)
				{
					ShowRewardPopUp();
				}
			}
			CheckFreeRoll();
		}
		private void OnBetClick()
		{
			SoundManager.PlayUiSound(UiSound.CasinoRouletteBetChoise);
		}
		private void OnTabSelected(IUiData data)
        {
			// The cast relies on every tab's data coming from FillBets.
			RouletteBet rouletteBet = ((UiRouletteBetData)data).Bet;

			this.buyButton.SetPrice(rouletteBet.Cost);
			this.betId = rouletteBet.Id;
			this.SetImagesToSectors();
			CheckFreeRoll();
		}
		/// <summary>
		/// Paints icons in sector order and stops once sectorsCount images are set. With exactly 24
		/// sectors, cnt reaches 24 after the last one and the loop breaks. With fewer, the
		/// remaining images keep their previous sprites.
		/// </summary>
		private void SetImagesToSectors()
		{
			setList = GameData.GetRouletteBet(betId).Sectors.ToList();

			int cnt = 0;
			foreach(CaseDropSlot setEntry in setList)
            {
				rewardsImages[cnt++].sprite = GetIconByType(setEntry.Type);
				if(cnt >= sectorsCount)
					break;
			}
		}
		/// <summary>
		/// Any type without a case throws, so a new drop type needs a sprite here and a match in
		/// IsItemInDropType.
		/// </summary>
		private Sprite GetIconByType(CaseDropType type)
        {
			switch(type)
            {
				case CaseDropType.Playcards:
					return this.playcardsSprite;
				case CaseDropType.Weapons:
					return this.weaponsSprite;
				case CaseDropType.WeaponParts:
					return this.weaponPartsSprite;
				case CaseDropType.Money:
					return this.moneySprite;
				case CaseDropType.Gold:
					return this.goldSprite;
				case CaseDropType.Cars:
					return this.carsSprite;
				case CaseDropType.CarTalents:
					return this.talentsSprite;
				case CaseDropType.CarModifications:
					return this.modificationsSprite;
				case CaseDropType.Inventories:
					return this.utilityItemsSprite;
				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		private void FillBets()
		{
			int counter = 0;
			// The query's counter only increments while ToList enumerates. The first bet gets the
			// money icon and each later bet gets the gold icon, so three bets give Money, Gold,
			// Gold.
			List<IUiData> list = (from bet in GameData.CasinoSettings.Bets
								  select new UiRouletteBetData
								  {
									  Id = bet.Id,
									  Bet = bet,
									  IconPath = (counter++ == 0 ? "Icons/Items/Money_small" : "Icons/Items/Gold_small")
								  }).Cast<IUiData>().ToList<IUiData>();
			this.tabPanel.SetData(list, true);
		}
		private void OnBuyButtonClick()
		{
			if (this.TrySpin(RouletteRollType.Normal))
			{
				SoundManager.PlayUiSound(UiSound.CasinoRouletteSpinSuccess);
			}
		}
		private void OnAdButtonClick()
        {
			RequestVideoAd();
        }
		private void OnFreeButtonClick()
		{
			if (this.TrySpin(RouletteRollType.Free))
			{
				SoundManager.PlayUiSound(UiSound.CasinoRouletteSpinFree);
			}
		}
		/// <summary>
		/// CheckFast tests the command's condition against the game instance. On success, the
		/// screen, all three buttons and the animator are disabled until OnAnimationComplete
		/// re-enables input; analytics are sent and the command is executed.
		/// </summary>
		private bool TrySpin(RouletteRollType type)
		{
			PlayRouletteCommand playRouletteCommand = new PlayRouletteCommand
			{
				BetId = this.betId,
				RollType = type
			};
			if (playRouletteCommand.GetCondition().CheckFast(this.StrategyGameInstance))
			{
				base.GetComponent<Animator>().enabled = false;
				this.freeButton.Interactable = false;
				this.buyButton.Interactable = false;
				this.adButton.Interactable = false;
				this.Interactable = false;
				this.UiManager.AnaliticsController.CasinoSpin(betId, type == RouletteRollType.Free, type == RouletteRollType.Advertisement);
				this.StrategyGameInstance.CommandProcessor.Execute(playRouletteCommand, null);
				return true;
			}
			// On failure, the bet is looked up by id to show its cost in the not-enough-money
			// popup. First throws if no bet has that id.
			RouletteBet rouletteBet = GameData.CasinoSettings.Bets.First((RouletteBet b) => b.Id == betId);
			this.UiManager.PopUpHelper.NotEnoughtMoney(rouletteBet.Cost.Item.Id, rouletteBet.Cost.Quantity, UiSound.CasinoRouletteSpinFail);
			return false;
		}
		public override void OnEvent(IEvent eventObject)
		{
			base.OnEvent(eventObject);
			if (eventObject is CasinoRouletteRollEvent)
			{
				this.evnt = (CasinoRouletteRollEvent)eventObject;
				// Only the first reward key decides which sectors qualify.
				ItemTemplate itemTemplate = this.GameData.GetItemTemplate(this.evnt.Reward.Keys.First<string>());
				List<int> sectors = new List<int>();
				// Collects every sector index whose type matches the item. For example, with Money
				// at sectors 2, 9 and 17 and a money reward, the arrow goes to one of those three,
				// chosen at random. At least one sector must match, or indexing the empty list
				// fails.
				for (int cnt = 0; cnt < setList.Count; cnt++)
                {
					if(IsItemInDropType(itemTemplate, setList[cnt].Type))
					{
						sectors.Add(cnt);
					}
				}
				var rand = UnityEngine.Random.Range(0, sectors.Count);
				int sector = sectors[rand];
				this.arrow.MoveToSector(sector);
				SoundManager.PlayUiSound(UiSound.CasinoRouletteSpinAnimation);

				// The back button and top panel stay locked for the whole animation and are
				// released in OnAnimationComplete.
				UiBackButton.ChangeState(false);
				var topPanel = UiCanvasManager.FindCanvas<UiTopPanel>();
				if (topPanel != null)
					topPanel.Interactable = false;
			}
		}

		/// <summary>
		/// Matches the sector types that GetIconByType has icons for; any other type throws.
		/// </summary>
		public bool IsItemInDropType(ItemTemplate itemTemplate, CaseDropType dropType)
		{
			// Item kinds are matched by the template's Type, while currencies and weapon parts are
			// matched by fixed template Ids.
			switch (dropType)
			{
				case CaseDropType.Playcards:
					return itemTemplate.Type == ItemType.PLAYCARD;
				case CaseDropType.Weapons:
					return itemTemplate.Type == ItemType.WEAPON;
				case CaseDropType.WeaponParts:
					return itemTemplate.Id == "WeaponParts";
				case CaseDropType.Money:
					return itemTemplate.Id == "Money";
				case CaseDropType.Gold:
					return itemTemplate.Id == "RealMoney";
				case CaseDropType.Cars:
					return itemTemplate.Type == ItemType.CAR;
				case CaseDropType.CarTalents:
					return itemTemplate.Type == ItemType.Talent;
				case CaseDropType.CarModifications:
					return itemTemplate.Type == ItemType.WeaponModification;
				case CaseDropType.Inventories:
					return itemTemplate.Type == ItemType.UtilityItem;
			}
			throw new ArgumentOutOfRangeException("dropType", dropType, null);
		}

		private void OnAnimationComplete()
		{
			this.Interactable = true;
			buyButton.Interactable = adButton.Interactable = freeButton.Interactable = true;
			// Free and advertisement rolls put the selection back on the first tab, while normal
			// rolls keep the current bet.
			if (this.evnt.Type != RouletteRollType.Normal)
			{
				this.tabPanel.SetSelection(0);
			}
			this.UiManager.PopUpHelper.ShowReward(this.evnt.Reward);
			// Clearing the event lets EachSecondUpdate resume CheckFreeRoll.
			this.evnt = null;
			SetImagesToSectors();
			SoundManager.PlayUiSound(UiSound.CasinoRouletteGetReward);
			this.buyButton.UpdatePrice();
			UiBackButton.ChangeState(true);
			var topPanel = UiCanvasManager.FindCanvas<UiTopPanel>();
			if (topPanel != null)
				topPanel.Interactable = true;
		}

		private void CheckFreeRoll()
        {
			// Does nothing while an ad is playing or its result is still pending, so those flows
			// keep control of the buttons.
			if (this.UiManager.IsWatchingVideoAd || this.UiManager.VideoAdWatched)
				return;

			if (this.StrategyGameInstance == null || GameData == null || StrategyGameInstance.Player.IsAbandoned)
				return;

			var player = GameWorld.Strategy.Player;
			var isNotFreeBet = betId != GameData.CasinoSettings.FreeBet.Id;
			// On the free bet, the free button replaces the buy button while free rolls remain. On
			// any other bet, only the buy button shows and all timers and the ad button are
			// hidden.
			var isFreeButtonActive = !isNotFreeBet && player.GetRouletteFreeRolls() > 0;

			freeButton.gameObject.SetActiveFast(isFreeButtonActive);
			buyButton.gameObject.SetActiveFast(!isFreeButtonActive);

			freeTimerLabel.gameObject.SetActive(!isNotFreeBet && player.GetRouletteFreeRolls() == 0);

			var isAdButtonActive = false;
			var isFreetimerActive = false;
			isFreetimerActive = !isNotFreeBet;

			// Example on the free bet with 0 free rolls and 2 ad rolls: the buy button, free timer
			// and ad button show, and the ad timer stays hidden. With 0 ad rolls, the ad timer
			// shows instead of the ad button.
			isAdButtonActive = isFreetimerActive && !isFreeButtonActive && player.GetRouletteAdvertisementRolls() > 0;

			adButton.gameObject.SetActiveFast(isAdButtonActive);

			adTimerLabel.gameObject.SetActive(isFreetimerActive && !isFreeButtonActive && player.GetRouletteAdvertisementRolls() == 0);
		}

		public override void EachSecondUpdate()
		{
			if (this.UiManager.IsWatchingVideoAd || this.UiManager.VideoAdWatched)
				return;

			if (this.StrategyGameInstance == null || GameData == null || StrategyGameInstance.Player.IsAbandoned)
				return;

			var player = GameWorld.Strategy.Player;

			// Each label shows the next roll refresh time minus the current world time, formatted
			// by UiTimeHelper.
			this.freeTimerLabel.Text = UiTimeHelper.ParseTimeToRefresh(player.GetNextRouletteFreeRollUpdateTime() - GameWorld.Time.Span);
			this.adTimerLabel.Text = UiTimeHelper.ParseTimeToRefresh(player.GetNextRouletteAdvertisementRollUpdateTime() - GameWorld.Time.Span);

			// While a roll is pending, button visibility is left unchanged until the arrow
			// finishes.
			if (this.evnt != null)
				return;
			CheckFreeRoll();
		}

		private void ShowRequestPopUp()
		{
			// If a confirm popup is already open, nothing is created and requestPopUp keeps its
			// earlier value.
			UiConfirm confirmBackground = UiCanvasManager.FindCanvas<UiConfirm>();
			if (confirmBackground != null)
				return;

			this.requestPopUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
			this.requestPopUp.DisableBackGroundButton();
			this.requestPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingTitle();
			this.requestPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpBeforeWatchingDescription();
		}

		private void RequestVideoAd()
		{
			// The popup is created before the request so the callback can reuse it for success or
			// failure.
			ShowRequestPopUp();
			AdsHelper.TryRequestRewardedVideoAd(AdsHelper.AdPlaceType.Casino, OnVideoAdRequestCallback);
		}

		private void OnVideoAdRequestCallback(bool result)
		{
			// With no popup stored, the result is ignored.
			if (this.requestPopUp == null)
				return;
			if (result)
            {
				// On success, the waiting popup is removed and the ad is shown.
				requestPopUp.Destroy();
				ShowVideoAd();
            }
            else
            {
				// On failure, the same popup is rewritten with the failed-load text and gains a
				// close button.
				requestPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadTitle();
				requestPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpFailedLoadDescription();
				requestPopUp.AddTextButton(UiButtonStyleEnum.Red, this.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), () => { requestPopUp.Destroy(); }, UiSound.CancelButton, false);
			}
		}

		private void ShowVideoAd()
		{
			// Setting this flag suspends CheckFreeRoll and EachSecondUpdate until the UI manager
			// clears it.
			this.UiManager.IsWatchingVideoAd = true;
			AdsHelper.TryShowRewardedVideoAd(AdsHelper.AdPlaceType.Casino, OnVideoAdShowCallback);
		}

		private void OnVideoAdShowCallback(bool result)
		{
			StartCoroutine(WatchedVideoAdsCourotine(result));
		}

		private IEnumerator WatchedVideoAdsCourotine(bool result)
		{
			// Reports the ad result, waits one second, then asks the UI manager to reconnect.
			this.UiManager.WatchedVideoAds(UiScreen.UiCasinoWheel, null, result);
			yield return new WaitForSeconds(1f);
			this.UiManager.ReconnectAfterVideoAds(true);
		}

		private void AddReward()
        {
			// Runs from the reward popup's button, so closing that popup spends an advertisement
			// roll.
			if (this.TrySpin(RouletteRollType.Advertisement))
			{
				SoundManager.PlayUiSound(UiSound.CasinoRouletteSpinFree);
			}
		}
		private void ShowRewardPopUp()
        {
			if (UiCanvasManager.FindCanvas<UiConfirm>() != null)
				return;

			// The flag is cleared before the popup opens so a later Initialize does not offer the
			// reward again.
			this.UiManager.VideoAdWatched = false;
			UiConfirm rewardPopUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
			rewardPopUp.DisableBackGroundButton();
			rewardPopUp.Title = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpTitle();
			rewardPopUp.Message = this.StrategyGameInstance.GameData.LocalizationStrings.VideoAdsPopUpCasinoDescription();
			rewardPopUp.AddTextButton(UiButtonStyleEnum.Red, this.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), AddReward , UiSound.CancelButton, false);
		}
	}
}
