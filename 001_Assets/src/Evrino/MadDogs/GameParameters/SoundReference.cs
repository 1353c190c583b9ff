/*
 * Wraps a sound id string; ToString returns that id, so the object prints as its id.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class SoundReference
    {
        public SoundReference(string id)
        {
            this.Id = id;
        }

        public string Id { get; private set; }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
