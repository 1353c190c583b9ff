/*
 * Holds a player component for UI subscribers and notifies them whenever it is replaced.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiPlayerDataOwner : UiDataOwner {
        private  PlayerComponent playerComponent;

        public PlayerComponent PlayerComponent {
            get { return playerComponent; }
            set {
                playerComponent = value;
                OnDataUpdated();
            }
        }
    }
}
