/*
 * Exposes a daily quest entity to UI subscribers, caching its quest component and the quest
 * definition looked up in game data by the component's Id. Both caches are cleared when the entity
 * changes.
 */
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiDailyQuestDataOwner : UiEntityDataOwner {
        private DailyQuestComponent dailyQuestComponent;
        private DailyQuest dailyQuestTemplate;

        public DailyQuestComponent DailyQuestComponent {
            get {
                return dailyQuestComponent ??
                       (dailyQuestComponent = Entity == null ? null : Entity.GetComponent<DailyQuestComponent>());
            }
            set {
                dailyQuestComponent = value;
                OnDataUpdated();
            }
        }

        public DailyQuest DailyQuestTemplate {
            get {
                // The null check reads the property, which fills the field used in the lookup.
                return dailyQuestTemplate ??
                       (dailyQuestTemplate = DailyQuestComponent == null
                           ? null
                           : GameData.GetDailyQuest(dailyQuestComponent.Id));
            }
            set {
                dailyQuestTemplate = value;
                OnDataUpdated();
            }
        }


        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            // Fields are cleared directly, so only the Entity setter's notification follows.
            dailyQuestComponent = null;
            dailyQuestTemplate = null;
        }
    }
}
