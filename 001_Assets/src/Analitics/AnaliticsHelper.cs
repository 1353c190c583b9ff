/*
 * Collects game events from the UI and forwards each one to two analytics backends in turn,
 * usually with the player's level and sometimes the rating read from the profile. Many events
 * arrive in two steps. First, a setter such as OpenCase, CasinoSpin, TryClanCardRequest or
 * SetMyCar records context in fields. Then a later call such as RewardsToShow,
 * ClanCardDonateSuccess or BattleStarted sends the event and, in most cases, clears that context.
 * ChangeCurrentScreen keeps a two-deep screen history that the gold and car purchase events read.
 * Because this state is shared across calls, each send depends on its setters having run first and
 * on no other flow overwriting them in between.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.UI;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Analitics {
    public class AnaliticsHelper {
	    private GameAnaliticsHelper gameAnalitics;
        private UnityAnaliticsHelper unityAnalitics;

        private UiManager uiManager;

        /// <summary>
        /// currentScreen and prevScreen form the screen history, shifted on every
        /// ChangeCurrentScreen; Loading is the starting value for both.
        /// </summary>
        private UiScreen currentScreen = UiScreen.Loading;
        private UiScreen prevScreen = UiScreen.Loading;
        /// <summary>
        /// Holds the screen captured by BuyForGold; Loading acts as the "nothing captured" value
        /// and is restored once CheckHardExchange consumes it.
        /// </summary>
        private UiScreen prevScreenBuyForGold = UiScreen.Loading;
        /// <summary>
        /// Recomputed on every screen change and true only for the change that lands on the screen
        /// captured by BuyForGold; read by SendCarPurchase.
        /// </summary>
        private bool isHardExchange = false;

        /// <summary>
        /// -1 means no discard is pending; SetDailyQuest reports a change only for a slot that
        /// matches this value.
        /// </summary>
        private int discardDailyQuestSlot = -1;
        private string discardDailyQuestIdFrom = string.Empty;
	    private string completedDailyQuestId = string.Empty;
        /// <summary>
        /// Passed unchanged into the daily quest completion event, so it stays -1 there until
        /// SetNumberOfActiveDailyQuests is called.
        /// </summary>
        private int activeDailyQuestCount = -1;
        private bool freeSpin = false;
        private bool adsSpin = false;
	    /// <summary>
	    /// A non-empty caseId or shopCaseId makes RewardsToShow send a case-opened event;
	    /// SendCaseOpened clears all three case ids afterwards.
	    /// </summary>
	    private string caseId = string.Empty;
        private string boostedCaseId = string.Empty;
        private string shopCaseId = string.Empty;
	    /// <summary>
	    /// Non-empty while a casino spin is pending; RewardsToShow checks it only after the case
	    /// and daily quest contexts.
	    /// </summary>
	    private string currentBetId = string.Empty;
	    private string goldBuyId = string.Empty;
	    private string playerCarId = string.Empty;
        private string opponentCarId = string.Empty;
	    private string currentTutorialStep;
	    /// <summary>
	    /// These lists are replaced by reference in SetMyPlaycards and SetOpponentPlaycards and
	    /// cleared in place after a battle-end event, so the list the caller passed in is emptied
	    /// as well.
	    /// </summary>
	    private List<string> playerPlaycards = new List<string>();
	    private List<string> opponentPlaycards = new List<string>();

        /// <summary>
        /// Both backends receive the same test-mode flag. The manager must already expose
        /// StrategyGameInstance.ProfileInfo before events are sent, because nearly every send reads
        /// the level from it.
        /// </summary>
        public AnaliticsHelper(UiManager manager, bool testMode) {
		    gameAnalitics = new GameAnaliticsHelper(testMode);
            unityAnalitics = new UnityAnaliticsHelper(testMode);

            uiManager = manager;
        }

		/// <summary>
		/// Clan card context written by the Try* methods and read by the matching *Success method.
		/// Requests and donations share the first four fields, so whichever Try call ran last
		/// supplies the values.
		/// </summary>
		private string clanCardId;
		private int clanCardLevel;
		private int clanCardAmmount;
		private float clanDaysInClan;
		private int clanNumberInRequest;
		private bool clanFinishedRequest;
		private int clanUserReward;

		public void ClanCreateUiOpen() {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			gameAnalitics.ClanCreateUiOpen(level);
            unityAnalitics.ClanCreateUiOpen(level);
		}

		public void ClanCreated(int clanCreatePrice, string clanType, string clanRequirements, string clanCountry, string clanIcon) {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			gameAnalitics.ClanCreated(clanCreatePrice, clanType, clanRequirements, clanCountry, clanIcon, level);
            unityAnalitics.ClanCreated(clanCreatePrice, clanType, clanRequirements, clanCountry, clanIcon, level);
        }

		public void ClanEdited(int clanEditPrice, string clanType, string clanRequirements, string clanCountry, string clanIcon) {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			gameAnalitics.ClanEdited(clanEditPrice, clanType, clanRequirements, clanCountry, clanIcon, level);
            unityAnalitics.ClanEdited(clanEditPrice, clanType, clanRequirements, clanCountry, clanIcon, level);
        }

		public void ClanJoined(string clanType, string clanRequirements, string clanCountry, string clanIcon) {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.ClanJoined(clanType, clanRequirements, clanCountry, clanIcon, level);
            unityAnalitics.ClanJoined(clanType, clanRequirements, clanCountry, clanIcon, level);
        }

		public void TryClanCardRequest(string cardId, int cardLevel, int cardAmmount, float daysInClan) {
			clanCardId = cardId;
			clanCardLevel = cardLevel;
			clanCardAmmount = cardAmmount;
			clanDaysInClan = daysInClan;
		}

		/// <summary>
		/// Sends whatever the last TryClanCardRequest or TryClanDonatePlayCard stored. The fields
		/// are not cleared, so a second success call repeats the same values.
		/// </summary>
		public void ClanCardRequestSuccess() {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			int userRating = uiManager.StrategyGameInstance.ProfileInfo.Score;
			gameAnalitics.ClanCardRequest(clanCardId, clanCardLevel, clanCardAmmount, clanDaysInClan, level, userRating);
			unityAnalitics.ClanCardRequest(clanCardId, clanCardLevel, clanCardAmmount, clanDaysInClan, level, userRating);
		}

        /// <summary>
        /// Stores the donation context only; nothing is sent until ClanCardDonateSuccess is called.
        /// </summary>
        public void TryClanDonatePlayCard(string cardId, int cardLevel, int cardAmmount, float daysInClan, int numberInRequest, bool finishedRequest, int userReward) {
			clanCardId = cardId;
			clanCardLevel = cardLevel;
			clanCardAmmount = cardAmmount;
			clanDaysInClan = daysInClan;
			clanNumberInRequest = numberInRequest;
			clanFinishedRequest = finishedRequest;
			clanUserReward = userReward;
		}

        public void ClanCardDonateSuccess() {
			int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			int userRating = uiManager.StrategyGameInstance.ProfileInfo.Score;
			gameAnalitics.ClanCardDonate(clanCardId, clanCardLevel, clanCardAmmount, clanDaysInClan, level, userRating, clanNumberInRequest, clanFinishedRequest, clanUserReward);
			unityAnalitics.ClanCardDonate(clanCardId, clanCardLevel, clanCardAmmount, clanDaysInClan, level, userRating, clanNumberInRequest, clanFinishedRequest, clanUserReward);
		}

		/// <summary>
		/// Remembers the step so that hints shown afterwards are named after it.
		/// </summary>
		public void TutorialStepStarted(string stepId) {
			currentTutorialStep = stepId;
			SendTutorialStep(stepId);
		}
		
		/// <summary>
		/// Hint indices arrive zero-based and are reported one-based: step "S" with hintIndex 0 is
		/// sent as "S_hint_1". If no step has started yet, the null step concatenates as empty, so
		/// the name begins with "_hint_".
		/// </summary>
		public void TutorialHintShow(int hintIndex) {
			hintIndex++;
			SendTutorialStep(currentTutorialStep + "_hint_" + hintIndex);
		}
		
	    /// <summary>
	    /// Captures the screen before the current one, so that the next screen change can detect a
	    /// return to it (see CheckHardExchange).
	    /// </summary>
	    public void BuyForGold() {
		    prevScreenBuyForGold = prevScreen;
        }

        /// <summary>
        /// The history shifts before CheckHardExchange compares the new screen. The daily quest
        /// page event fires on every entry to that screen, including a repeated change to the same
        /// screen.
        /// </summary>
        public void ChangeCurrentScreen(UiScreen screen) {
            prevScreen = currentScreen;
            currentScreen = screen;

            CheckHardExchange();
            
            if (currentScreen == UiScreen.UiDailyQuests) {
                SendDailyQuestPageOpened();
            }
        }

        /// <summary>
        /// isHardExchange reflects the most recent screen change, not anything about this
        /// particular purchase.
        /// </summary>
        public void SendCarPurchase(string carId, int price, string carQuality) {
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendCarPurchase(carId, level, price, isHardExchange, carQuality);
            unityAnalitics.SendCarPurchase(carId, level, price, isHardExchange, carQuality);
        }
        
        /// <summary>
        /// Only records the discard; the change event is sent later, when SetDailyQuest fills the
        /// same slot.
        /// </summary>
        public void DiscardDailyQuest(int slot, string questChangedFrom) {
            discardDailyQuestIdFrom = questChangedFrom;
            discardDailyQuestSlot = slot;
        }

        /// <summary>
        /// Example: DiscardDailyQuest(2, "A") followed by SetDailyQuest(2, "B") sends a change from
        /// A to B for slot 2 and resets the pending state. SetDailyQuest for any other slot sends
        /// nothing and leaves the pending discard in place.
        /// </summary>
        public void SetDailyQuest(int slot, string questChangedTo) {
            if (slot == discardDailyQuestSlot) {
                SendDailyQuestChange(slot, discardDailyQuestIdFrom, questChangedTo);
                discardDailyQuestSlot = -1;
                discardDailyQuestIdFrom = string.Empty;
            }
        }

        public void SetNumberOfActiveDailyQuests(int count) {
            activeDailyQuestCount = count;
        }

        /// <summary>
        /// Only stored here; the completion event waits for RewardsToShow so that the money reward
        /// can be attached to it.
        /// </summary>
        public void CompleteDailyQuest(string questId) {
            completedDailyQuestId = questId;
        }

        /// <summary>
        /// Sorts a reward set (item key to amount) into currency totals and per-category
        /// dictionaries, then sends at most one event, chosen by whichever context is pending.
        /// </summary>
        public void RewardsToShow(Dictionary<string, int> rewards) {
		    int money = 0;
		    int gold = 0;
		    int details = 0;

		    Dictionary<string, int> items = new Dictionary<string, int>();
		    Dictionary<string, int> playCards = new Dictionary<string, int>();
		    Dictionary<string, int> cars = new Dictionary<string, int>();
		    Dictionary<string, int> talents = new Dictionary<string, int>();
            foreach(var reward in rewards) {
		        // Keys that have no item template are skipped entirely.
		        ItemTemplate targetItem = uiManager.StrategyGameInstance.GameData.GetItemTemplate(reward.Key);
                if (targetItem == null) continue;
                // The three currencies take the reward value directly, so a later entry that
                // resolves to the same currency overwrites the total rather than adding to it.
                switch (targetItem.Id) {
                    case "Money":
                        money = reward.Value;
                        continue;
                    case "RealMoney":
                        gold = reward.Value;
                        continue;
                    case "WeaponParts":
                        details = reward.Value;
                        continue;
                }
			    // Remaining ids are tried as talent, then playcard, then car, and otherwise fall
			    // into the generic item bucket. Amounts of 1 or less, including 0 and negatives,
			    // are recorded as 1. If several keys resolve to the same template id, only the
			    // first is kept.
			    if (uiManager.StrategyGameInstance.GameData.HasTalentTemplate(targetItem.Id)) {
					if (!talents.ContainsKey(targetItem.Id))
						talents[targetItem.Id] = reward.Value <= 1 ? 1 : reward.Value;
				}
			    else if (uiManager.StrategyGameInstance.GameData.HasPlaycardTemplate(targetItem.Id)) {
				    if (!playCards.ContainsKey(targetItem.Id))
					    playCards[targetItem.Id] = reward.Value <= 1 ? 1 : reward.Value;
			    }
			    else if (uiManager.StrategyGameInstance.GameData.HasCarTemplate(targetItem.Id)) {
				    if (!cars.ContainsKey(targetItem.Id)) 
					    cars[targetItem.Id] = reward.Value <= 1 ? 1 : reward.Value;
			    }
			    else if (!items.ContainsKey(targetItem.Id)) {
				    items[targetItem.Id] = reward.Value <= 1 ? 1 : reward.Value;
			    }

            }

            // Priority is case, then daily quest, then casino spin. If none of these contexts is
            // set, the rewards are not reported.
            if (!string.IsNullOrEmpty(caseId) || !string.IsNullOrEmpty(shopCaseId)) {
                SendCaseOpened(money, gold, details, items, playCards, talents, cars);
            }
            else if (!string.IsNullOrEmpty(completedDailyQuestId)) {
                SendDailyQuestCompleted(completedDailyQuestId, money, activeDailyQuestCount);
            }
            else if (!string.IsNullOrEmpty(currentBetId)) {
                SendCasinoWheelReward(money, gold, details, items, playCards, talents, cars);
            }
	    }

        public void RecrutingPlaycard(string playcardId, int alreadyHave, int price, bool buyAll) {
            SendPlaycardRecruting(playcardId, alreadyHave, price, buyAll);
        }

        public void BuyWeapon(string weaponId, int alreadyHave, int price) {
            SendBuyWeapon(weaponId, alreadyHave, price);
        }

        public void BuyDetails(int alreadyHave, int price, bool buyAll) {
            SendBuyDetails(alreadyHave, price, buyAll);
        }

        public void BoostOpenCase(string id) {
            boostedCaseId = id;
        }

        public void OpenCase(string id) {
            caseId = id;
        }

        public void OpenShopCase(string id) {
            shopCaseId = id;
        }

        public void CasinoSpin(string betId, bool free, bool ads) {
            currentBetId = betId;
            freeSpin = free;
            adsSpin = ads;
        }

		public void BuyGold(string goldId) {
            goldBuyId = goldId;
            TryingToBuyGold();
        }

        /// <summary>
        /// Returns early when no gold purchase is pending. A completion with no earlier BuyGold, or
        /// a repeat after SendBuyGold has cleared the id, is therefore not counted.
        /// </summary>
        public void BuyGoldCompleted() {
			if (string.IsNullOrEmpty(goldBuyId))
				return;
            // The counter defaults to -1 when absent, so the first completed purchase stores and
            // reports 0, which GameAnaliticsHelper reports as a first purchase.
            int purchaseCount = uiManager.CustomState.GetInt("PurchaseCount", -1);
            purchaseCount++;
            uiManager.CustomState.SetCustomState("PurchaseCount", purchaseCount, true);
            SendBuyGold(purchaseCount);
        }
        
        /// <summary>
        /// Sends only when both cars have been set since the last battle start. SendBattleStarted
        /// clears them, so calling this again without new SetMyCar/SetOpponentCar calls sends
        /// nothing.
        /// </summary>
        public void BattleStarted(int playerLevel, int playerRating, int opponentLevel, int opponentRating) {
            if (!string.IsNullOrEmpty(playerCarId) && !string.IsNullOrEmpty(opponentCarId)) {
	            SendBattleStarted(playerLevel, playerRating, opponentLevel, opponentRating);
            }
        }

        public void BattleFinished(string endType) {
		    // Requires both playcard lists to be non-null and non-empty; SendBattleFinished clears
		    // them after sending.
		    if (playerPlaycards != null && opponentPlaycards != null && opponentPlaycards.Count > 0 && playerPlaycards.Count > 0) {
			    SendBattleFinished(endType);
		    }	
	    }
	    
	    public void SetMyPlaycards(List<string> playcards) {
		    this.playerPlaycards = playcards;
	    }
	    
	    public void SetOpponentPlaycards(List<string> playcards) {
		    this.opponentPlaycards = playcards;
	    }

        public void SetMyCar(string carId) {
		    this.playerCarId = carId;
        }

        public void SetOpponentCar(string carId) {
		    this.opponentCarId = carId;
        }
	    
	    /// <summary>
	    /// The attempt count for each step name is kept in PlayerPrefs and reads as 0 when absent.
	    /// The value before the increment is sent, so the first time a step is seen it reports 0
	    /// and the second time 1.
	    /// </summary>
	    private void SendTutorialStep(string tutorialStep) {
		    var attemps = PlayerPrefs.GetInt(tutorialStep);
		    gameAnalitics.SendTutorialStep(tutorialStep, attemps);
		    unityAnalitics.SendTutorialStep(tutorialStep, attemps);
		    attemps++;
		    PlayerPrefs.SetInt(tutorialStep, attemps);
	    }
        
        private void SendBattleStarted(int playerLevel, int playerRating, int opponentLevel, int opponentRating) {
            gameAnalitics.SendBattleStarted(playerLevel, playerRating, opponentLevel, opponentRating, playerCarId, opponentCarId);
            unityAnalitics.SendBattleStarted(playerLevel, playerRating, opponentLevel, opponentRating, playerCarId, opponentCarId);
            playerCarId = string.Empty;
            opponentCarId = string.Empty;
        }

        private void SendBattleFinished(string endType) {
            gameAnalitics.SendBattleFinished(endType, playerPlaycards, opponentPlaycards);
            unityAnalitics.SendBattleFinished(endType, playerPlaycards, opponentPlaycards);
            playerPlaycards.Clear();
            opponentPlaycards.Clear();
        }

        private void TryingToBuyGold() {
			Debug.LogError("TryingToBuyGold " + goldBuyId);
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            int rating = uiManager.StrategyGameInstance.ProfileInfo.Score;
            // The source screen is prevScreen, the screen before the current one at the time
            // BuyGold is called.
            gameAnalitics.SendTryBuyGold(goldBuyId, level, prevScreen.ToString(), rating);
            unityAnalitics.SendTryBuyGold(goldBuyId, level, prevScreen.ToString(), rating);
        }

        private void SendBuyGold(int purchaseCount) {
			Debug.LogError("SendBuyGold " + goldBuyId + " purchaseCount " + purchaseCount);
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            int rating = uiManager.StrategyGameInstance.ProfileInfo.Score;
            // prevScreen is read again at completion, so screen changes between BuyGold and
            // BuyGoldCompleted can change the reported source.
            gameAnalitics.SendBuyGold(goldBuyId, level, purchaseCount, prevScreen.ToString(), rating);
            unityAnalitics.SendBuyGold(goldBuyId, level, purchaseCount, prevScreen.ToString(), rating);
            goldBuyId = string.Empty;
        }


        private void SendCasinoWheelReward(int moneyCount, int goldCount, int detailsCount, Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars) {
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
			// A free spin wins over an ads spin; otherwise the bet id itself becomes the spin
			// type. For example, free=false and ads=true gives "ads".
			string spinType = freeSpin ? "free" : (adsSpin ? "ads" : currentBetId);
			gameAnalitics.SendCasinoWheelReward(spinType, level, moneyCount, goldCount, detailsCount, items, playcards, talants, cars);
            unityAnalitics.SendCasinoWheelReward(spinType, level, moneyCount, goldCount, detailsCount, items, playcards, talants, cars);
            currentBetId = string.Empty;
            freeSpin = false;
            adsSpin = false;
        }

        private void SendCaseOpened(int moneyCount, int goldCount, int detailsCount, Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars) {
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            // A shop case id takes precedence; otherwise both branches yield caseId. The force
            // flag sent alongside is simply whether caseId equals boostedCaseId.
            string id = !string.IsNullOrEmpty(shopCaseId) ? shopCaseId : ((caseId == boostedCaseId) ? boostedCaseId : caseId);
		    gameAnalitics.SendCaseOpened(id, level, !string.IsNullOrEmpty(shopCaseId), caseId == boostedCaseId, moneyCount, goldCount, detailsCount, items, playcards, talants, cars);
            unityAnalitics.SendCaseOpened(id, level, !string.IsNullOrEmpty(shopCaseId), caseId == boostedCaseId, moneyCount, goldCount, detailsCount, items, playcards, talants, cars);
            caseId = string.Empty;
            boostedCaseId = string.Empty;
            shopCaseId = string.Empty;
		}

		private void SendBuyWeapon(string weaponId, int alreadyHave, int price) {
			var level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendBuyWeapon(level, weaponId, alreadyHave, price);
            unityAnalitics.SendBuyWeapon(level, weaponId, alreadyHave, price);
        }

		private void SendBuyDetails(int alreadyHave, int price, bool buyAll) {
			var level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendBuyDetails(level, alreadyHave, price, buyAll);
            unityAnalitics.SendBuyDetails(level, alreadyHave, price, buyAll);
        }

		private void SendPlaycardRecruting(string playcardId, int alreadyHave, int price, bool buyAll) {
			var level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendPlaycardRecruting(level, playcardId, alreadyHave, price, buyAll);
            unityAnalitics.SendPlaycardRecruting(level, playcardId, alreadyHave, price, buyAll);
		}

        private void SendDailyQuestCompleted(string questId, int money, int activeQuestCount) {
            var level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendDailyQuestCompleted(level, questId, money, activeQuestCount);
            unityAnalitics.SendDailyQuestCompleted(level, questId, money, activeQuestCount);
            completedDailyQuestId = string.Empty;
        }

        private void SendDailyQuestChange(int slot, string questChangedFrom, string questChangedTo) {
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendDailyQuestChange(slot, questChangedFrom, questChangedTo, level);
            unityAnalitics.SendDailyQuestChange(slot, questChangedFrom, questChangedTo, level);
        }

        private void SendDailyQuestPageOpened() {
            int level = uiManager.StrategyGameInstance.ProfileInfo.Level;
            gameAnalitics.SendDailyQuestPageOpened(level);
            unityAnalitics.SendDailyQuestPageOpened(level);
        }

        /// <summary>
        /// A screen change back to the screen recorded by BuyForGold sets the flag and resets the
        /// marker to Loading, so the flag stays true for that single change only.
        /// </summary>
        private void CheckHardExchange() {
            isHardExchange = currentScreen == prevScreenBuyForGold;
            if (isHardExchange) prevScreenBuyForGold = UiScreen.Loading;
        }
    }
}
