/*
 * One tutorial hint: a required localized message plus optional UI coordinates and scene x, y, z
 * floats, which stay 0 when absent from the JSON. Message resolves the private LocalizationString
 * through LocalizationString.Of on each read.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class TutorialBattleHints
    {
        [JsonProperty("Message", Required = Required.Always)]
        private LocalizationString message;

        private TutorialBattleHints()
        {
        }

        [JsonProperty]
        public float Ui_x { get; private set; }

        [JsonProperty]
        public float Ui_y { get; private set; }

        [JsonProperty]
        public float scene_x { get; private set; }

        [JsonProperty]
        public float scene_y { get; private set; }

        [JsonProperty]
        public float scene_z { get; private set; }

        public string Message
        {
            get { return LocalizationString.Of(this.message); }
        }
    }
}
