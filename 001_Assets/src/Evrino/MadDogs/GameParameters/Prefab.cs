/*
 * Wraps a prefab path from JSON. Name strips the folder and extension, so 'Units/Dog.prefab' gives
 * 'Dog'.
 */
using System.IO;

namespace Evrino.MadDogs.GameParameters
{
    public class Prefab
    {
        public Prefab(string fullPath)
        {
            this.FullPath = fullPath;
        }

        public string FullPath { get; private set; }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(this.FullPath); }
        }

        public override string ToString()
        {
            return this.FullPath;
        }
    }
}
