/*
 * Handles full-screen navigation. RedirectTo destroys every canvas, records the previous and
 * current screen, creates the canvas for the target, and then notifies listeners, mission checks
 * and analytics. A history list of visited screens backs OnBackPressed, which pops entries and
 * redirects with the back-button flag set. The city map and loading screens restart the history.
 * While a battle is current, only the city map, loading and None screens can be reached.
 * CurrentScreen, PreviousScreen and IsBattle change only inside RedirectTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Canvases.CityMap;
using Assets.Scripts.Game.UI.Canvases.Messages;

namespace Assets.Scripts.Game.UI {

    public class UiScreenManager {

        private readonly UiManager uiManager;

        /// <summary>
        /// Holds visited screens in order, and its last entry normally matches the current screen.
        /// Loading, None and UiFakeBattleResults are never appended, and both UiCityMap and Loading
        /// clear it.
        /// </summary>
        private readonly List<UiScreen> screenHistory = new List<UiScreen>();

        public UiScreenManager(UiManager uiManager) {
            if ( uiManager == null ) {
                throw new ArgumentNullException("uiManager");
            }
            this.uiManager = uiManager;
        }
        public UiScreen CurrentScreen { get; private set; }
        public UiScreen PreviousScreen { get; private set; }
        /// <summary>
        /// True only while the current screen is UiBattle; RedirectTo uses it to refuse most
        /// targets during a battle.
        /// </summary>
        public bool IsBattle { get; private set; }
        public void RedirectTo(UiScreen uiScreen, Dictionary<string, string> path = null, bool isBackButton = false, bool force = false) {
            uiManager.Log.Info("UiScreenManager: redirectTo : " + uiScreen);
            // Ignores the redirect when the target is already on top of the history and force is
            // false. It is also ignored when a battle is current and the target is anything but
            // UiCityMap, None or Loading. In both cases nothing is destroyed and the history is
            // left unchanged.
            if ( ( screenHistory.Any() && screenHistory.Last() == uiScreen && !force ) || (IsBattle && uiScreen != UiScreen.UiCityMap && uiScreen != UiScreen.None && uiScreen != UiScreen.Loading)) {
                return;
            }

            // Refuses player-related screens when there is no game instance or player, or when the
            // player is abandoned.
            if ( uiScreen == UiScreen.UiMyProfilePlayer || uiScreen == UiScreen.UiProfilePlayer || uiScreen == UiScreen.UiRatings
                  || uiScreen == UiScreen.UiClans) {
                if (uiManager == null || uiManager.StrategyGameInstance == null || uiManager.StrategyGameInstance.Player == null || uiManager.StrategyGameInstance.Player.IsAbandoned) {
                    return;
                }
            }

            // ReloadGame is rebuilt as the city map, so it also clears the history below.
            if ( uiScreen == UiScreen.ReloadGame ) {
                uiScreen = UiScreen.UiCityMap;
            }

            if ( SoundManager.IsReady ) {
                SoundManager.GetPlayer<Sound.Players.AmbientPlayer>().StopAndRemoveAudioClips();
            }

            // Destroys everything on screen before the new screen's canvas is created, and passes
            // isBackButton on to the canvas manager.
            uiManager.UiCanvasManager.DestroyAllCanvases(isBackButton);

            // State changes before the canvas is created, so anything read during canvas creation
            // already sees the new CurrentScreen and IsBattle.
            PreviousScreen = CurrentScreen;
            CurrentScreen = uiScreen;
            IsBattle = uiScreen == UiScreen.UiBattle;

            switch ( uiScreen ) {
                case UiScreen.UiCityMap:
                    CreateCanvas<UiCityMapCanvas>(path);
                    // The history is cleared after the canvas is made, and the end of RedirectTo
                    // then adds UiCityMap as the only entry.
                    screenHistory.Clear();

                    break;
                case UiScreen.UiGang:
                    CreateCanvas<UiGang>(path);
                    break;
                case UiScreen.UiHeadHunter:
                    CreateCanvas<UiHeadHunter>(path);
                    break;
                case UiScreen.UiBank:
					CreateCanvas<UiBank>(path);
					break;
                case UiScreen.UiPlaycardInfo:
                    CreateCanvas<UiPlaycardInfo>(path);
                    break;
                case UiScreen.UiProfilePlayer:
                    CreateCanvas<UiMyProfilePlayer>(path);
                    break;
                case UiScreen.UiGarage:
                    CreateCanvas<UiGarage>(path);
                    break;
                case UiScreen.UiGarageBuy:
                    CreateCanvas<UiGarageBuy>(path);
                    break;
                case UiScreen.UiCases:
                    CreateCanvas<UiCases>(path);
                    break;
                case UiScreen.UiWeaponStore:
                    CreateCanvas<UiWeaponsStore>(path);
                    break;
                case UiScreen.UiTalents:
                    CreateCanvas<UiTalents>(path);
                    break;
                case UiScreen.UiTalentsStore:
                    CreateCanvas<UiTalentsStore>(path);
                    break;
                case UiScreen.UiTalentsArmory:
                    CreateCanvas<UiTalentsArmory>(path);
                    break;
                case UiScreen.UiBattle:
                    CreateCanvas<UiBattleLoadScreen>(path);
                    break;
                case UiScreen.UiClans:
                    // With no clan info, the promo canvas is shown. Otherwise clan info is
                    // requested with true before the clans canvas is created.
                    if (uiManager.ClanInfo == null)
                        CreateCanvas<UiClanPromo>(path);
                    else {
                        uiManager.StrategyGameInstance.Clan.GetInfo(true);
                        CreateCanvas<UiClans>(path);
                    }
                    break;
                case UiScreen.UiBattleTv:
                    CreateCanvas<UiBattleTv>(path);
                    break;
                case UiScreen.UiClanProfile:
                    CreateCanvas<UiCloudsBackground>(path);
                    CreateCanvas<UiClanProfile>(path);
                    break;
                case UiScreen.UiAchievements:
                    CreateCanvas<UiAchievements>(path);
                    break;
                case UiScreen.UiSettings:
                    CreateCanvas<UiSettings>(path);
                    break;
                case UiScreen.UiRatings:
                    CreateCanvas<UiRatings>(path);
                    break;
                case UiScreen.UiMail:
                    CreateCanvas<UiMail>(path);
                    break;
                case UiScreen.UiCheats:
                    CreateCanvas<UiCheats>(path);
                    break;
                case UiScreen.UiFriends:
                    CreateCanvas<UiFriends>(path);
                    break;
                case UiScreen.UiMyProfilePlayer:
                    CreateCanvas<UiMyProfilePlayer>(path);
                    break;
                case UiScreen.UiPlaycardInfoWeaponManagement:
                    CreateCanvas<UiPlaycardInfoWeaponManagement>(path);
                    break;
                case UiScreen.UiInformant:
                    uiManager.ResetRaidsPopUp();
                    CreateCanvas<UiInformant>(path);
                    break;
                case UiScreen.UiInformantMission:
                    CreateCanvas<UiInformantMission>(path);
                    break;
                case UiScreen.UiCasinoWheel:
                    CreateCanvas<Canvases.Casino.UiCasinoWheel>(path);
                    break;
                case UiScreen.UiArmory:
                    CreateCanvas<UiArmory>(path);
                    break;
                case UiScreen.UiVipStore:
                    CreateCanvas<global::Game.UI.Canvases.UiVipStore>(path);
                    break;
				case UiScreen.UiContactSupport:
					CreateCanvas<global::Game.UI.Canvases.UiContactSupport>(path);
					break;
                case UiScreen.UiItemInfo:
                    CreateCanvas<UiItemInfo>(path).SetLastItem();
                    break;
                case UiScreen.UiWeaponDisassemble:
                    CreateCanvas<global::Game.UI.Canvases.UiWeaponDisassemble>(path);
                    break;
                case UiScreen.ReloadGame:
                    break;
                case UiScreen.Loading:
                    // SelfDestruction is turned off on the loading canvas. The history is cleared
                    // and Loading is not re-added below, so it stays empty until another screen is
                    // opened.
                    CreateCanvas<UiFakeLoadScreen>(path).SelfDestruction = false;
                    screenHistory.Clear();
                    break;
                case UiScreen.UiDailyQuests:
                    uiManager.ResetDailyQuestPopUp();
                    CreateCanvas<UiDailyQuests>(path);
                    break;
                // These screens create no canvas here, but they still raise the change event and
                // are added to the history.
                case UiScreen.UiCasino:
                    break;
                case UiScreen.UiCasinoChoise:
                    break;
                // None shows the fake battle results canvas, just as UiFakeBattleResults does.
                case UiScreen.None:
                    CreateCanvas<global::Game.UI.Canvases.Battle.UiFakeBattleResults>(path);
                    break;
                case UiScreen.UiBattlePrepare:
                    CreateCanvas<UiBattlePrepare>(path);
                    break;
                case UiScreen.UiFakeBattleResults:
                    CreateCanvas<global::Game.UI.Canvases.Battle.UiFakeBattleResults>(path);
                    break;
                default:
                    // Any other value throws after the canvases have already been destroyed and
                    // CurrentScreen has already been set.
                    throw new ArgumentOutOfRangeException("uiScreen", uiScreen, null);
            }
            UiManager.RaiseUiEvent(new UiScreenIsChangedEvent(PreviousScreen, CurrentScreen));

            uiManager.CheckStartedMissions();
            uiManager.AnaliticsController.ChangeCurrentScreen(uiScreen);

            // Removing a matching top entry before appending keeps a forced redirect to the same
            // screen at one entry: [CityMap, Gang] forced to Gang stays [CityMap, Gang].
            if ( screenHistory.Any() && screenHistory.Last() == uiScreen ) {
                screenHistory.RemoveAt(screenHistory.Count - 1);
            }
            if ( uiScreen != UiScreen.Loading && uiScreen != UiScreen.None && uiScreen != UiScreen.UiFakeBattleResults) {
                screenHistory.Add(uiScreen);
            }
        }

        /// <summary>
        /// Public and returns the canvas, so callers can configure it right away, as the UiItemInfo
        /// and Loading cases do.
        /// </summary>
        public T CreateCanvas<T>(Dictionary<string, string> path) where T: Common.Canvas.UiCanvas {
            return uiManager.UiCanvasManager.GetOrCreateCanvasForUiScreenManager<T>(path);
        }

        /// <summary>
        /// Removes the first occurrence only when the screen is neither the first nor the last
        /// entry. With [CityMap, Gang, Garage], Gang is removed, while CityMap or Garage would be
        /// left in place.
        /// </summary>
        public void RemoveScreenFromHistory(UiScreen screen) {
            if ( screenHistory.Any() && screenHistory.First() != screen && screenHistory.Last() != screen) {
                screenHistory.Remove(screen);
            }
        }

        /// <summary>
        /// Throws when the history is empty, which is the state right after a Loading redirect.
        /// Outside the tutorial, a press first closes the top popup if there is one, and only
        /// otherwise navigates.
        /// </summary>
        public void OnBackPressed() {
            if (!screenHistory.Any()) {
                throw new ArgumentOutOfRangeException("Can't find any uiScreens in screenHistory");
            }

            if ( !UiBackButton.IsAvailable ) {
                return;
            }

            if ( UiTutorial.IsTutorial == false ) {
                if ( uiManager.UiCanvasManager.TryDestroyLastPopup() ) {
                    return;
                }
            }

            // Trace for [CityMap, Gang, Garage]: Garage is popped, Gang becomes the target and is
            // removed too, and RedirectTo(Gang) adds it back, giving [CityMap, Gang]. With only
            // [CityMap], nothing is popped here and the entry is removed below. The now-empty
            // history lets RedirectTo rebuild the city map instead of ignoring it as a duplicate.
            if ( screenHistory.Count > 1 ) {
                screenHistory.RemoveAt(screenHistory.Count - 1);
            }
            var ui = screenHistory.Last();
            if ( ui == UiScreen.Loading ) {
                ui = UiScreen.UiCityMap;
            }

            screenHistory.RemoveAt(screenHistory.Count - 1);

            RedirectTo(ui, null, true);
        }
    }
}
