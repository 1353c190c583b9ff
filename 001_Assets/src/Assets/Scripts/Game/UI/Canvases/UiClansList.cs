/*
 * Clan search screen that filters by name, membership type, minimum score requirement and
 * location, and shows the results as pooled list rows. Initialize builds the three dropdowns from
 * game data and runs a first search. Search reads each dropdown's index back into the same
 * collection the options were built from, so options and collections must stay in matching order.
 * OnClansLoaded refills the pools and pads the list with empty placeholders up to eight rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Clans/UiClansList")]
    [UiTopPanelDisabled]
    public class UiClansList : UiCanvas
    {
        [SerializeField]
        private Text title;

        [SerializeField]
        private UiClanListProfile uiClanListProfile;
        [SerializeField]
        private InputField clanNameInputField;
        [SerializeField]
        private Dropdown clanTypeDropdown;
        [SerializeField]
        private Dropdown clanRequirementsDropdown;
        [SerializeField]
        private Dropdown clanPlaceDropdown;
        [SerializeField]
        private UiButtonComponent searchButton;
        [SerializeField]
        private Image empty;
        private Common.UiPool<UiClanListProfile> clansPool;
        private Common.UiPool<Image> emptyPool;

        /// <summary>
        /// Backing collections for the three dropdowns. Each dropdown's value is used as an index
        /// into the matching collection.
        /// </summary>
        private Dictionary<ClanMembershipConditions, string> clanTypesDictionary;
        private List<int> clanRequirements;
        private List<ClanLocation> countriesList;

        public override void Initialize()
        {
            base.Initialize();
            searchButton.OnClick.AddListener(OnSearchClicked);
            searchButton.Text = Localization.UiClanSearchButton();
            clanTypesDictionary = new Dictionary<ClanMembershipConditions, string>
                                  {
                                          {ClanMembershipConditions.Open, Localization.ClanTypeOpen()},
                                          {ClanMembershipConditions.Closed, Localization.ClanTypeClosed()},
                                  };
            // JoinScoreRequirements must be a comma-separated list of integers. int.Parse throws
            // on any entry that is not a number, for example the empty piece left by a trailing
            // comma.
            clanRequirements = GameData.ClanSettings.JoinScoreRequirements.Split(',').Select(int.Parse).ToList();
            countriesList = GameData.GetClanLocations(false).ToList();

            // The player's own score is added if missing and the list is re-sorted so the dropdown
            // can preselect it. Example: settings 100,500,1000 and score 320 give
            // 100,320,500,1000, and index 1 is selected.
            if (!clanRequirements.Contains(GameWorld.Strategy.Player.Score))
            {
                clanRequirements.Add(GameWorld.Strategy.Player.Score);
                clanRequirements.Sort();
            }
            countriesList.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            // Inserted after sorting so the entry with a null Id stays first. Choosing it passes a
            // null location to ListClans.
            countriesList.Insert(0, new ClanLocation {Id = null, Name_ByLanguage = GameData.GetLocalizationString("UiClanAllCountries").Text_ByLanguage});

            // Type options follow the dictionary's enumeration order. Search recovers the key
            // through Keys.ToList() at the same index, which relies on both enumerations matching.
            clanTypeDropdown.options = clanTypesDictionary.Select(v => new Dropdown.OptionData {text = v.Value}).ToList();
            clanRequirementsDropdown.options = clanRequirements.Select(i => new Dropdown.OptionData {text = i.ToString()}).ToList();
            clanPlaceDropdown.options = countriesList.Select(country => new Dropdown.OptionData {text = country.Name}).ToList();
            clanRequirementsDropdown.value = clanRequirements.IndexOf(GameWorld.Strategy.Player.Score);


            clansPool = new Common.UiPool<UiClanListProfile>(uiClanListProfile, false);
            emptyPool = new Common.UiPool<Image>(empty, false);
            Search();
            title.text = Localization.UiClanSearchTitle();
        }

        private void OnSearchClicked()
        {
            SoundManager.GetPlayer<UiSoundPlayer>().Play(UiSound.ArrowButtonClick);
            Search();
        }

        private void Search()
        {
            // An empty name field is sent as null rather than as an empty string.
            var searchName = !string.IsNullOrEmpty(clanNameInputField.text) ? clanNameInputField.text : null;
            var clanType = clanTypesDictionary.Keys.ToList()[clanTypeDropdown.value];
            var requirement = clanRequirements[clanRequirementsDropdown.value];
            var localizationId = countriesList[clanPlaceDropdown.value].Id;
            Debug.LogWarning($"Search: Name:{searchName}, country:{localizationId}, clanType:{clanType}, requirements:{requirement}");
            Promise<ClansResponse> promise = StrategyGameInstance.PlayerApi.ListClans(searchName,localizationId, clanType, requirement);
            promise.ContinueWith(OnClansLoaded);
        }

        private void OnClansLoaded(Promise<ClansResponse> promise)
        {
            // On error, the failure is logged and the previous rows stay in place, because the
            // pools are reset only on success.
            if (promise.HasErrors)
            {
                Log.Error("Loading clans list ended with error: " + promise.Error);
                return;
            }
            clansPool.Reset();
            emptyPool.Reset();
            foreach (var clan in promise.GetResult().Clans)
            {
                clansPool.GetNextElement().SetClanInfo(clan, GameData);
            }
            // Placeholders fill the list up to eight rows. For example, 3 clans give 5 empty
            // images, and 8 or more clans give none.
            while (emptyPool.ActiveElementsCount < 8 - clansPool.ActiveElementsCount)
                emptyPool.GetNextElement();
        }
    }
}
