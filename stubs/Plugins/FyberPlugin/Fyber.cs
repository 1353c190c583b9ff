// Stand-in for the Fyber SDK for Unity (FyberPlugin.Fyber): the start-up builder. With no ad network behind it,
// only the user id is kept.
namespace FyberPlugin
{
    public sealed class Fyber
    {
        private string userId;

        private Fyber()
        {
        }

        public static Fyber With(string appId)
        {
            return new Fyber();
        }

        public Fyber WithUserId(string userId)
        {
            this.userId = userId;
            return this;
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        public Fyber WithManualPrecaching()
        {
            return this;
        }

        public Settings Start()
        {
            return new Settings(this.userId);
        }
    }
}
