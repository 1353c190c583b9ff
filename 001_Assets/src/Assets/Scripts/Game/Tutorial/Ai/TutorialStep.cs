/*
 * Holds a scripted tutorial sequence as an ordered list of groups of steps and plays it back one
 * group per call. AddStep appends to the last group, creating the first group if none exists, and
 * AddNextStep opens a new group, so the whole sequence is built before playback. Callers check
 * CanRunStep before RunStep, which runs every step in the current group, passes each returned
 * command to the supplied executor and then advances. Reset rewinds playback to the first group.
 */
namespace Assets.Scripts.Game.Tutorial.Ai
{
    using System;
    using System.Collections.Generic;

    using Evrino.MadDogs;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Helpers.Tactical;
    using Evrino.MadDogs.GameParameters;

    using JetBrains.Annotations;

    public class TutorialStep
    {       
        /// <summary>
        /// Index of the next group to run; it only grows until Reset, and once it equals the group
        /// count the sequence is finished.
        /// </summary>
        private int currentStep;

        private readonly List<List<IStep>> stepList = new List<List<IStep>>();

        private ILog logger;

        public TutorialStep()
        {

        }

        public void Reset()
        {
            this.currentStep = 0;
        }

        public void AddStep(IStep step)
        {
            if (this.stepList.Count == 0)
            {
                this.stepList.Add(new List<IStep>());
            }

            this.stepList[this.stepList.Count - 1].Add(step);
        }

        public void AddNextStep()
        {
            this.stepList.Add(new List<IStep>());
        }

        public bool CanRunStep()
        {

            return this.currentStep < this.stepList.Count;
        }

        public void RunStep(EntityInfo playcardInfo, TacticalHelpers tactical, Func<Command, ExecutionResult<Command>> executeCommandFn)
        {            
            var step = this.stepList[this.currentStep];
            foreach (var stepItem in step)
            {
                getLoger(tactical).Info("Step " + currentStep + " action: " + stepItem);
                var arrayCommand  = stepItem.DoStep(playcardInfo, tactical);

                foreach (var command in arrayCommand)
                {
                    // A failing command is logged and skipped, so the remaining commands and steps
                    // of the same group still run.
                    try
                    {
                        executeCommandFn.Invoke(command);
                    }
                    catch (Exception ex)
                    {
                        getLoger(tactical).Error(ex.Message, ex);
                    }
                }
            }

            // The index advances even when commands failed, so a failed group is never retried.
            this.currentStep++;
        }

        /// <summary>
        /// Resolves the logger from the tactical helpers on first use and caches it in the field
        /// for every later call.
        /// </summary>
        private ILog getLoger([NotNull]TacticalHelpers tactical)
        {
            if (logger == null)
            {
                var logManager = tactical.Resolve<ILogManager>();
                this.logger = logManager.GetLogger(GetType());
            }

            return this.logger;
        }
    }
}
