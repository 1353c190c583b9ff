/*
 * Describes one dialogue line read from game data, with its id, speaker and skip input. The
 * message is stored as a LocalizationString and turned into text each time Message is read.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class Dialogues
    {
        [JsonProperty("Message", Required = Required.Always)]
        private LocalizationString message;

        private Dialogues()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public DialogueCharacter Character { get; private set; }

        /// <summary>
        /// Optional; when the key is absent it keeps the enum default, Click.
        /// </summary>
        [JsonProperty]
        public DialogueSkipWith SkipWith { get; private set; }

        public string Message
        {
            get { return LocalizationString.Of(this.message); }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
