/*
 * Wraps the road path string read from JSON; ToString returns it unchanged.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class RoadType
    {
        public RoadType(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public override string ToString()
        {
            return this.Path;
        }
    }
}
