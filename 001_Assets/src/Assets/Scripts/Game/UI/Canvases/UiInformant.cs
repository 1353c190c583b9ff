/*
 * Shows the raid missions as a tab list, a card for the chosen mission, and a 3D scene with the
 * characters of a raid that is under way. Initialize puts the raid visuals prefab under
 * animationHolder and hooks up the buttons, then UpdateLots runs the expiry command and rebuilds
 * the tabs. When a tab is selected, the card takes its entity. If that raid is started but not
 * complete, its character assets load in a coroutine and a paid-complete button appears with its
 * boost cost. While raidNeedToCheck is set, EachSecondUpdate polls the current raid's process for
 * its end, and every tick it refreshes the reset timer; game events set the flag or rebuild the
 * list.
 */
namespace Assets.Scripts.Game.UI.Canvases {
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
    using Assets.Scripts.Game.UI.Items;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Commands.Strategy.Raids;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using global::Game.UI.Road;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [UiResource("Informant/UiInformant")]
    public class UiInformant : UiCanvas {

        [SerializeField]
        private Button button;

        [SerializeField]
        private Button paidComplete;

        [SerializeField]
        private Text paidCompleteLabel;

        [SerializeField]
        private UiItemTab missionItemTab;

        [SerializeField]
        private UiRaidMissionDataOwner card;

        [SerializeField]
        private GameObject animationHolder;

        [SerializeField]
        private Text titleLabel;

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private Text timerText;

        [SerializeField]
        private GameObject timer;

        /// <summary>
        /// Starts at the largest value, so on the first UpdateTimer call the new span can never be
        /// larger than the previous one, and no expiry check fires then.
        /// </summary>
        private TimeSpan timeSpan = TimeSpan.MaxValue;

        private UiTabPanel<UiTab> missionsTabPanel;

        private GameObject raidPref;

        private RaidVisuals raidVisuals;

        /// <summary>
        /// Data owner of the last selected started mission. PaidComplete and EachSecondUpdate read
        /// its ProcessComponent, and OnMissionSelected compares its Entity to skip reselection.
        /// </summary>
        private UiRaidMissionDataOwner currentRaidOwner = null;

        /// <summary>
        /// Set when a started raid is shown or a RaidMissionStartedEvent arrives, and cleared in
        /// RaidFinishedProcess. Only while it is set does EachSecondUpdate poll the process.
        /// </summary>
        private bool raidNeedToCheck = false;

        public override void Initialize() {
            base.Initialize();
            GameObject temp = UiResourcesHelper.Load<GameObject>("3DObjects/Raid/Raid");
            raidPref = Instantiate<GameObject>(temp);
            raidPref.transform.parent = animationHolder.transform;
            raidPref.transform.localScale = Vector3.one * 10;
            raidVisuals = raidPref.GetComponent<RaidVisuals>();

            missionsTabPanel = new UiTabPanel<UiTab>(missionItemTab, false);
            missionsTabPanel.OnTabSelected = OnMissionSelected;
            missionsTabPanel.OnClick.AddListener(OnRaidClick);

            button.onClick.AddListener(OpenMission);
            paidComplete.onClick.AddListener(PaidComplete);
            // The paid-complete button stays hidden until a started, incomplete mission is
            // selected.
            ChangePaidRaidCompleteStatus(false);

            UpdateLots();
            // Hidden until the first EachSecondUpdate, whose UpdateTimer writes the text and
            // enables it.
            timer.Disable();
        }

