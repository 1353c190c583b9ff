/*
 * Runs the tutorial as a saved step counter. Init reads the saved step, then either asks whether
 * to skip (only when the player has cheats enabled) or starts straight away. Starting builds a
 * separate tutorial game world and replays onto it every milestone below the saved step, so a
 * resumed session sees the state it would have reached. From then on, events passed to OnEvent and
 * calls to CompleteStep or NextStep move the step forward one at a time. Every assignment through
 * CurrentStep saves the step, raises a step-changed event and reports it to analytics; once the
 * step is Finished, it also removes the tutorial world.
 */
namespace Assets.Scripts.Game.UI
{
    using System;
    using System.Linq;

    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.Tutorial.Commands.Strategy;
    using Assets.Scripts.Game.UI.Canvases;
    using Assets.Scripts.Game.UI.Helpers;

    using Evrino.MadDogs.Game.Commands.Strategy.Cars;
    using Evrino.MadDogs.Game.Commands.Strategy.Cases;
    using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.GameParameters;

    using UnityEngine;

    using Object = UnityEngine.Object;

    public class UiTutorial
    {
        /// <summary>
        /// Set by Init: true only when a tutorial is still pending and the player has cheats
        /// enabled, in which case a skip prompt is shown instead of starting directly.
        /// </summary>
        public bool AskToSkipTutorial;

        /// <summary>
        /// Hint sequence for the current tutorial mission; FillHints replaces it with a fresh copy
        /// of the configured list.
        /// </summary>
        public System.Collections.Generic.List<TutorialBattleHints> Hints = new System.Collections.Generic.List<TutorialBattleHints>();

        private readonly UiManager uiManager;

        /// <summary>
        /// Backing field of CurrentStep. Init writes it directly, so loading a saved step does not
        /// save it again, announce it or report it; every other change goes through the setter.
        /// </summary>
        private TutorialStep cs;

        public UiTutorial(UiManager uiManager)
        {
            this.uiManager = uiManager;
        }

        /// <summary>
        /// Static, so all instances share it; Init and the CurrentStep setter keep it in step with
        /// the current step.
        /// </summary>
        public static bool IsTutorial { get; private set; }

        public TutorialStep CurrentStep
        {
            get
            {
                return this.cs;
            }

            private set
            {
                // Clamps the incoming step: anything before Battle1 becomes Battle1, and Battle10
                // or beyond becomes Finished, so stepping onto Battle10 ends the tutorial.
                if (value < TutorialStep.Battle1)
                {
                    this.cs = TutorialStep.Battle1;
                }
                else if (value >= TutorialStep.Battle10)
                {
                    this.cs = TutorialStep.Finished;
                }
                else
                {
                    this.cs = value;
                }

                IsTutorial = this.cs != TutorialStep.Finished;
                // Stored under the same "TutorialStep" key that Init reads back.
                this.uiManager.CustomState.SetCustomState("TutorialStep", (int)this.cs, true);
                UiManager.RaiseUiEvent(new UiTutorialStepChangedEvent(this.cs));
                this.uiManager.AnaliticsController.TutorialStepStarted(this.cs.ToString());
                // Leaving the tutorial tears down the tutorial world; DestroyTutorialWorld returns
                // early if none exists.
                if (!IsTutorial)
                {
                    this.DestroyTutorialWorld();
                }
            }
        }

        public void Init()
        {
            // A missing saved value defaults to Battle1, so a new player starts from the first
            // battle.
            var savedStep = (TutorialStep)this.uiManager.CustomState.GetInt("TutorialStep", (int)TutorialStep.Battle1);
            IsTutorial = savedStep != TutorialStep.Finished;

            this.AskToSkipTutorial = IsTutorial && this.uiManager.StrategyGameInstance.Player.IsCheatsEnabled;

            this.cs = savedStep;

            // A finished tutorial needs no world and no prompt.
            if (!IsTutorial)
            {
                return;
            }

            if (this.AskToSkipTutorial)
            {
                this.AskAboutTutorial();
            }
            else
            {
                this.StartTutorial();
            }
        }

