
/*
 * Active only while the process is running; once it has finished, it hides and clears process so
 * the updates stop.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    public class UiCaseProcessRunnedComponent : UiCaseProcessBaseComponent
    {
        protected override void EachSecondUpdate()
        {
            var isFinished = process.IsFinished(DataOwner.GameWorld.Time);
            gameObject.SetActive(!isFinished);

            if (isFinished)
            {
                process = null;
            }
        }
    }
}
