/*
 * Holds a process component set from outside and notifies subscribers on each change, serving as
 * the process source for IProcessDataOwner users.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiProcessDataOwner : UiDataOwner, IProcessDataOwner {
        private ProcessComponent processComponent;

        public ProcessComponent ProcessComponent {
            get { return processComponent; }
            set {
                processComponent = value;
                OnDataUpdated();
            }
        }
    }
}