        private void AskAboutTutorial()
        {
            // Tutorial confirms and runs StartTutorial; Skip runs SKipTutorial.
            this.uiManager.PopUpHelper.Confirm("Tutorial", string.Empty, "Tutorial", "Skip", this.StartTutorial, this.SKipTutorial).DisableBackGroundButton();
        }

        private void SKipTutorial()
        {
            // Goes through the setter, so Finished is saved and reported and any tutorial world is
            // destroyed before the city map opens.
            this.CurrentStep = TutorialStep.Finished;

            this.uiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
        }

        private void StartTutorial()
        {
            // Builds the tutorial world for the saved step. Migrate may move the step, for example
            // from Battle2 to Battle2Prepare, so the check below reads the field after this call.
            this.GoToStep(this.cs);
            if (this.cs == TutorialStep.Battle1)
            {
                // Only the first battle launches a mission directly; every other step resumes from
                // the city map.
                this.uiManager.StartTutorialMission("Tutorial_Battle_1");
            }
            else
            {
                this.uiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
            }
        }

        public void FillHints(string missionTemplateId)
        {
            // Cleared first, so an unknown mission id leaves the list empty when the exception
            // below is thrown.
            this.Hints.Clear();

            ReadOnlyList<TutorialBattleHints> hints;
            switch (missionTemplateId)
            {
                case "Tutorial_Battle_1":
                    hints = this.uiManager.StrategyGameInstance.GameData.TutorialBattleHintsSequence.Tutorial_Battle_1;
                    break;
                case "Tutorial_Battle_2":
                    hints = this.uiManager.StrategyGameInstance.GameData.TutorialBattleHintsSequence.Tutorial_Battle_2;
                    break;
                case "Tutorial_Battle_3":
                    hints = this.uiManager.StrategyGameInstance.GameData.TutorialBattleHintsSequence.Tutorial_Battle_3;
                    break;
                case "Tutorial_Battle_4":
                    hints = this.uiManager.StrategyGameInstance.GameData.TutorialBattleHintsSequence.Tutorial_Battle_4;
                    break;
                case "Tutorial_Battle_5":
                    hints = this.uiManager.StrategyGameInstance.GameData.TutorialBattleHintsSequence.Tutorial_Battle_5;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Can't find hints for mission: " + missionTemplateId);
            }

            // ToList copies the configured read-only sequence, so later changes to Hints do not
            // touch game data.
            this.Hints = hints.ToList();
        }

        /// <summary>
        /// Each matching event advances the step by exactly one. Most branches also require a
        /// particular screen or step, so the same action elsewhere in the game does not advance the
        /// tutorial; victories and finished case openings advance on any step.
        /// </summary>
        public void OnEvent(IEvent eventObject)
        {
            if (eventObject is UiCanvasCreatedEvent)
            {
                var uiCanvasCreatedEvent = (UiCanvasCreatedEvent)eventObject;
                // Newly created canvases receive the current step; nothing advances here.
                uiCanvasCreatedEvent.uiCanvas.ShowTutorial(this.CurrentStep);
            }
            else if (eventObject is PlaycardAddedToSquadEvent && this.uiManager.UiScreenManager.CurrentScreen == UiScreen.UiGang)
            {
                this.NextStep();
            }
            else if (eventObject is CarAddedToSquadEvent && this.CurrentStep == TutorialStep.Garage)
            {
                this.NextStep();
            }
            else if (eventObject is ItemEquipedEvent && (this.CurrentStep == TutorialStep.Battle2Prepare || this.CurrentStep == TutorialStep.WeaponEquip))
            {
                this.NextStep();
            }
            else if (eventObject is MissionCompletedEvent && ((MissionCompletedEvent)eventObject).IsVictory)
            {
                this.NextStep();
            }
            else if (eventObject is CaseOpeningProcessStartedEvent && this.uiManager.UiScreenManager.CurrentScreen == UiScreen.UiCases)
            {
                this.NextStep();
            }
            else if (eventObject is CaseOpeningProcessFinishedEvent)
            {
                this.NextStep();
            }
            else if (eventObject is CaseWasOpenedEvent && this.CurrentStep == TutorialStep.GoldCase)
            {
                this.NextStep();
            }
            else if (eventObject is PlaycardUpgradedEvent && this.CurrentStep == TutorialStep.GangUpgrade)
            {
                this.NextStep();
            }
        }

