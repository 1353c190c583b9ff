/*
 * An immutable pair of Russian and English texts for one string, set once in the constructor.
 */
namespace Utils
{
    public sealed class PreloadedLocalizedString
    {
        public PreloadedLocalizedString(string ru, string en)
        {
            this.Ru = ru;
            this.En = en;
        }

        public string Ru { get; private set; }
        public string En { get; private set; }
    }
}
