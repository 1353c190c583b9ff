/*
 * Shows the player's daily quests in a pooled list padded to three slots, plus a countdown to the
 * discard reset. Initialize builds the pool before the first UpdateLots, which asks the game to
 * refresh quests and then refills the slots. EachSecondUpdate runs the countdown and refreshes
 * when it restarts; quest events refresh the list and item gains show reward pop-ups.
 */
using System;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Items;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Events;
using UnityEngine.UI;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("DailyQuests/UiDailyQuests")]
    public class UiDailyQuests: UiCanvas
    {
        [SerializeField] private UiDailyQuestElement dailyQuestElement;
        [SerializeField] private Text timerText;
        [SerializeField] private GameObject timer;

        /// <summary>
        /// Remaining time from the previous tick; it starts at zero, so the first positive reading
        /// also refreshes the list.
        /// </summary>
        private TimeSpan timeSpan;
        private UiPool<UiDailyQuestElement> questsPool;

        public override void Initialize()
        {
            base.Initialize();

            questsPool = new UiPool<UiDailyQuestElement>(dailyQuestElement);
            questsPool.Reset();

            UpdateLots();
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            // Shown on every tick, then hidden below once the countdown ends or the discard
            // cooldown has elapsed, e.g. with a one-hour cooldown and the last discard 90 minutes
            // ago it stays hidden.
            timer.Enable();

            var currentTime = GameWorld.Time.Span.Ticks;
            var lastTimeSpan = timeSpan;

            timeSpan = GameWorld.Strategy.DailyQuests.GetTimeToDailyQuestsDiscardReset(currentTime - GameWorld.Strategy.Player.GetPlayer().LastDailyQuestDiscardTime);

            if(timeSpan.Ticks <= 0 || currentTime - GameWorld.Strategy.Player.GetPlayer().LastDailyQuestDiscardTime >= StrategyGameInstance.GameData.DailyQuestSettings.DiscardCooldown.Ticks)
                timer.Disable();

            // More time left than on the last tick means the countdown restarted, so the quests
            // are refreshed.
            if (lastTimeSpan < timeSpan)
                UpdateLots();

            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
        }

        private void QuestWasDiscarded()
        {
            timer.Enable();
        }

        private void FillQuests()
        {
            questsPool.ResetEnumerator();

            int questsAmount = 0;

            foreach (var quest in GameWorld.Strategy.DailyQuests.List())
            {
                questsPool.GetNextElement().SetQuest(quest, questsPool.ActiveElementsCount);
                questsAmount++;
            }

            // Empty slots get a null quest until three elements are active; the analytics count
            // below includes only real quests.
            while (questsPool.ActiveElementsCount < 3)
            {
                questsPool.GetNextElement().SetQuest(null, questsPool.ActiveElementsCount);
            }

            UiManager.AnaliticsController.SetNumberOfActiveDailyQuests(questsAmount);
        }

        private void UpdateLots()
        {
            UiCommandsHelper.TryRefreshDailyQuests(StrategyGameInstance);
            FillQuests();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is DailyQuestDiscardedEvent || eventObject is DailyQuestBecameAvailableEvent)
                UpdateLots();

            if (eventObject is DailyQuestCompleteEvent)
            {
                QuestWasDiscarded();
                UpdateLots();
            }

            if (eventObject is ItemsChangedEvent itemsChangedEvent)
            {
                // RealMoney changes never show a reward pop-up; other items show one only when the
                // attempted amount is positive.
                if (itemsChangedEvent.ItemTemplateId == "RealMoney")
                    return;

                if (itemsChangedEvent.AttemptedValue > 0)
                    UiManager.PopUpHelper.ShowReward(itemsChangedEvent);
            }

        }
    }

}