        public void NextStep(UiTutorialDialogue uiTutorialDialogue)
        {
            if (uiTutorialDialogue == null)
            {
                // Rejects a null dialogue; otherwise behaves like the private NextStep.
                throw new ArgumentNullException("uiTutorialDialogue");
            }

            this.NextStep();
        }

        public void CompleteStep(TutorialStep step)
        {
            // Advances only when the given step is the current one, so a repeated or late
            // completion of a step cannot skip ahead.
            if (this.CurrentStep == step)
            {
                this.NextStep();
            }
        }

        private void NextStep()
        {
            // Enum arithmetic moves to the next declared value, and the setter's clamp turns
            // reaching Battle10 into Finished.
            this.CurrentStep = this.CurrentStep + 1;
        }

        /// <summary>
        /// Defaults to ending the tutorial, but any step can be passed, and it still goes through
        /// the setter's clamp.
        /// </summary>
        public void FinishTutorial(TutorialStep step = TutorialStep.Finished)
        {
            this.CurrentStep = step;
        }

        public void GoToStep(TutorialStep loadedStep)
        {
            // Destroyed first, so the previous tutorial world is unsubscribed and removed before a
            // new one is built for the new step.
            this.DestroyTutorialWorld();
            this.CurrentStep = loadedStep;
            // IsTutorial reflects the step just set, so jumping to Finished leaves no world
            // behind.
            if (IsTutorial)
            {
                this.CreateTutorialWorld();
            }
        }

        public void CreateTutorialWorld()
        {
            // The tutorial world is a component on the UiManager's GameObject. It is initialised
            // from the real game instance, then Migrate brings it up to the current step.
            this.uiManager.TutorialStrategyGameInstance = this.uiManager.gameObject.AddComponent<Tutorial.TutorialStrategyGameInstance>();
            this.uiManager.TutorialStrategyGameInstance.Init(this.uiManager.RealStrategyGameInstance);
            this.Migrate(this.uiManager.TutorialStrategyGameInstance);
            // Registered under the "UiManager" key, which DestroyTutorialWorld uses to
            // unsubscribe.
            this.uiManager.TutorialStrategyGameInstance.EventQueue.Subscribe("UiManager", this.uiManager);
        }

        public void DestroyTutorialWorld()
        {
            // Repeated calls, and calls before any world exists, return here.
            if (this.uiManager.TutorialStrategyGameInstance == null)
            {
                return;
            }

            this.uiManager.TutorialStrategyGameInstance.EventQueue.Unsubscribe("UiManager");
            // Unity's Object.Destroy removes the component at the end of the frame, so the
            // reference is cleared at once and later calls see no world.
            Object.Destroy(this.uiManager.TutorialStrategyGameInstance);
            this.uiManager.TutorialStrategyGameInstance = null;
        }

