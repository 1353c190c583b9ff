/*
 * Formats game events into colon-separated design event names for the GameAnalytics SDK and sends
 * each with one numeric value, usually the player level or a price. The constructor applies test
 * mode first. The only state is the previous tutorial step, which lets SendTutorialStep close one
 * progression step as the next one starts.
 */
using GameAnalyticsSDK;
using System.Collections.Generic;
using UnityEngine;

namespace Analitics {

    public class GameAnaliticsHelper {

		private string prevTutorialStep;

		public GameAnaliticsHelper(bool testState) {
            GameAnalyticsSDK.GameAnalytics.SetTestMode(testState);
            GameAnalyticsSDK.GameAnalytics.CanInit();
        }

		public void ClanCreateUiOpen(int userLevel) {
            var section = "ClanCreateUiOpen";

            GameAnalytics.NewDesignEvent(section, userLevel);
		}

		public void ClanCreated(
			int clanCreatePrice,
			string clanType,
			string clanRequirements,
			string clanCountry,
			string clanIcon,
			int userLevel
		) {
            // Example: type "open", requirements "none", country "US" and icon "3" give
            // "ClanCreated:open:none:US:3", sent with the user level as the value. A colon inside
            // any field would shift the parts after it.
            var section = $"ClanCreated:{clanType}:{clanRequirements}:{clanCountry}:{clanIcon}";
			
            GameAnalytics.NewDesignEvent(section, userLevel);
		}

		public void ClanEdited(
			int clanEditPrice,
			string clanType,
			string clanRequirements,
			string clanCountry,
			string clanIcon,
			int userLevel
		) {
            var section = $"ClanEdited:{clanType}:{clanRequirements}:{clanCountry}:{clanIcon}";
			
			GameAnalytics.NewDesignEvent(section, userLevel);
		}

		public void ClanJoined(
			string clanType,
			string clanRequirements,
			string clanCountry,
			string clanIcon,
			int userLevel
		) {
            var section = $"ClanJoined:{clanType}:{clanRequirements}:{clanCountry}:{clanIcon}";
			
			GameAnalytics.NewDesignEvent(section, userLevel);
		}

		public void ClanCardRequest(
			string cardId,
			int cardLevel,
			int cardAmmount,
			float daysInClan,
            int userLevel,
            int userRating
		) {
            // daysInClan is a float formatted with the current culture by interpolation, so 1.5
            // can appear as "1,5" on some devices.
            var section = $"ClanCardReq:{cardId}:{cardLevel}:{cardAmmount}:{daysInClan}";

            GameAnalytics.NewDesignEvent(section, userLevel);
		}

        public void ClanCardDonate(
			string cardId,
			int cardLevel,
			int cardAmmount,
			float daysInClan,
			int userLevel,
			int userRating,
			int numberInRequest, 
			bool finishedRequest,
			int userReward
		) {
            var section = $"ClanCardDonate:{cardId}:{cardLevel}:{cardAmmount}:{daysInClan}";

            GameAnalytics.NewDesignEvent(section, userLevel);
        }

		public void SendCarPurchase(string carId, int userLevel, int price, bool isHardExchange, string carQuality) {
			// The price is the event value; the level and hard-exchange flag go into the name,
			// with the bool written as "True" or "False".
			string eventDescription = $"CarBuy:{carId}:{userLevel}:{isHardExchange}:{carQuality}";
            GameAnalytics.NewDesignEvent(eventDescription, price);
        }

        public void SendDailyQuestPageOpened(int userLevel) {
            string eventDescription = "DailyQuestUiOpen";
            GameAnalytics.NewDesignEvent(eventDescription, userLevel);
        }

        public void SendDailyQuestChange(int slot, string questChangedFrom, string questChangedTo, int userLevel) {
            string eventDescription = $"DailyQuestChange:{questChangedFrom}:{questChangedTo}:{userLevel}";
            // The slot number, not the level, is the event value here; the level goes into the
            // name.
            GameAnalytics.NewDesignEvent(eventDescription, slot);
        }

        public void SendDailyQuestCompleted(int userLevel, string questId, int money, int activeQuestCount) {
            string eventDescription = $"DailyQuestReward:{questId}:{userLevel}:{activeQuestCount}";
            // The money reward from RewardsToShow is the value; the active quest count may be -1
            // if it was never set.
            GameAnalytics.NewDesignEvent(eventDescription, money);
        }

        public void SendPlaycardRecruting(int userLevel, string playcardId, int alreadyHave, int price, bool buyAll) {
			string items = $"{playcardId}:{alreadyHave}:{buyAll}:{userLevel}";
			string eventDescription = $"Recrutinge:{items}";
            GameAnalytics.NewDesignEvent(eventDescription, price);
        }

