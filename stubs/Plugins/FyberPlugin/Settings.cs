// Stand-in for the Fyber SDK for Unity (FyberPlugin.Settings): the settings the SDK was started with.
namespace FyberPlugin
{
    public sealed class Settings
    {
        private readonly string userId;

        internal Settings(string userId)
        {
            this.userId = userId;
        }

        public string GetUserId()
        {
            return this.userId;
        }
    }
}