        /// <summary>
        /// Replays, in tutorial order, the commands for every milestone the current step has
        /// passed, so the fresh tutorial world holds the rewards, cases, squad members, upgrade,
        /// weapon and car already earned. Each block runs only when the current step is strictly
        /// greater than its threshold step. The two reassignments of the step go through the setter
        /// and change what the later comparisons see.
        /// </summary>
        private void Migrate(Tutorial.TutorialStrategyGameInstance sgi)
        {
            // Завершаем миссию Tutorial Battle 1
            if (this.CurrentStep > TutorialStep.Battle1)
            {
                sgi.CommandProcessor.Execute(new TutorialGetMissionReward { MissionTemplateId = "Tutorial_Battle_1" });
            }

            // Кейс
            if (this.CurrentStep > TutorialStep.Case)
            {
                // Opens the first SteelCase item; LINQ First throws if the tutorial world has
                // none.
                sgi.CommandProcessor.Execute(
                    new StartCaseOpenCommand { CaseItemId = sgi.GameWorld.Strategy.Items.List("SteelCase").First().GetComponent<ItemComponent>().Id });
            }

            if (this.CurrentStep > TutorialStep.CaseReward)
            {
                sgi.CommandProcessor.Execute(new TutorialGetCaseRewardCommand { CaseTemplateId = "SteelCase" });
            }

            if (this.CurrentStep > TutorialStep.SquadAddPlaycard)
            {
                // Adds the Bane playcard to squad 1 at position 3; the later addition uses
                // position 4 for Bola.
                sgi.CommandProcessor.Execute(
                    new AddToSquadCommand
                        {
                            PlaycardItemId = UiPlaycardsHelper.GetPlaycardComponent(sgi.GameWorld.Strategy.Items, "Bane").Id,
                            SquadId = 1,
                            SquadOrdinalNumber = 3
                        });
            }

            if (this.CurrentStep == TutorialStep.Battle2)
            {
                // A session saved at Battle2 resumes from Battle2Prepare; the setter saves and
                // announces the new step.
                this.CurrentStep = TutorialStep.Battle2Prepare;
            }

            // Окончание миссии Tutorial Battle 2
            if (this.CurrentStep > TutorialStep.Battle2)
            {
                sgi.CommandProcessor.Execute(new TutorialGetMissionReward { MissionTemplateId = "Tutorial_Battle_2" });
            }

            if (this.CurrentStep == TutorialStep.CaseBoost)
            {
                // Likewise, a session saved at CaseBoost resumes from CaseUnlock2.
                this.CurrentStep = TutorialStep.CaseUnlock2;
            }

            if (this.CurrentStep > TutorialStep.Case2)
            {
                sgi.CommandProcessor.Execute(new TutorialGetCaseRewardCommand { CaseTemplateId = "SilverCase" });
            }

            if (this.CurrentStep > TutorialStep.GangUpgrade)
            {
                // Upgrades the Barger playcard once.
                sgi.CommandProcessor.Execute(
                    new UpgradePlaycardCommand { PlaycardItemId = UiPlaycardsHelper.GetPlaycardComponent(sgi.GameWorld.Strategy.Items, "Barger").Id });
            }

            if (this.CurrentStep > TutorialStep.SquadAddPlaycard2)
            {
                sgi.CommandProcessor.Execute(
                    new AddToSquadCommand
                        {
                            PlaycardItemId = UiPlaycardsHelper.GetPlaycardComponent(sgi.GameWorld.Strategy.Items, "Bola").Id,
                            SquadId = 1,
                            SquadOrdinalNumber = 4
                        });
            }

            if (this.CurrentStep > TutorialStep.WeaponEquip)
            {
                // Equips the first listed weapon into Alf's Weapon1 slot.
                sgi.CommandProcessor.Execute(
                    new EquipItemCommand
                        {
                            ItemId = sgi.GameWorld.Strategy.Items.ListWeapons().First().GetComponent<ItemComponent>().Id,
                            PlaycardItemId = UiPlaycardsHelper.GetPlaycardComponent(sgi.GameWorld.Strategy.Items, "Alf").Id,
                            Slot = ItemSlot.Weapon1
                        });
            }

            if (this.CurrentStep > TutorialStep.Battle3)
            {
                sgi.CommandProcessor.Execute(new TutorialGetMissionReward { MissionTemplateId = "Tutorial_Battle_3" });
            }

            // Получение золотого кейса
            if (this.CurrentStep > TutorialStep.GoldCase)
            {
                sgi.CommandProcessor.Execute(new TutorialReceiveStarCaseCommand());
            }

            if (this.CurrentStep > TutorialStep.Garage)
            {
                // Puts the last car in the car list into the squad.
                sgi.CommandProcessor.Execute(new SetCarToSquadCommand { CarItemId = sgi.GameWorld.Strategy.Items.GetCar(sgi.GameWorld.Strategy.Items.ListCars().Last()).Id });
            }

            if (this.CurrentStep >= TutorialStep.Battle10)
            {
                this.CurrentStep = TutorialStep.Finished;
            }
        }
    }
}
