/*
 * Exposes a raid mission entity to UI subscribers. It provides the cached mission component, the
 * backstory looked up by the component's backstory id, an optional timer component, and the
 * running raid mission process of the same tier. Changing the entity clears both caches.
 */
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiRaidMissionDataOwner : UiEntityDataOwner, IProcessDataOwner {
        private RaidMissionComponent raidMissionComponent;
        private RaidMissionBackstory raidMissionBackstory;

        public RaidMissionComponent RaidMissionComponent {
            get {
                return raidMissionComponent ??
                       (raidMissionComponent =  Entity == null ? null : Entity.GetComponent<RaidMissionComponent>());
            }
            set {
                raidMissionComponent = value;
                OnDataUpdated();
            }
        }

        public RaidMissionBackstory RaidMissionBackstory {
            get { return raidMissionBackstory ?? (raidMissionBackstory = RaidMissionComponent == null?null: GameData.GetRaidMissionBackstory(RaidMissionComponent.BackstoryId)); }
            set {
                raidMissionBackstory = value;
                OnDataUpdated();
            }
        }

        public TimerComponent TimerComponent {
            // HasComponent is checked first, so an entity without a timer yields null.
            get { return Entity != null && Entity.HasComponent<TimerComponent>() ? Entity.GetComponent<TimerComponent>() : null; }
        }

        protected override void OnEntityUpdated() {
            base.OnEntityUpdated();
            raidMissionBackstory = null;
            raidMissionComponent = null;
        }

        public ProcessComponent ProcessComponent {
            get {
                if (RaidMissionComponent == null) {
                    return null;
                }

                // The process list is rebuilt on every read. The result is null without a mission
                // component or when there are no raid mission processes.
                var processes = GameWorld.Strategy.Processes.List(ProcessType.RaidMission).Select(e => e.GetComponent<ProcessComponent>()).ToList();
                var count = processes.Count;
                if (count == 0) {
                    return null;
                }
                
                for (var i = 0; i < count; i++) {
                    var process = processes[i];
                    // Processes with no "Tier" parameter can't be matched and are skipped.
                    if (!process.Parameters.ContainsKey("Tier")) {
                        continue;
                    }
                    
                    object tierObject = process.Parameters["Tier"];
                    // Tier may be stored as a boxed int or a boxed byte. Unboxing needs the exact
                    // boxed type, so the other branch expects a byte. For example, a stored int 2
                    // matches a mission whose Tier converts to 2, and the first such process is
                    // returned.
                    if (tierObject is int) {
                        var tier = (int) tierObject;
                        if (tier == (int) RaidMissionComponent.Tier) {
                            return process;
                        } 
                        // not match
                    } else {
                        var tier = (byte) tierObject;
                        if (tier == (byte) RaidMissionComponent.Tier) {
                            return process;
                        }
                        // not match
                    }
                }
                return null;
            }
        }
    }
}
