/*
 * Shows or hides its game object according to the state of the owner's process: absent, running,
 * or finished against the game world's time. The check runs on every data update. When
 * checkEachSeccond is set, it also runs from ManualUpdate whenever the timer reports elapsed time,
 * so a process that finishes is picked up without a data change.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Processes
{
    public class UiProcessGameObjectDisablerComponent : UiDataOwnerComponent
    {
        private enum ProcessStatus
        {
            ProcessIsNull,
            ProcessStarted,
            ProcessFinished
        }

        [SerializeField]
        private ProcessStatus targetFor;

        [SerializeField]
        private bool isVisible;

        [SerializeField]
        private bool checkEachSeccond;

        private readonly TimeElapser timer = new TimeElapser(false);

        public override void ManualUpdate()
        {
            base.ManualUpdate();

            if (checkEachSeccond && timer.TimeIsElapsed(1))
                UpdateVisibility();
        }

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // This is a hard cast: an owner that does not implement IProcessDataOwner throws, and
            // only a null owner reaches the early return.
            var processDataOwner = (IProcessDataOwner) DataOwner;
            if (processDataOwner == null)
                return;

            bool condition;
            switch (targetFor)
            {
                case ProcessStatus.ProcessIsNull:
                    condition = processDataOwner.ProcessComponent == null;
                    break;
                case ProcessStatus.ProcessStarted:
                    condition = processDataOwner.ProcessComponent != null &&
                                !processDataOwner.ProcessComponent.IsFinished(processDataOwner.GameWorld.Time);
                    break;
                case ProcessStatus.ProcessFinished:
                    condition = processDataOwner.ProcessComponent != null &&
                           processDataOwner.ProcessComponent.IsFinished(processDataOwner.GameWorld.Time);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // isVisible is the state used when the condition holds, and its inverse is used
            // otherwise. For example, with ProcessFinished and isVisible false, the object hides
            // once the process is finished and shows while the process is absent or running.
            gameObject.SetActiveFast(condition ? isVisible : !isVisible);
        }
    }
}
