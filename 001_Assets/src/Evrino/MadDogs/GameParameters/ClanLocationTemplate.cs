/*
 * Clan location definition from JSON; ToClanLocation copies its id and localized name text into
 * the ClanLocation type used by the clan room API.
 */
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    internal sealed class ClanLocationTemplate
    {
        [JsonProperty("Name", Required = Required.Always)]
        private LocalizationString name;

        private ClanLocationTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        public ClanLocation ToClanLocation()
        {
            return new ClanLocation { Id = this.Id, Name_ByLanguage = this.name.Text_ByLanguage };
        }
    }
}
