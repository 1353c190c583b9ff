/*
 * Achievements screen with a tasks tab and a medals tab. Selecting a tab shows that tab's content
 * and hides the other, and each Back button inside opens the achievements info popup.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Achievements/UiAchievements")]
    [UiTopPanelDisabled]
    public class UiAchievements : UiCanvas
    {
        [SerializeField]
        private UiSimpleTab tasksTab;
        [SerializeField]
        private UiSimpleTab medalsTab;

        [SerializeField]
        private GameObject tasksContent;
        [SerializeField]
        private GameObject medalsContent;


        private UiTabPanel<UiTab> tabPanel;

        public override void Initialize()
        {
            base.Initialize();

            // With the pattern flag off, tasksTab itself becomes tab 0 and medalsTab is added as
            // tab 1. The callback is set before SetSelection(0), so it is already in place if that
            // selection raises it.
            tabPanel = new UiTabPanel<UiTab>(tasksTab, useFirstElementAsPatternOnly: false);
            tabPanel.AddCustomTab(medalsTab);
            tabPanel.OnTabSelected = OnTabSelected;
            tabPanel.SetSelection(0);

            // Inactive children are included, and buttons are matched only by the object name
            // Back.
            var backButtons = GetComponentsInChildren<Button>(true).Where(c => c.gameObject.transform.name == "Back");
            foreach (var button in backButtons)
            {
                button.onClick.AddListener(() => 
                    UiCanvasManager.GetOrCreatePopup<UiAchievementsInfo>());
            }
        }

        private void OnTabSelected(IUiData data)
        {
            tasksContent.SetActiveFast(tabPanel.GetSelectedTab() == (UiTab) tasksTab);
            medalsContent.SetActiveFast(tabPanel.GetSelectedTab() == (UiTab)medalsTab);
        }
    }
}
