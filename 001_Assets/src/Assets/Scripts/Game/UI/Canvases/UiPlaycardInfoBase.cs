/*
 * Provides the shared base for playcard info canvases. It wires the weapon buttons to
 * `ManageWeapon` with slot numbers, builds an active/passive tab pair that toggles two content
 * objects, and plays a UI sound for each interaction. Subclasses hook in through the virtual
 * `OnTalentsPressed`, `ManageWeapon` and `OnPlaycardSelected`. The playcard tab panel is built
 * lazily and at most once, and the utility-item popup closes on any click.
 */
using Assets.Scripts.Game.UI.Canvases;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.Sound;

namespace Assets.Scripts.Game.UI.Canvases
{
    public class UiPlaycardInfoBase : UiCanvas
    {
        [SerializeField]
        protected Button meleeWeaponButton, rangedWeaponButton;

        [SerializeField]
        protected UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        protected UiPlaycardTab playcardTab;

        [SerializeField]
        protected GameObject playcardsTabsGameObject;


        /// <summary>
        /// The active tab is the panel's first tab, index 0, and the passive tab is added after it.
        /// </summary>
        [SerializeField]
        private UiSimpleTab activeSimpleTab, passiveSimpleTab;

        [SerializeField]
        private GameObject activeGameObject;

        [SerializeField]
        private GameObject passiveGameObject;

        [SerializeField]
        protected Button talentsButton;

        [SerializeField]
        protected UiLabel talentsLabel;

        [SerializeField]
        protected Image talentsIcon;

        [SerializeField]
        protected Image utilityItemIcon;

        [SerializeField]
        protected Image utilityItemBackIcon;

        [SerializeField]
        protected Text utilityItemLabel;

        [SerializeField]
        protected Button utilityItemButton;

        [SerializeField]
        protected GameObject utilityPopUp;

        [SerializeField]
        protected Text utilityPopUpLabel;

        private UiTabPanel<UiTab> simpletabPanel;
        /// <summary>
        /// Null until `InitPlaycardTabPanel` runs, so subclass code reaching it beforehand would
        /// find no panel.
        /// </summary>
        protected UiTabPanel<UiTab> playcardsTabPanel;

        public override void Initialize()
        {
            base.Initialize();

            // Slot 0 means melee and slot 1 ranged, matching the slot switch in subclasses.
            meleeWeaponButton.onClick.AddListener(() => ManageWeapon(0));
            rangedWeaponButton.onClick.AddListener(() => ManageWeapon(1));

            simpletabPanel = new UiTabPanel<UiTab>(activeSimpleTab);
            simpletabPanel.AddCustomTab(passiveSimpleTab);
            simpletabPanel.OnTabSelected = OnTabSelected;
            simpletabPanel.OnClick.AddListener(OnTabClick);
            // Starts on index 0, the active tab.
            simpletabPanel.TrySetSelection(0);

            talentsButton.onClick.AddListener(OnTalentsPressed);
        }

        protected virtual void OnTalentsPressed()
        {
            SoundManager.PlayUiSound(UiSound.PlaycardInfoTalentsButton);
        }

        private void OnTabClick()
        {
            SoundManager.PlayUiSound(UiSound.PlaycardInfoTabClick);
        }

        private void OnPlaycardClicked()
        {
            SoundManager.PlayUiSound(UiSound.PlaycardInfoPlaycardClick);
        }

        /// <summary>
        /// Returns early once built, so repeated calls do not create a second panel or add the
        /// click sound twice.
        /// </summary>
        protected void InitPlaycardTabPanel()
        {
            if (playcardsTabPanel != null)
            {
                return;
            }

            playcardsTabPanel = new UiTabPanel<UiTab>(playcardTab);
            playcardsTabPanel.OnTabSelected = OnPlaycardSelected;
            playcardsTabPanel.OnClick.AddListener(OnPlaycardClicked);
        }

        /// <summary>
        /// Shows exactly one of the two content objects, chosen by comparing the selected tab with
        /// each tab reference.
        /// </summary>
        private void OnTabSelected(IUiData arg0)
        {
            activeGameObject.SetActiveFast(simpletabPanel.GetSelectedTab() == activeSimpleTab);
            passiveGameObject.SetActiveFast(simpletabPanel.GetSelectedTab() == passiveSimpleTab);
        }

        protected virtual void ManageWeapon(int slot)
        {
            SoundManager.PlayUiSound(UiSound.PlaycardInfoWeaponInfoClick);
        }

        /// <summary>
        /// Each new card resets to the first tab. The null check covers selections that arrive
        /// before `Initialize` has built `simpletabPanel`.
        /// </summary>
        protected virtual void OnPlaycardSelected(IUiData data)
        {
            if (simpletabPanel != null)
            {
                simpletabPanel.TrySetSelection(0);
            }
        }

        /// <summary>
        /// Registers a close-on-any-click listener before showing the popup, so the next click
        /// anywhere hides it.
        /// </summary>
        protected void OnShowUtilityItemPopUp() 
        {
            UiManager.AddAnyClickListener(CloseUtilityItemPopUp);
            utilityPopUp.Enable();
        }

        /// <summary>
        /// Tolerates a missing manager and a destroyed popup object, and unregisters itself so it
        /// fires only once per opening.
        /// </summary>
        protected void CloseUtilityItemPopUp()
        {
            if (UiManager != null)
            {
                UiManager.RemoveAnyClickListener(CloseUtilityItemPopUp);
            }

            if (utilityPopUp)
            {
                utilityPopUp.Disable();
            }
        }
    }
}