        /// <summary>
        /// Boosts the current raid's process for money. If the command's fast condition passes, it
        /// runs and the screen goes back to the idle background. If not, a not-enough-money popup
        /// is shown instead.
        /// </summary>
        private void PaidComplete()
        {
            var command = new BoostProcessCommand()
            {
                ProcessId = currentRaidOwner.ProcessComponent.Id
            };

            if (command.GetCondition().CheckFast(currentRaidOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.BoostProcessForMoneySuccesfull);
                currentRaidOwner.StrategyGameInstance.CommandProcessor.Execute<BoostProcessCommand>(command, null, null);
                ChangePaidRaidCompleteStatus(false);
                ChangeBackGroundState(true);
            }
            else
            {
                var costs = currentRaidOwner.GameWorld.Strategy.Processes.GetBoostCost(currentRaidOwner.ProcessComponent.Id);
                // Only the first currency and amount in the boost cost dictionary are shown in the
                // popup.
                currentRaidOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(costs.Keys.First(), costs.Values.First(), UiSound.ShopBuyItemFail);
            }
        }

        private void ChangePaidRaidCompleteStatus(bool state)
        {
            paidComplete.gameObject.SetActive(state);
        }

        private void OnRaidClick() {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }

        private void OpenMission()
        {
            SoundManager.PlayUiSound(UiSound.InformantOpenRaid);
            // The quest screen gets the card's mission tier as a string under the "Tier" key.
            UiManager.UiScreenManager.RedirectTo(UiScreen.QuestInformation, new Dictionary<string, string>() { {"Tier", card.RaidMissionComponent.Tier.ToString() } });
        }

        private void OnMissionSelected(IUiData data) {
            UiItemData itemData = (UiItemData)data;
            if (itemData == null) {
                return;
            }

            // The card always follows the clicked tab, even when the block below is skipped for
            // it.
            card.Entity = (Entity)itemData.Entity;

            foreach (var toggle in missionsTabPanel.GetTabs()) {
                UiRaidMissionDataOwner raidOwner = ((UiItemTab)toggle).DataOwner as UiRaidMissionDataOwner;

                // Only the selected tab whose data owner is a raid mission gets past here; every
                // other tab is skipped.
                if (!toggle.IsSelected || raidOwner == null) { continue; }
                // Reselecting the same mission in the same state is skipped, so a started raid does
                // not reload its characters or restart its visuals.
                bool shownStarted = IsStarted(toggle as UiItemTab);
                if (currentRaidOwner != null && currentRaidOwner.Entity == raidOwner.Entity && paidComplete.gameObject.activeSelf == shownStarted) { currentRaidOwner = raidOwner; continue; }
                currentRaidOwner = raidOwner;

                // Started but not yet complete. The scene is reset, characters are hidden and
                // reloaded, and the button and per-second polling are turned on.
                if (IsStarted(toggle as UiItemTab))
                {
                    raidVisuals.Init();
                    raidVisuals.TurnOffCharacters();
                    UpdateCharacters(toggle as UiItemTab);
                    ChangeTitle(currentRaidOwner.RaidMissionBackstory.Title);
                    ChangeBackGroundState(false);
                    ChangePaidRaidCompleteStatus(true);
                    raidNeedToCheck = true;
                }
                else
                {
                    ChangePaidRaidCompleteStatus(false);
                    ChangeTitle(Localization.ScreenTitleRaid());
                    ChangeBackGroundState(true);
                    // A mission that has not started has no process to boost, so the cost label
                    // update below is skipped.
                    continue;
                }

                var costs = currentRaidOwner.GameWorld.Strategy.Processes.GetBoostCost(currentRaidOwner.ProcessComponent.Id);
                // The label shows only the amount of the first cost entry.
                paidCompleteLabel.text = costs.Values.First().ToString();
            }
        }

        private void ChangeTitle(string name) {
            titleLabel.text = name;
        }

