/*
 * Sends clan join request decisions through the strategy game's clan object and reacts when each
 * request promise completes. Accept and reject both go through Watch. Watch logs a failure with
 * the action and profile ID, refreshes clan info after success, and then calls the optional
 * onComplete.
 */
namespace Game.UI.Helpers
{
    using System;
    using Assets.Plugins.Async;
    using Assets.Scripts.Game.UI;

    public class UiClanRequestHelper
    {
        private readonly UiManager uiManager;

        public UiClanRequestHelper(UiManager uiManager)
        {
            if (uiManager == null)
            {
                throw new ArgumentNullException("uiManager");
            }

            this.uiManager = uiManager;
        }

        public void AcceptClanJoinRequest(string profileId, Action onComplete = null)
        {
            var clan = this.uiManager.StrategyGameInstance.Clan;
            this.Watch(clan.AcceptClanJoinRequest(profileId), "accept", profileId, onComplete);
        }

        public void RejectClanJoinRequest(string profileId, Action onComplete = null)
        {
            var clan = this.uiManager.StrategyGameInstance.Clan;
            this.Watch(clan.RejectClanJoinRequest(profileId), "reject", profileId, onComplete);
        }

        private void Watch(Promise request, string action, string profileId, Action onComplete)
        {
            // ContinueWith runs this whatever the outcome, so onComplete is called after a failure
            // too.
            request.ContinueWith(p =>
            {
                if (p.HasErrors)
                {
                    this.uiManager.Log.Error(string.Format("Clan join request {0} for {1} failed: {2}", action, profileId, p.Error));
                }
                else if (this.uiManager.StrategyGameInstance != null)
                {
                    // Reached only on success, and only while StrategyGameInstance is still set;
                    // otherwise the refresh is skipped.
                    this.uiManager.StrategyGameInstance.Clan.GetInfo(true);
                }

                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}
