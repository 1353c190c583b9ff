/*
 * Base for templates that share an id with an item template. Only Id comes from JSON, and Bind
 * looks up the matching ItemTemplate, so Item stays null until GameDataConverter binds an object
 * built inline.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public abstract class ItemBasedTemplate : IGameDataPart
    {
        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        public ItemTemplate Item { get; private set; }

        public override string ToString()
        {
            return this.Id;
        }

        void IGameDataPart.Bind(GameData gameData)
        {
            this.Item = gameData.GetItemTemplate(this.Id);
        }
    }
}