        /// <summary>
        /// Returns early when there is no mission component or no playcard ids. Otherwise it
        /// resolves each id to a PlaycardComponent, starts the asset load for them, and leaves
        /// character placement to the coroutine.
        /// </summary>
        private void UpdateCharacters(UiItemTab tab) {
            UiRaidMissionDataOwner raidOwner = tab.DataOwner as UiRaidMissionDataOwner;
            RaidMissionComponent comp = raidOwner.RaidMissionComponent;

            if (comp == null) {
                return;
            }
            HashSet<int> playCards = comp.PlaycardItemIds;
            if (comp.PlaycardItemIds == null || comp.PlaycardItemIds.Count == 0) {
                return;
            }
            PlaycardComponent[] _pers = playCards.Select(x => GameWorld.Strategy.Items.GetPlaycard(x)).ToArray();
            UnityWebRequestProgress progress = raidVisuals.LoadAssets(StrategyGameInstance.GameData, GameWorld.Strategy, _pers, animationHolder.transform);
            StartCoroutine(Loading(progress, playCards));
        }

        /// <summary>
        /// Characters are placed only after the load progress finishes yielding, so placement runs
        /// on loaded assets.
        /// </summary>
        private IEnumerator Loading(UnityWebRequestProgress progress, HashSet<int> pers) {
            yield return progress.Process(SetBundleProgress);
            AddCharacters(pers);
        }

        private void AddCharacters(HashSet<int> pers) {
            foreach (int playCardId in pers) {
                PlaycardComponent play = GameWorld.Strategy.Items.GetPlaycard(playCardId);
                raidVisuals.PlaceCharacter(StrategyGameInstance.GameData, play, animationHolder.transform, GameWorld.Strategy);
            }
        }

        public void SetBundleProgress(float progress) {
        }

        /// <summary>
        /// Runs UpdateRaidMissionsCommand only when its fast condition check passes; otherwise it
        /// does nothing.
        /// </summary>
        void CheckExpirations() {
            UpdateRaidMissionsCommand command = new UpdateRaidMissionsCommand();
            if (command.GetCondition().CheckFast(StrategyGameInstance)) {
                StrategyGameInstance.CommandProcessor.Execute<UpdateRaidMissionsCommand>(command, null, null);
            }
        }

        /// <summary>
        /// Rebuilds one tab per raid mission. A tab is clickable only if its mission is available
        /// or started. Selection prefers a finished mission, or else the first available one. The
        /// card is hidden when there are no raids or none are available.
        /// </summary>
        void FillRaids() {
            List<Entity> raids = GameWorld.Strategy.RaidMissions.List().ToList();
            var data = raids.Select(e => new UiItemData() { Entity = e }).ToList();

            missionsTabPanel.SetData(data.Cast<IUiData>(), true);
            var funded = false;
            UiTab toSelect = null;
            foreach (var toggle in missionsTabPanel.GetTabs()) {
                var t = IsAvailable(toggle as UiItemTab);
                toggle.interactable = t;
                // Latches: once any tab is available, funded stays true for the rest of the loop.
                funded = funded ? true : t;
                if (t && IsFinished(toggle as UiItemTab)) {
                    // Later matches overwrite earlier ones, so the last finished mission in list
                    // order is the one selected.
                    toSelect = toggle;
                }
            }

            if (toSelect != null) {
                toSelect.SelectTab();
            }
            else {
                // FirstOrDefault yields null when no tab is available.
                missionsTabPanel.SetSelection(missionsTabPanel.GetTabs().Cast<UiItemTab>().FirstOrDefault(IsAvailable));
            }

            if (raids.Count == 0 || funded == false) {
                card.gameObject.Disable();
            }
            else {
                card.gameObject.Enable();
            }
        }

        bool IsAvailable(UiItemTab tab) {
            UiRaidMissionDataOwner raidOwner = tab.DataOwner as UiRaidMissionDataOwner;
            RaidMissionComponent comp = raidOwner.RaidMissionComponent;
            if (comp == null) {
                return false;
            }
            // A started mission also counts as available, so a raid under way stays clickable.
            return StrategyCommand.Check.RaidMissionIsAvailable(StrategyGameInstance, comp.Tier) == true ||
                    StrategyCommand.Check.RaidMissionIsStarted(StrategyGameInstance, comp.Tier) == true;
        }

