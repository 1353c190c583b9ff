/*
 * Reports player actions in clans, daily quests, shop, cases, roulette, in-app purchases, battles
 * and the tutorial as Unity Analytics custom events. Each public method first checks the test-mode
 * guard. It then fills a dictionary that maps parameter names to values and passes it with an
 * event name to Analytics.CustomEvent. The only shared state is the two flags, set when the object
 * is built. The methods do not call one another and can run in any order. Some of them pick the
 * event name, or add optional parameters, based on their arguments.
 */
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace Analitics{
    public class UnityAnaliticsHelper
    {
        /// <summary>
        /// Set once by the constructor. When true, every send method returns early unless
        /// sendInTestMode is also true.
        /// </summary>
        private bool testMode;
        /// <summary>
        /// Private, and assigned nowhere in this class, so it keeps its default false. With
        /// testMode on, every method therefore returns without calling CustomEvent.
        /// </summary>
        private bool sendInTestMode;
        
        /// <summary>
        /// Takes only the test flag. The constructor is the only place either flag is set.
        /// </summary>
        public UnityAnaliticsHelper(bool testState)
        {
            testMode = testState;
        }
        
        public void ClanCreateUiOpen(int userLevel)
        {
            // Every method opens with this guard. The event is dropped only when testMode is true
            // and sendInTestMode is false; any other combination sends it.
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "clan_create_ui_open";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", userLevel}
            };
            
            // The return value of CustomEvent is ignored, so callers get no signal about whether
            // the event was accepted.
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// Sends the same six parameter keys as ClanEdited; only the event name differs.
        /// </summary>
        public void ClanCreated(int clanCreatePrice, string clanType, string clanRequirements, string clanCountry, string clanIcon, int userLevel)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Clan_create";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", userLevel},
                {"Clan_create_price", clanCreatePrice},
                {"Clan_settings_type", clanType},
                {"Clan_settings_req", clanRequirements},
                {"Clan_settings_country", clanCountry},
                {"Clan_settings_icon", clanIcon}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void ClanEdited(int clanCreatePrice, string clanType, string clanRequirements, string clanCountry, string clanIcon, int userLevel)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Clan_edit";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", userLevel},
                {"Clan_create_price", clanCreatePrice},
                {"Clan_settings_type", clanType},
                {"Clan_settings_req", clanRequirements},
                {"Clan_settings_country", clanCountry},
                {"Clan_settings_icon", clanIcon}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }
        
        /// <summary>
        /// Uses the same clan settings keys as creation and editing, but sends no price.
        /// </summary>
        public void ClanJoined(string clanType, string clanRequirements, string clanCountry, string clanIcon, int userLevel)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Clan_join";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", userLevel},
                {"Clan_settings_type", clanType},
                {"Clan_settings_req", clanRequirements},
                {"Clan_settings_country", clanCountry},
                {"Clan_settings_icon", clanIcon}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// daysInClan is a float sent under the lifetime key, and userRating is sent under the rank
        /// key.
        /// </summary>
        public void ClanCardRequest(string cardId, int cardLevel, int cardAmmount, float daysInClan, int userLevel, int userRating)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Clan_cards_request";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"Clan_card_user_level", userLevel},
                {"Clan_card_requested_ID", cardId},
                {"Clan_card_requested_level", cardLevel},
                {"Clan_card_requested_amount", cardAmmount},
                {"Clan_card_user_rank", userRating},
                {"Clan_card_user_lifetime", daysInClan}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// Repeats the six request parameters and adds three more: numberInRequest, whether this
        /// donation finished the request, and the donor's reward.
        /// </summary>
        public void ClanCardDonate(string cardId, int cardLevel, int cardAmmount, float daysInClan, int userLevel, int userRating, 
            int numberInRequest, bool finishedRequest, int userReward)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Clan_cards_donate";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"Clan_card_user_level", userLevel},
                {"Clan_card_requested_ID", cardId},
                {"Clan_card_requested_level", cardLevel},
                {"Clan_card_requested_amount", cardAmmount},
                {"Clan_card_user_rank", userRating},
                {"Clan_card_user_lifetime", daysInClan},
                {"Clan_card_donated_consecutive", numberInRequest},
                {"Clan_card_donated_finished", finishedRequest},
                {"Clan_card_user_reward", userReward}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendCarPurchase(string carId, int userLevel, int price, bool isHardExchange, string carQuality)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Car_purchase";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"car_id", carId},
                {"user_level", userLevel},
                {"price", price},
                {"hard_exchange", isHardExchange},
                {"car_quality", carQuality}
            };
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        
        /// <summary>
        /// Has the same single-parameter shape as ClanCreateUiOpen; only the event name differs.
        /// </summary>
        public void SendDailyQuestPageOpened(int userLevel)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            
            string eventName = "daily_quest_ui_open";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", userLevel}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// slot is sent as the order of the changed quest. The from and to values are passed
        /// through as given.
        /// </summary>
        public void SendDailyQuestChange(int slot, string questChangedFrom, string questChangedTo, int userLevel)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            
            string eventName = "daily_quest_change";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"daily_quest_change_order", slot},
                {"daily_quest_change_from", questChangedFrom},
                {"daily_quest_change_to", questChangedTo},
                {"user_level", userLevel},
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// money is sent under the generic amount key, together with how many quests are active.
        /// </summary>
        public void SendDailyQuestCompleted(int userLevel, string questId, int money, int activeQuestCount)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            
            string eventName = "daily_quest_reward";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"daily_quest_id", questId},
                {"amount", money},
                {"daily_quests_active", activeQuestCount},
                {"user_level", userLevel},
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// alreadyHave is reported under consecutive_purchase, not as a separate count.
        /// </summary>
        public void SendPlaycardRecruting(int userLevel, string playcardId, int alreadyHave, int price, bool buyAll)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "recruting_done";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"ID", playcardId},
                {"price", price},
                {"consecutive_purchase", alreadyHave},
                {"buy_all", buyAll},
                {"user_level", userLevel}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendBuyWeapon(int userLevel, string weaponId, int alreadyHave, int price)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Gun_purchase_done";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"ID", weaponId},
                {"price", price},
                {"user_level", userLevel}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        /// <summary>
        /// Sends no item id; the event carries only price, count, the buy-all flag and the level.
        /// </summary>
        public void SendBuyDetails(int userLevel, int alreadyHave, int price, bool buyAll)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Parts_purchase_done";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"price", price},
                {"consecutive_purchase", alreadyHave},
                {"buy_all", buyAll},
                {"user_level", userLevel}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendCaseOpened(string caseId, int userLevel, bool fromShop, bool force, int moneyCount, int goldCount, int detailsCount, 
            Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName;
            // fromShop takes priority over force. When fromShop is true, the shop name is used
            // whatever force is; otherwise force chooses between the forced and regular names.
            if (!fromShop)
            {
                eventName = !force ? "case_open_reqular" : "case_open_force";
            }
            else
            {
                eventName = "case_open_shop";
            }
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"case_type_id", caseId}, 
                {"userLevel", userLevel}, 
                {"money", moneyCount}, 
                {"details", detailsCount}, 
                {"gold", goldCount}, 
            };
            // Flattens each reward dictionary into one parameter per entry, keyed by a prefix plus
            // the entry's key. For example, items {"a": 2} adds item_id_a = 2. The indexer
            // overwrites rather than throws on a repeated key, and the four distinct prefixes keep
            // the groups apart. A null dictionary throws here; an empty one adds nothing.
            foreach(var key in items.Keys)
                eventData["item_id_" + key] = items[key];
            foreach(var key in playcards.Keys)
                eventData["unit_id_" + key] = playcards[key];
            foreach(var key in talants.Keys)
                eventData["talent_id_" + key] = talants[key];
            foreach(var key in cars.Keys)
                eventData["car_id_" + key] = cars[key];
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendCasinoWheelReward(string betId, int userLevel, int moneyCount, int goldCount, int detailsCount,
            Dictionary<string, int> items, Dictionary<string, int> playcards, Dictionary<string, int> talants, Dictionary<string, int> cars)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            // The event name includes the bet id, so each bet is reported as its own event. A null
            // betId concatenates as empty, giving roulette_spin_.
            string eventName = "roulette_spin_" + betId;
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"userLevel", userLevel}, 
                {"money", moneyCount}, 
                {"details", detailsCount}, 
                {"gold", goldCount}, 
            };
            // Uses the same flattening as SendCaseOpened, with the same null and empty behaviour,
            // but sends no case id parameter.
            foreach(var key in items.Keys)
                eventData["item_id_" + key] = items[key];
            foreach(var key in playcards.Keys)
                eventData["unit_id_" + key] = playcards[key];
            foreach(var key in talants.Keys)
                eventData["talent_id_" + key] = talants[key];
            foreach(var key in cars.Keys)
                eventData["car_id_" + key] = cars[key];
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendBuyGold(string goldId, int userLevel, int alreadyHave, string fromScreen, int rating)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            // An alreadyHave of zero or less counts as a first purchase. For example, 0 sends
            // First_in_app_finished with no pay_count, while 3 sends In_app_purchase_finished with
            // pay_count 3.
            string eventName = alreadyHave <=0 ? "First_in_app_finished" : "In_app_purchase_finished";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"id", goldId},
                {"source", fromScreen},
                {"ELO_rating", rating},
                {"userLevel", userLevel}
            };
            if(alreadyHave > 0)
                eventData.Add("pay_count", alreadyHave);
            
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendTryBuyGold(string goldId, int userLevel, string fromScreen, int rating)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            // Sends the same keys as SendBuyGold minus pay_count, always under one fixed event
            // name.
            string eventName = "In_app_purchase_trying";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"id", goldId},
                {"source", fromScreen},
                {"ELO_rating", rating},
                {"userLevel", userLevel}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }
        
        /// <summary>
        /// opponentCardId is sent under the opponent car id key.
        /// </summary>
        public void SendBattleStarted(int playerLevel, int playerRating, int opponentLevel, int opponentRating, string playerCarId, string opponentCardId)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Battle_start";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_level", playerLevel},
                {"ELO_rating", playerRating},
                {"opponent_level", opponentLevel},
                {"opponent_ELO_rating", opponentRating},
                {"car_id", playerCarId},
                {"opponent_car_id", opponentCardId}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }
        
        /// <summary>
        /// endType is passed through as a string under user_win, with no mapping to a boolean.
        /// </summary>
        public void SendBattleFinished(string endType, List<string> playerPlaycards, List<string> opponentPlaycards)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            string eventName = "Battle_end";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"user_win", endType}
            };

            // Keys are built by left-to-right string concatenation, so index 0 gives player_01 and
            // index 1 gives player_11. Add never meets a repeated key, because appending 1 to
            // distinct indices still yields distinct strings. A null list throws on Count.
            int count = playerPlaycards.Count;
            for (int i = 0; i < count; ++i)
                eventData.Add("player_" + i + 1, playerPlaycards[i]);

            count = opponentPlaycards.Count;
            // Opponent keys have no underscore: index 0 gives opponent01 and index 2 gives
            // opponent21.
            for (int i = 0; i < count; ++i)
                eventData.Add("opponent" + i + 1, opponentPlaycards[i]);

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

        public void SendTutorialStep(string tutorialStep, int attemps)
        {
            if ( !this.sendInTestMode && this.testMode )
            {
                return;
            }
            
            // An attemps value of zero or less sends Tutorial with just the step. For example, 2
            // sends Tutorial_Repeat with the attempt count added.
            string eventName = attemps <=0 ? "Tutorial" : "Tutorial_Repeat";
            Dictionary<string, object> eventData = new Dictionary<string, object>
            {
                {"tutorial_step", tutorialStep}
            };
            if(attemps>0)
                eventData.Add("tutorial_repeat_attemts", attemps);
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }

    }
}
