/*
 * Active only once the process has finished; it then clears process so the per-second updates
 * stop.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{

    public class UiCaseProcessCompletedComponent : UiCaseProcessBaseComponent
    {
        protected override void EachSecondUpdate()
        {
            
            var isFinished = process.IsFinished(DataOwner.GameWorld.Time);
            gameObject.SetActive(isFinished);

            if (isFinished)
            {
                process = null;
            }

        }


    }
}
