/*
 * Hosts the clan screens behind five tabs and shows one child canvas at a time for the selected
 * tab. Initialize builds the tab panel, shows or hides tabs depending on whether
 * UiManager.ClanInfo is set, and asks a live clan for its info. OnTabSelected swaps CurrentCanvas,
 * and its setter destroys the previous child. OnEvent reacts to clan info updates and clan-change
 * notifications by refreshing tab visibility and returning to the my-clan tab, or by leaving for
 * the city map when the clan is gone.
 */
using System;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;


namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Clans/UiClans")]
    [UiTopPanelDisabled]
    public class UiClans : UiCanvas
    {
        [SerializeField]
        private UiSimpleTab myClanTab;
        [SerializeField]
        private UiSimpleTab chatTab;
        [SerializeField]
        private UiSimpleTab clansTab;
        [SerializeField]
        private UiSimpleTab createClanTab;
        [SerializeField]
        private UiSimpleTab searchClanTab;
        private UiCanvas currentCanvas;
        private UiTabPanel<UiTab> tabPanel;
        /// <summary>
        /// Snapshot of UiManager.ClanInfo taken by UpdateTabVisibilities. OnEvent compares it
        /// before and after a refresh to detect that the player has just gained a clan.
        /// </summary>
        private PrivateClanInfo clanInfo;
        public UiCanvas CurrentCanvas
        {
            get { return currentCanvas; }
            // The old child is destroyed only when a different canvas replaces it, so assigning
            // the same instance again leaves it alive rather than destroying what is being kept.
            set
            {
                if (currentCanvas != null && currentCanvas != value)
                {
                    currentCanvas.Destroy();
                }
                currentCanvas = value;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Tab Ids run from "0" to "4" in the order the tabs are added to the panel below.
            myClanTab.SetData(new UiSimpleTabData
                              {
                                      Id = 0.ToString(),
                                      Title = Localization.UiClanMyClanTab()
                              });
            chatTab.SetData(new UiSimpleTabData
                            {Id = 1.ToString(), Title = Localization.UiClanChatTab()});
            clansTab.SetData(new UiSimpleTabData
                            {Id = 2.ToString(), Title = Localization.ClansButton()});
            createClanTab.SetData(new UiSimpleTabData
                                  {
                                          Id = 3.ToString(),
                                          Title = Localization.UiClanCreateTab()
                                  });
            searchClanTab.SetData(new UiSimpleTabData
                                  {
                                          Id = 4.ToString(),
                                          Title = Localization.UiClanSearchTab()
                                  });
            // myClanTab is both the first tab and the one with Id 0, so SetSelection(0) further
            // down picks it.
            tabPanel = new UiTabPanel<UiTab>(myClanTab, false);
            tabPanel.AddCustomTab(chatTab, false);
            tabPanel.AddCustomTab(clansTab, false);
            tabPanel.AddCustomTab(createClanTab, false);
            tabPanel.AddCustomTab(searchClanTab, false);
            tabPanel.OnTabSelected = OnTabSelected;
            tabPanel.OnClick.AddListener(OnTabClicked);
            // Visibility is set before any selection so that the visible tabs match the current
            // clan state.
            UpdateTabVisibilities();
            // Only a player with clan info gets an initial selection here. Without it, no tab is
            // chosen by Initialize, and a caller such as ShowCreateClan or ShowSearchClan picks
            // one.
            if (UiManager.ClanInfo != null)
            {
                tabPanel.SetSelection(0);
            }
            // Only a present, non-abandoned clan is asked for info. Here GetInfo gets false,
            // whereas the ClanChanged notification path in OnEvent passes true.
            if (StrategyGameInstance.Clan != null && !StrategyGameInstance.Clan.IsAbandoned)
                StrategyGameInstance.Clan.GetInfo(false);
        }

        public void ShowCreateClan()
        {
            tabPanel.SetSelection(createClanTab);
        }

        public void ShowSearchClan()
        {
            tabPanel.SetSelection(searchClanTab);
        }

        public void ShowMyClan()
        {
            tabPanel.SetSelection(myClanTab);
        }

        private void OnTabClicked()
        {
            SoundManager.PlayUiSound(UiSound.ClansTabClick);
        }

        /// <summary>
        /// Each check compares the selected tab object. clansTab and searchClanTab both open
        /// UiClansList, and a selection matching none of them leaves CurrentCanvas unchanged.
        /// </summary>
        private void OnTabSelected(IUiData data)
        {
            if (tabPanel.GetSelectedTab() == chatTab)
            {
                CurrentCanvas = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClanChat>();
            }
            if (tabPanel.GetSelectedTab() == myClanTab)
            {
                CurrentCanvas = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClanProfile>();
            }
            if (tabPanel.GetSelectedTab() == clansTab)
            {
                CurrentCanvas = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClansList>();
            }

            if (tabPanel.GetSelectedTab() == createClanTab)
            {
                CurrentCanvas = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiCreateClan>();
            }
            if (tabPanel.GetSelectedTab() == searchClanTab)
            {
                CurrentCanvas = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClansList>();
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is PrivateClanInfoUpdatedEvent)
            {
                var info = (PrivateClanInfoUpdatedEvent) eventObject;
                // Losing the clan while the profile or chat is open leaves the clan screens
                // entirely for the city map instead of switching tabs.
                if (currentCanvas is UiClanProfile||currentCanvas is UiClanChat)
                {
                    if (info.NewClanInfo == null)
                    {
                        UiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap, null, false);
                        return;
                    }
                }

                // Example: clanInfo was null, so the create and search tabs were visible. The
                // update sets UiManager.ClanInfo, UpdateTabVisibilities shows the my-clan and chat
                // tabs, and ShowMyClan selects the profile.
                var hadClanBefore = clanInfo != null;
                UpdateTabVisibilities();
                if (!hadClanBefore && clanInfo != null)
                {
                    ShowMyClan();
                }
                // The condition groups as (create form not in edit mode) or (profile open). In
                // either case the tabs are refreshed and the profile is shown again.
                if (currentCanvas is UiCreateClan && !((UiCreateClan) currentCanvas).IsEditMode || currentCanvas is UiClanProfile)
                {
                    UpdateTabVisibilities();
                    ShowMyClan();

                }
            }
            if (eventObject is UiNotificationGettedEvent)
            {
                var notification = (UiNotificationGettedEvent) eventObject;
                // A ClanChanged notification refetches clan info with GetInfo(true) when a live
                // clan exists, and otherwise refreshes the profile. Both paths call ShowMyClan in
                // the promise continuation.
                if (notification.notification.Type == NotificationMessageType.ClanChanged)
                {
                    if (StrategyGameInstance.Clan != null && !StrategyGameInstance.Clan.IsAbandoned)
                    {
                        StrategyGameInstance.Clan.GetInfo(true).ContinueWith(p => ShowMyClan());
                        return;
                    }
                    StrategyGameInstance.RefreshProfileInfo().ContinueWith(p => ShowMyClan());
                }
            }
        }

        /// <summary>
        /// Either the my-clan and chat pair or the create and search pair is visible, never both,
        /// and clansTab stays hidden in every case.
        /// </summary>
        private void UpdateTabVisibilities()
        {
            clanInfo = UiManager.ClanInfo;
            myClanTab.gameObject.SetActiveFast(clanInfo != null);
            chatTab.gameObject.SetActiveFast(clanInfo != null);
            clansTab.gameObject.SetActiveFast(false);
            createClanTab.gameObject.SetActiveFast(clanInfo == null);
            searchClanTab.gameObject.SetActiveFast(clanInfo == null);
        }
    }
}
