/*
 * Shows this object only while no case-opening process is running for a case owner that has a case
 * template. When it finds a finished process, it clears it so the per-second ticks stop.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    public class UiCaseDisablerComponent : UiCaseProcessBaseComponent
    {
       
        protected override void EachSecondUpdate()
        {
            var caseDataOwner = this.DataOwner as UiCaseDataOwner;

            if (caseDataOwner == null ||
                 caseDataOwner.CaseTemplate == null)
            {
                process = null;
                gameObject.Disable();
            }
            else
            {
                // The object is active when there is no process or the process has finished. In
                // both cases process is cleared.
                var runned = process == null || process.IsFinished(DataOwner.GameWorld.Time);
                gameObject.SetActiveFast(runned);

                if (runned)
                {
                    process = null;
                }
            }
        }

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            // A null process after the base call means the base hid the object and skipped
            // EachSecondUpdate. Calling it here lets the object show again when a case template is
            // present.
            if (process == null)
            {
                EachSecondUpdate();
            }

        }
    }
}
