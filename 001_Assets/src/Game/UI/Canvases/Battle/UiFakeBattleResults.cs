/*
 * Result screen with no animation: ads are turned off, SetData calls OnAnimationEnded straight
 * away, and exiting redirects to the city map.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI;

namespace Game.UI.Canvases.Battle
{
    [UiResource("MissionComplete/UiFakeBattleResults")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiFakeBattleResults : Assets.Scripts.Game.UI.Canvases.Battle.UiBattleResult {
        
        public override void Initialize()
        {
            base.Initialize();

            // Ads are disabled both in the flag and on the button.
            adsAvailable = false;
            ChangeAdsButtonState(false);
            
            this.name= "UiFakeBattleResults";
        }

        public override void SetData(Evrino.MadDogs.Game.ItemsWithQuantity reward) {
            base.SetData(reward);

            OnAnimationEnded();
        }

        protected override void ExitToCity() {
            this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
        }
    }
}
