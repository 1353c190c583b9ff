/*
 * Battle TV canvas shown without the top panel; only the playcard handler does anything, opening
 * info for one fixed playcard.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("BattleTv/UiBattleTv")]
    [UiTopPanelDisabled]
    public class UiBattleTv : UiCanvas
    {
        private UiTabPanel<UiTab> tabPanel;

        public override void Initialize()
        {
            base.Initialize();
        }

        private void OnClanClicked()
        {
        }

        private void OnNameClicked()
        {
        }

        private void OnPlaycardClicked()
        {
            // Opens info for a fixed playcard ID rather than one the user picks.
            UiManager.ShowPlaycardInfo("PlaycardPhilAnarchist");
        }

        private void OnTabSelected(IUiData arg0)
        {
        }
    }
}
