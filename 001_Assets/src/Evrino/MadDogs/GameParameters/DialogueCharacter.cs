/*
 * Describes a dialogue speaker read from game data: a required integer type, and a name resolved
 * through LocalizationString.Of on every read.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class DialogueCharacter
    {
        [JsonProperty("Name", Required = Required.Always)]
        private LocalizationString name;

        private DialogueCharacter()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int CharacterType { get; private set; }

        public string Name
        {
            get { return LocalizationString.Of(this.name); }
        }
    }
}
