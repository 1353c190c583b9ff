/*
 * Base for owners bound to an entity. Setting the entity first lets subclasses clear cached data,
 * then notifies subscribers.
 */
using Evrino.MadDogs.Artemis;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiEntityDataOwner : UiDataOwner {
        private Entity entity;

        public Entity Entity {
            get { return entity; }
            set {
                entity = value;
                OnEntityUpdated();
                OnDataUpdated();
            }
        }

        protected virtual void OnEntityUpdated() {}
    }
}
