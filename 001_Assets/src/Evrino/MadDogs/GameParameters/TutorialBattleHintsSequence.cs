/*
 * Loads the hint lists for five tutorial battles from the JSON keys Tutorial_Battle_1 to
 * Tutorial_Battle_5 into private lists, then exposes each one through a ReadOnlyList property. The
 * public properties are set only in WrapHints, which the serializer calls after every field is
 * filled. Until deserialization completes, they stay null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class TutorialBattleHintsSequence
    {
        /// <summary>
        /// Each list starts empty, so a battle key missing from the JSON still leaves an empty list
        /// rather than null, and the wrapper built from it is empty too.
        /// </summary>
        [JsonProperty("Tutorial_Battle_1")]
        private List<TutorialBattleHints> battle1 = new List<TutorialBattleHints>();

        [JsonProperty("Tutorial_Battle_2")]
        private List<TutorialBattleHints> battle2 = new List<TutorialBattleHints>();

        [JsonProperty("Tutorial_Battle_3")]
        private List<TutorialBattleHints> battle3 = new List<TutorialBattleHints>();

        [JsonProperty("Tutorial_Battle_4")]
        private List<TutorialBattleHints> battle4 = new List<TutorialBattleHints>();

        [JsonProperty("Tutorial_Battle_5")]
        private List<TutorialBattleHints> battle5 = new List<TutorialBattleHints>();

        private TutorialBattleHintsSequence()
        {
        }

        public ReadOnlyList<TutorialBattleHints> Tutorial_Battle_1 { get; private set; }

        public ReadOnlyList<TutorialBattleHints> Tutorial_Battle_2 { get; private set; }

        public ReadOnlyList<TutorialBattleHints> Tutorial_Battle_3 { get; private set; }

        public ReadOnlyList<TutorialBattleHints> Tutorial_Battle_4 { get; private set; }

        public ReadOnlyList<TutorialBattleHints> Tutorial_Battle_5 { get; private set; }

        [OnDeserialized]
        private void WrapHints(StreamingContext context)
        {
            this.Tutorial_Battle_1 = new ReadOnlyList<TutorialBattleHints>(this.battle1);
            this.Tutorial_Battle_2 = new ReadOnlyList<TutorialBattleHints>(this.battle2);
            this.Tutorial_Battle_3 = new ReadOnlyList<TutorialBattleHints>(this.battle3);
            this.Tutorial_Battle_4 = new ReadOnlyList<TutorialBattleHints>(this.battle4);
            this.Tutorial_Battle_5 = new ReadOnlyList<TutorialBattleHints>(this.battle5);
        }
    }
}