        public void SendBuyWeapon(int userLevel, string weaponId, int alreadyHave, int price) {
            var eventDescription = $"BuyWeapon:{weaponId}:{userLevel}";
            GameAnalytics.NewDesignEvent(eventDescription, price);
		}

		public void SendBuyDetails(int userLevel, int alreadyHave, int price, bool buyAll) {
            var eventDescription = $"BuyDetails:{alreadyHave}:{buyAll}:{userLevel}";
            GameAnalytics.NewDesignEvent(eventDescription, price);
		}

        public void SendCaseOpened(string caseId, int userLevel, bool fromShop, bool force, int moneyCount, int goldCount, int detailsCount, Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars) {
		    // Shop takes precedence over force. For example, fromShop=false, force=true, caseId
		    // "c1" and level 5 give "CaseOpenForce:c1:5", with the money count as the value.
		    string type = fromShop ? "CaseOpenShop" : (force ? "CaseOpenForce" : "CaseOpenReqular");
			type = $"{type}:{caseId}:{userLevel}";
            GameAnalytics.NewDesignEvent(type, moneyCount);
        }

        public void SendCasinoWheelReward(string betId, int userLevel, int moneyCount, int goldCount, int detailsCount, Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars) {
            var eventDescription = $"CasinoSpin:{betId}:{userLevel}";
            GameAnalytics.NewDesignEvent(eventDescription, moneyCount);
        }

        public void SendBuyGold(string goldId, int userLevel, int alreadyHave, string fromScreen, int rating) {
            string eventDescription = string.Empty;
			// alreadyHave is the purchase counter from AnaliticsHelper. A value of 0 or less names
			// a first purchase and omits the count: ("g1", "Shop", 0, 500) gives
			// "FirstGoldBuy:g1:Shop:500", while a count of 2 gives "GoldBuy:g1:Shop:2:500".
			eventDescription = alreadyHave <= 0 ? $"FirstGoldBuy:{goldId}:{fromScreen}:{rating}" : $"GoldBuy:{goldId}:{fromScreen}:{alreadyHave}:{rating}";
            GameAnalytics.NewDesignEvent(eventDescription, userLevel);
        }

        public void SendTryBuyGold(string goldId, int userLevel, string fromScreen, int rating) {
            string eventDescription = string.Empty;
            eventDescription = $"TryGoldBuy:{goldId}:{fromScreen}:{rating}";
            GameAnalytics.NewDesignEvent(eventDescription, userLevel);
        }

        public void SendBattleStarted(int playerLevel, int playerRating, int opponentLevel, int opponentRating, string playerCarId, string opponentCardId) {
			string events = $"{playerLevel}:{opponentLevel}:{playerCarId}:{opponentCardId}";
			string eventDescription = $"BattleStart:{events}";
            // The player's rating is the value; the levels and both car ids go into the name.
            GameAnalytics.NewDesignEvent(eventDescription, playerRating);
		}
        
        public void SendBattleFinished(string endType, List<string> playerPlaycards, List<string> opponentPlaycards) {
            var eventDescription = $"BattleEnd";
		    // Maps the end type to a code: "Win" is 1, "Lose" is 2, and any other string,
		    // including null, is 3.
		    var playerWon = endType == "Win" ? 1 : (endType == "Lose" ? 2 : 3);
		    GameAnalytics.NewDesignEvent(eventDescription, playerWon);
		}
	
		/// <summary>
		/// Each call closes the previous step as Complete and opens this one as Start, in the
		/// "Tutorial" progression when attemps is 0 or less and "Tutorial_Repeat" otherwise. The
		/// close uses the new step's attempt count. The design event value is 1 for attempt 0 and
		/// the count itself otherwise: 0 gives 1, 3 gives 3.
		/// </summary>
		public void SendTutorialStep(string tutorialStep, int attemps) {
			if (!string.IsNullOrEmpty(prevTutorialStep)) {
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, attemps <= 0 ? "Tutorial" : "Tutorial_Repeat", prevTutorialStep);
			}
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, attemps <= 0 ? "Tutorial" : "Tutorial_Repeat", tutorialStep);
			prevTutorialStep = tutorialStep;	
			var eventDescription = attemps <= 0 ? $"Tutorial:{tutorialStep}" : $"Tutorial_Repeat:{tutorialStep}";
            GameAnalytics.NewDesignEvent(eventDescription, attemps <= 0 ? 1 : attemps);
		}
    }
}
