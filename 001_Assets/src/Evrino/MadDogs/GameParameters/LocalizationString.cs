/*
 * Holds a text id and the GameData that resolves it; the text is fetched through GameData.GetText
 * on every read rather than stored at load.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class LocalizationString
    {
        private readonly GameData gameData;

        /// <summary>
        /// The constructor is internal, so instances come from GameDataConverter reading a JSON
        /// string.
        /// </summary>
        internal LocalizationString(string id, GameData gameData)
        {
            this.Id = id;
            this.gameData = gameData;
        }

        public string Id { get; private set; }

        public string Text
        {
            get { return this.Text_ByLanguage; }
        }

        public string Text_ByLanguage
        {
            get { return this.gameData.GetText(this.Id); }
        }

        public override string ToString()
        {
            return this.Text_ByLanguage;
        }

        internal static string Of(LocalizationString text)
        {
            // A missing optional text yields an empty string instead of a null dereference.
            return text == null ? string.Empty : text.Text_ByLanguage;
        }
    }
}
