/*
 * Builds the game's modal popups (confirmations, notifications, lock screens, not-enough-money and
 * reward windows) through the canvas helper of the owning UiManager. Each method gets a popup from
 * UiCanvasHelper, either with CreateNewPopup or with GetOrCreatePopup, then sets its title,
 * message and buttons and returns it. Buttons are added in call order, each with a style, a label,
 * an optional click action and a click sound. The ShowReward overloads all turn their input into
 * an item-id-to-count dictionary and pass it to the dictionary overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common.Buttons;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine.Events;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;


namespace Assets.Scripts.Game.UI {
	public class UiPopUpHelper {
		private readonly UiManager UiManager;

		/// <summary>
		/// Rejects a null manager at once, because every popup method reaches its canvas helper and
		/// game data through it.
		/// </summary>
		public UiPopUpHelper(UiManager uiManager) {
			if ( uiManager == null ) {
				throw new ArgumentNullException("uiManager");
			}

			UiManager = uiManager;
		}

		/// <summary>
		/// Read again on every access rather than cached, so popups go to whatever canvas manager
		/// UiManager holds at that moment.
		/// </summary>
		private UiCanvasHelper UiCanvasHelper {
			get { return UiManager.UiCanvasManager; }
		}

		/// <summary>
		/// Builds a two-button confirm on a fresh popup, with the red yes button added first and
		/// the gray no button second. Null actions are passed to AddTextButton unchanged.
		/// </summary>
		public UiConfirm Confirm(string title, string message, string yesButtonText, string noButtonText, UnityAction yesAction = null, UnityAction noAction = null) {
			if ( title == null ) {
				throw new ArgumentNullException("title");
			}

			UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
			confirm.Title = title;
			confirm.Message = message;
			confirm.AddTextButton(
				BuyButton.UiButtonStyleEnum.Red,
				yesButtonText, 
				yesAction, 
                Sound.UiSound.OkButton);
		    confirm.AddTextButton(
		        BuyButton.UiButtonStyleEnum.Gray,
		        noButtonText, 
		        noAction,
                Sound.UiSound.CancelButton);

			return confirm;
		}



		/// <summary>
		/// Has a single red button and, unlike the two-button overload, goes through
		/// GetOrCreatePopup instead of CreateNewPopup.
		/// </summary>
		public UiConfirm Confirm(string title, string message, string yesButtonText, UnityAction yesAction = null) {
			if ( title == null ) {
				throw new ArgumentNullException("title");
			}

			UiConfirm confirm = UiCanvasHelper.GetOrCreatePopup<UiConfirm>();
			confirm.Title = title;
			confirm.Message = message;
			confirm.AddTextButton(
				BuyButton.UiButtonStyleEnum.Red,
				yesButtonText, 
				yesAction, 
                Sound.UiSound.OkButton);

			return confirm;
		}

	    /// <summary>
	    /// Message is never set here; AddIconWithText splits the body text around the icon, and it
	    /// runs after the button has been added.
	    /// </summary>
	    public UiConfirm ConfirmWithIcon(string title, string iconPath, string messageBeforeIcon, string messageAfterIcon, UnityEngine.Color textColor, string yesButtonText, UnityAction yesAction = null) {
	        if (title == null)
	            throw new ArgumentNullException("title");

	        UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
	        confirm.Title = title;
            confirm.AddTextButton(
                BuyButton.UiButtonStyleEnum.Red,
                yesButtonText,
                yesAction,
                Sound.UiSound.OkButton);

            confirm.AddIconWithText(iconPath, messageBeforeIcon, messageAfterIcon, textColor);

            return confirm;
	    }

        /// <summary>
        /// Takes no title or message, because UpgradeWeaponPopUp fills the fresh popup from the new
        /// level, the damage and the OK callback.
        /// </summary>
        public UiConfirm ConfirmWeaponUpgade(int levelBecame, int damage, UnityAction onOkButtonPressed)
        {
            UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
            confirm.UpgradeWeaponPopUp(levelBecame, damage, onOkButtonPressed);
            return confirm;
        }

	    /// <summary>
	    /// Returns null without building anything when a UiConfirm canvas already exists, so
	    /// callers must handle a null result. itemId is not read, and every text comes from the
	    /// localization strings of the current game data.
	    /// </summary>
	    public UiConfirm ConfirmGoldSpent(string itemId, UnityAction action) {
	        if (UiCanvasHelper.FindCanvas<UiConfirm>() != null)
	            return null;

            GameData gameData = UiManager.StrategyGameInstance.GameData;

            UiConfirm confirm = UiCanvasHelper.GetOrCreatePopup<UiConfirm>();
            confirm.Title = gameData.LocalizationStrings.PopUpBuyForGoldTitle();
            confirm.Message = gameData.LocalizationStrings.PopUpBuyForGoldDescription();
            confirm.AddTextButton(
                BuyButton.UiButtonStyleEnum.Red,
                gameData.LocalizationStrings.PopUpBuyForGoldCancelButton(),
                () => { },
                Sound.UiSound.CancelButton);
            // The green button plays the purchase-success sound and then invokes the caller's
            // action, in addition to the button's own click sound.
            confirm.AddTextButton(
                BuyButton.UiButtonStyleEnum.Green,
                gameData.LocalizationStrings.PopUpBuyForGoldOkButton(),
                () => {
                    Sound.SoundManager.PlayUiSound(Sound.UiSound.ShopBuyItemSuccesfull);
                    action.Invoke();
                },
                Sound.UiSound.ModificationsRemoveButton);

	        return confirm;
	    }

	    /// <summary>
	    /// Takes an explicit sound for the yes button. The second, gray button has an empty label
	    /// and no action of its own.
	    /// </summary>
	    public UiConfirm Confirm(string title, string message, string yesButtonText, Sound.UiSound yesButtonSound = Sound.UiSound.OkButton, UnityAction yesAction = null) {
	        if ( title == null ) {
	            throw new ArgumentNullException("title");
	        }

	        UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
	        confirm.Title = title;
	        confirm.Message = message;
	        confirm.AddTextButton(
	            BuyButton.UiButtonStyleEnum.Red,
	            yesButtonText,
	            yesAction,
	            yesButtonSound);
	        confirm.AddTextButton(
	            BuyButton.UiButtonStyleEnum.Gray,
	            string.Empty,
	            null,
	            Sound.UiSound.CancelButton);

	        return confirm;
	    }

		/// <summary>
		/// Every argument must be non-null, and the single gray button carries no action.
		/// </summary>
		public UiConfirm Notification(string title, string message, string noButtonText) {
			if ( title == null ) {
				throw new ArgumentNullException("title");
			}
			if ( message == null ) {
				throw new ArgumentNullException("message");
			}
			if ( noButtonText == null ) {
				throw new ArgumentNullException("noButtonText");
			}

			UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
			confirm.Title = title;
			confirm.Message = message;
			confirm.AddTextButton(
				BuyButton.UiButtonStyleEnum.Gray,
				noButtonText,
				null,
                Sound.UiSound.CancelButton);

			return confirm;
		}

		public UiConfirm NotificationWithAction(string title, string message, string yesButtonText, UnityAction yesAction = null, bool needInternetConnection = false) {
			if ( title == null ) {
				throw new ArgumentNullException("title");
			}
			if ( message == null ) {
				throw new ArgumentNullException("message");
			}
			if ( yesButtonText == null ) {
				throw new ArgumentNullException("yesButtonText");
			}

			UiConfirm confirm = UiCanvasHelper.CreateNewPopup<UiConfirm>();
			confirm.Title = title;
			confirm.Message = message;
			confirm.AddTextButton(
                BuyButton.UiButtonStyleEnum.Green,
				yesButtonText,
				yesAction, 
                Sound.UiSound.OkButton, 
                true
				);
			// Passes the same yesAction, together with needInternetConnection, to the background
			// button, so a background press goes to the same callback as the green button.
			confirm.OverrideBackgroundButtonAction(yesAction, needInternetConnection);

			return confirm;
		}

		/// <summary>
		/// Returns null when a win, lose or draw result canvas is already present, so the
		/// abandoned-battle notice is never added on top of a result screen.
		/// </summary>
		public UiConfirm BattleLost() {
		    if (UiManager.UiCanvasManager.FindCanvas<UiWin>() != null ||
		        UiManager.UiCanvasManager.FindCanvas<UiLose>() != null ||
		        UiManager.UiCanvasManager.FindCanvas<UiDraw>() != null)
		        return null;

            UiManager.StrategyGameInstance.LookForStartedMissions();
		    UiConfirm confirm = NotificationWithAction(
                UiManager.StrategyGameInstance.GameData.LocalizationStrings.BattleWasAbandoned(),
                UiManager.StrategyGameInstance.GameData.LocalizationStrings.PoorConnectionOrStars(),
                UiManager.StrategyGameInstance.GameData.LocalizationStrings.BackToMainButton(),
                UiManager.ForcedLoadCity, 
                true);
            // Runs after NotificationWithAction has overridden the background button, so this
            // later call decides how that button behaves. Unlike the other methods, this one
            // raises the sort order and calls ShowMessage itself.
            confirm.DisableBackGroundButton();
            confirm.SetAlmostMaxSortLayer();
		    confirm.ShowMessage();

            return confirm;
		}

		/// <summary>
		/// The sound plays before the popup is fetched. Nothing is returned, so the caller cannot
		/// change the popup afterwards.
		/// </summary>
		public void NotEnoughtMoney(string itemId, int realCost, Sound.UiSound sound = Sound.UiSound.ShopBuyItemFail) {
			if ( itemId == null ) {
				throw new ArgumentNullException("itemId");
			}
			Sound.SoundManager.PlayUiSound(sound);
			UiNotEnoughMoney confirm = UiCanvasHelper.GetOrCreatePopup<UiNotEnoughMoney>();
			confirm.SetPrice(itemId, realCost);
		}

		public UiLockNotification LockScreen(string title, string message) {
			if ( title == null ) {
				throw new ArgumentNullException("title");
			}
			if ( message == null ) {
				throw new ArgumentNullException("message");
			}
			UiLockNotification lockScreen = UiCanvasHelper.GetOrCreatePopup<UiLockNotification>();
			lockScreen.Title = title;
			lockScreen.Message = message;
			return lockScreen;
		}



		public UiReward ShowReward(Dictionary<string, int> reward) {
			UiReward rewards = UiCanvasHelper.GetOrCreatePopup<UiReward>();
			rewards.SetRewards(reward);
			return rewards;
		}

		/// <summary>
		/// Wraps one item in a single-entry dictionary. A null itemTemplateId makes Dictionary.Add
		/// throw ArgumentNullException.
		/// </summary>
		public UiReward ShowReward(string itemTemplateId, int count) {
			Dictionary<string, int> reward = new Dictionary<string, int>();
			reward.Add(itemTemplateId, count);
			return ShowReward(reward);
		}

		/// <summary>
		/// Only events with a positive AttemptedValue go through AddOrIncrement, keyed by
		/// ItemTemplateId. For events {gold 5, gems 0, gems -2}, only the gold entry reaches the
		/// popup, and an empty or all-nonpositive sequence gives an empty dictionary.
		/// </summary>
		public UiReward ShowReward(IEnumerable<ItemsChangedEvent> events) {
			Dictionary<string, int> rewards = new Dictionary<string, int>();
			foreach ( ItemsChangedEvent itemsChangedEvent in events.Where(e=>e.AttemptedValue>0) ) {
				rewards.AddOrIncrement(itemsChangedEvent.ItemTemplateId, itemsChangedEvent.AttemptedValue);
			}
			return ShowReward(rewards);
		}

		/// <summary>
		/// Unlike the sequence overload, this does not filter, so a zero or negative AttemptedValue
		/// is passed through as it is.
		/// </summary>
		public UiReward ShowReward(ItemsChangedEvent itemChangedEvent) {
			Dictionary<string, int> reward = new Dictionary<string, int> {
				{itemChangedEvent.ItemTemplateId, itemChangedEvent.AttemptedValue}
			};
			return ShowReward(reward);
		}

	}
}
