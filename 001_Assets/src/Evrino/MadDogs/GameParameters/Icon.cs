/*
 * Wraps an icon id string taken from JSON.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class Icon
    {
        public Icon(string id)
        {
            this.Id = id;
        }

        public string Id { get; private set; }

        public string Name
        {
            // Takes the text after the last '/', so 'ui/icons/gold' gives 'gold'. With no slash,
            // LastIndexOf returns -1, so the whole id is returned.
            get { return this.Id.Substring(this.Id.LastIndexOf('/') + 1); }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