        bool IsStarted(UiItemTab tab) {
            UiRaidMissionDataOwner raidOwner = tab.DataOwner as UiRaidMissionDataOwner;
            RaidMissionComponent comp = raidOwner.RaidMissionComponent;
            // Started and not complete. IsFinished below differs only in requiring complete.
            return comp != null && StrategyCommand.Check.RaidMissionIsStarted(StrategyGameInstance, comp.Tier) == true &&
                StrategyCommand.Check.RaidMissionIsComplete(StrategyGameInstance, comp.Tier) != true;
        }

        bool IsFinished(UiItemTab tab) {
            UiRaidMissionDataOwner raidOwner = tab.DataOwner as UiRaidMissionDataOwner;
            RaidMissionComponent comp = raidOwner.RaidMissionComponent;
            return comp != null && StrategyCommand.Check.RaidMissionIsStarted(StrategyGameInstance, comp.Tier) == true &&
                StrategyCommand.Check.RaidMissionIsComplete(StrategyGameInstance, comp.Tier) == true;
        }

        public override void OnEvent(IEvent eventObject) {
            base.OnEvent(eventObject);
            if (eventObject is RaidMissionStartedEvent) {
                raidNeedToCheck = true;
            }
            if (eventObject is RaidMissionBecameAvailableEvent) {
                UpdateLots();
            }
            if (eventObject is CommandExecutedEvent) {
                CommandExecutedEvent commandExEvent = (CommandExecutedEvent)eventObject;
                if (commandExEvent.Command is CompleteRaidMissionCommand) {
                    // Keeps only the ItemsChangedEvent entries the completion produced, and shows
                    // them as the reward.
                    IEnumerable<ItemsChangedEvent> items = commandExEvent.Events.Where(e => e is ItemsChangedEvent).Cast<ItemsChangedEvent>(); 
                    UiManager.PopUpHelper.ShowReward(items);
                    UpdateLots();
                }
            }
        }

        public void NeedUpdateLots()
        {
            UpdateLots();
        }

        public override void EachSecondUpdate() {
            if (raidNeedToCheck == true) {
                // Polling needs both a current owner and its process. When the process is finished
                // at the current game time, the raid is wrapped up.
                if (currentRaidOwner != null && currentRaidOwner.ProcessComponent != null) {
                    if (currentRaidOwner.ProcessComponent.IsFinished(StrategyGameInstance.GameWorld.Time)) {
                        RaidFinishedProcess();
                    }
                }
            }
            // The reset timer updates every second, whether or not a raid is being watched.
            UpdateTimer();
        }

        /// <summary>
        /// Computes the time left to the raid reset from the ticks elapsed since the player's last
        /// raid refresh. The value should shrink each second, for example 3s, 2s, 1s. If it grows
        /// instead, the reset period has rolled over, so expired missions are updated.
        /// </summary>
        void UpdateTimer() {
            long currentTime = GameWorld.Time.Span.Ticks;
            var prevTimeSpan = timeSpan;
            timeSpan = GameWorld.Strategy.RaidMissions.GetTimeToRaidMissionsReset(currentTime - GameWorld.Strategy.Player.GetPlayer().LastRaidsRefreshTime);
            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
            timer.Enable();

            if(prevTimeSpan < timeSpan)
            {
                CheckExpirations();
            }
        }

        /// <summary>
        /// Clears polling, hides the paid-complete button, shows the background, and refreshes the
        /// list so the finished mission can be selected.
        /// </summary>
        void RaidFinishedProcess() {
            raidNeedToCheck = false;
            ChangePaidRaidCompleteStatus(false);
            ChangeBackGroundState(true);
            UpdateLots();
        }

        void UpdateLots()
        {
            // Expiry runs before the fill, so the tabs are built from the updated mission list.
            CheckExpirations();
            FillRaids();
        }

        void ChangeBackGroundState(bool state)
        {
            if (state)
                background.Enable();
            else
                background.Disable();
        }

    }
}
