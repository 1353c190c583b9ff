/*
 * Sets a UI Text label once, at start-up, to a string looked up by a key picked in the Unity
 * Inspector. The serialized enum value selects one case of the switch in Start, and that case
 * calls one parameterless method on the LocalizationStrings object. That object is reached from
 * the assigned UiCanvas through StrategyGameInstance and GameData. The returned string is
 * upper-cased when the flag asks for it, then written to the Text component on the same
 * GameObject. All three fields are set in the Inspector and read only in Start, and nothing writes
 * the label again afterwards.
 */
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs a UnityEngine.UI.Text on the same GameObject, because Start looks it up with GetComponent
/// and writes to it at the end. One instance drives exactly one label, so every label in a scene
/// needs its own component with its own key chosen in the Inspector.
/// </summary>
public class LocalisationSimpleLabels : MonoBehaviour
{
    /// <summary>
    /// Keys selectable in the Inspector, one per label string. Unity saves an enum field by its
    /// underlying integer, and these members take implicit values from 0 in declaration order.
    /// Inserting, removing or reordering members therefore shifts the number of every later member
    /// and re-points labels already saved in scenes and prefabs to different strings. Example:
    /// VipPageName is 0, VipPageBuy is 6 and CasinoPageAdRollIn is 169.
    /// </summary>
    private enum Localisation
    {
        /// <summary>
        /// Value 0, which is also the value a freshly added component holds for localisationType.
        /// Until another key is picked, a new label shows whatever VipPageName() returns.
        /// </summary>
        VipPageName,
        VipPageStatusIsActive,
        VipPageLeft,
        VipPageWillGet,
        VipPageMoreCases,
        VipPageNoAds,
        VipPageBuy,
        DailyQuestPageName,
        DailyQuestPageChangeQuest,
        GangPageName,
        GangPageSpecialization,
        GangPageInRaid,
        ArmoryPageName,
        ArmoryPageAvailableForPersons,
        ArmoryPageDisassemble,
        GaragePageName,
        GaragePageInSquad,
        GaragePageBonuses,
        TalantsPageName,
        RatingsPageName,
        RatingsPagePlace,
        RatingsPagePlayerName,
        RatingsPageLevel,
        RatingsPageAuthority,
        RatingsPageWinLose,
        CasesPageName,
        CasesPageOpenCase,
        CasesPageSpeedUp,
        BankPageName,
        BankPageBuy,
        BankPageSelect,
        SupportPageName,
        SupportPageContactSupportTitle,
        SupportPageMessage,
        SupportPageEmail,
        SupportPageBaseText,
        SupportPageSend,
        WeaponStorePageName,
        WeaponStoreHave,
        /// <summary>
        /// WeaponStoreNewItemsIn (39) and WeaponStoreBuy (40) are each read by two cases in Start.
        /// The other two are the cases for TalantStorePageNewItemsIn and VipPageBuy, so editing
        /// either of these strings changes two labels at once.
        /// </summary>
        WeaponStoreNewItemsIn,
        WeaponStoreBuy,
        HeadHunterPageName,
        HeadHunterNewItemsIn,
        HeadHunterBuy,
        HeadHunterBuyAll,
        CasinoPageName,
        CasinoPageSelectBet,
        CasinoPageFreeRotate,
        CasinoPageForAds,
        GarageBuyPageName,
        GarageBuyPageBonuses,
        GarageBuyPageNewItemsIn,
        GarageBuyPageBuy,
        InformantPageName,
        InformantPageOpen,
        InformantPageMinLevel,
        InformantPageSelectRaid,
        InformantPageEase,
        InformantPageStart,
        InformantPageForAds,
        InformantMissionPageSquadPower,
        InformantPageNeededPower,
        PlayerLevelUpTitle,
        PlayerLevelUpAvailable,
        PlayerLevelUpContinue,
        LevelUpWeaponTitle,
        LevelUpWeaponUpgradeText,
        LevelUpWeaponUpgradeButton,
        LevelUpWeaponTitleSecond,
        LevelUpPlaycardTitle,
        LevelUpPlaycardUpgrade,
        LevelUpPlaycardExpience,
        LevelUpPlaycardContinue,
        TalantStorePageName,
        TalantStorePageBuy,
        TalantStorePageNewItemsIn,
        ItemInfoPageName,
        ItemInfoPageRemoveModification,
        ItemInfoPageUpgrade,
        ItemInfoPageDisassemble,
        WeaponDisassemblePageSimpleTitle,
        WeaponDisassemblePagePaidTitle,
        WeaponDisassemblePageWillGet,
        WeaponDisassemblePageWillLose,
        WeaponDisassemblePageFreeDisassembleButton,
        WeaponDisassemblePagePaidDisassembleButton,
        WeaponDisassemblePageModificationPaidLostDescription,
        RewardPageContinue,
        ProfileNonActiveVip,
        GarageDriveCar,
        CasinoPageRoll,
        InformantPageGetReward,
        ProfileActivateVipStatus,
        CasinoPageFreeRollIn,
        BattleLoadingWaitingForOtherPlayer,
        ConnectionStatusTitle,
        ConnectionStatusDescription,
        CityMapBattle,
        BattleResultsBonus,
        BattleResultsLose,
        BattleResultsWin,
        BattleResultsDraw,
        BattlePrepairePageFree,
        BattlePrepairePageNewIn,
        BattlePrepairePageTitle,
        WeaponManagmentPageGetWeapon,
        WeaponManagmentPageToWeaponShop,
        WeaponManagmentPageAddModification,
        WeaponManagmentPageLevel,
        WeaponManagmentPageTitle,
        PopUpUseButton,
        PopUpCloseButton,
        /// <summary>
        /// BattleYourTurn (112) and BattleOpponetsTurn (113) read methods with other names,
        /// BattleYouTurn() and BattleEnemyTurn(). Their cases in Start appear in the reverse order
        /// of these members, which has no effect on which branch runs.
        /// </summary>
        BattleYourTurn,
        BattleOpponetsTurn,
        InformantPageRaidCompleted,
        InformantPageCompleteRaid,
        InformantPageRaidInProgress,
        InformantPageCreateRaidPage,
        InformantPageCreateRaidSelectButton,
        InformantPageCreateRaidDesctiption,
        BattleLoadingPageVipGang,
        PopUpNotEnoughMoneyToBank,
        PopUpNotEnoughMoneyToTitle,
        TalesnLearnPageTitle,
        TalesnLearnPageLearnButton,
        TalesnLearnPageTraining,
        TalesnLearnPageForgetButton,
        TalesnLearnPageWaitWhileLearning,
        TalesnLearnPageChangeButton,
        BattleEnemySurrended,
        ModificationsPageTitle,
        ModificationsPageRemoveButton,
        ModificationsPageAdd,
        ModificationsPageSetButton,
        ModificationsSelectPageTitle,
        ModificationsPageNoItems,
        ModificationsPageGoToShop,
        NoConnectionTitle,
        NoConnectionDescription,
        LowSpeedConnectionTitle,
        LowSpeedConnectionDescription,
        LowSpeedConnectionButton,
        TutorialDragHere,
        PopUpContinueButton,
        TutorialPressButton,
        PopUpOkButton,
        ParameterNameRangedDamage,
        ParameterNameBluntDamage,
        ParameterNameEdgedDamage,
        ParameterNameFistDamage,
        ParameterNameAttackZone,
        ParameterNameMagazineSize,
        ParameterNameMeleeAccuracy,
        ParameterNameMeleeCritical,
        ParameterNameRangedAccuracy,
        ParameterNameRangedCritical,
        SettingsPrivacyPolicy,
        SettingsTermsOfService,
        UiClanClanNameLabel,
        UiClanClanTypeLabel,
        UiClanClanRequirementsLabel,
        UiClanClanCountryLabel,
        UiClanClanMembersLabel,
        UiClanMemberScoreLabel,
        UiClanMemberClanLabel,
        UiClanMemberNameLabel,
        UiClanMemberLevelLabel,
        UiClanMemberPlaceLabel,
        UiClanSearchButton,
        /// <summary>
        /// Last member, value 169, and the highest value the switch in Start accepts. Adding new
        /// keys after it is the only placement that leaves the numbers of all existing members, and
        /// so all saved labels, unchanged.
        /// </summary>
        CasinoPageAdRollIn
    }

    /// <summary>
    /// Start dereferences canvas.StrategyGameInstance.GameData.LocalizationStrings in whichever
    /// case runs, so this must be assigned in the Inspector. Every link of that chain must also be
    /// usable by the time this component's Start runs. Unity gives no fixed order between the Start
    /// calls of different objects, so the chain cannot depend on another object's Start having run
    /// first.
    /// </summary>
    [SerializeField] private UiCanvas canvas;
    /// <summary>
    /// When true, the looked-up string goes through string.ToUpper before display. When false, it
    /// is shown exactly as the lookup returned it.
    /// </summary>
    [SerializeField] private bool upperCase;
    /// <summary>
    /// The key this label shows, saved by integer value. A saved number with no matching member
    /// reaches the default branch of the switch and throws.
    /// </summary>
    [SerializeField] private Localisation localisationType;

    /// <summary>
    /// Unity calls this once, before the first frame in which the component is enabled. It fetches
    /// the Text, picks the lookup by localisationType, applies optional upper-casing and writes the
    /// result. Because it runs only once, a different string returned later by the same lookup
    /// never reaches this label.
    /// </summary>
    private void Start()
    {
        // Fetched before the switch but used only in the final assignment. If the GameObject has
        // no Text component, this yields null and the lookup still runs, so the exception appears
        // only on the last line of Start.
        var text = GetComponent<Text>();
        // Declared without a value. The compiler accepts the read after the switch only because
        // each case assigns it before break and the default throws. A new case must also assign
        // it, or the code will not compile.
        string locale;
        // Case order has no effect on which branch runs, so cases need not follow the enum's
        // declaration order. For example, the case for CasinoPageAdRollIn (169) sits beside
        // CasinoPageFreeRollIn (93) in the middle of the switch.
        switch (localisationType)
        {
            // Each case has the same shape: one parameterless call on LocalizationStrings, its
            // result kept in locale, then break. The canvas chain is written out again in every
            // case, but only one case runs per Start, so it is walked once per label.
            case Localisation.VipPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageName();
                break;
            case Localisation.VipPageStatusIsActive:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageStatusIsActive();
                break;
            case Localisation.VipPageLeft:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageLeft();
                break;
            case Localisation.VipPageWillGet:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageWillGet();
                break;
            case Localisation.VipPageMoreCases:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageMoreCases();
                break;
            case Localisation.VipPageNoAds:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.VipPageNoAds();
                break;
            case Localisation.VipPageBuy:
                // VipPageBuy (6) reads WeaponStoreBuy(), not a method of its own name. It shares
                // that string with the WeaponStoreBuy key (40), so the two labels cannot show
                // different text while this case stays as it is.
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStoreBuy();

                break;
            // Values 7 and 8. In most cases here the key and the method have the same name, so a
            // missing or mismatched case can be found by comparing the two names.
            case Localisation.DailyQuestPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPageName();

                break;
            case Localisation.DailyQuestPageChangeQuest:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPageChangeQuest();

                break;
            case Localisation.GangPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GangPageName();

                break;
            case Localisation.GangPageSpecialization:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GangPageSpecialization();

                break;
            case Localisation.GangPageInRaid:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GangPageInRaid();

                break;
            case Localisation.ArmoryPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ArmoryPageName();

                break;
            case Localisation.ArmoryPageAvailableForPersons:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ArmoryPageAvailableForPersons();

                break;
            case Localisation.ArmoryPageDisassemble:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ArmoryPageDisassemble();

                break;
            // Values 15 to 17. GaragePageBonuses and GarageBuyPageBonuses (50) are separate keys
            // with separate methods, so those two labels can carry different strings.
            case Localisation.GaragePageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GaragePageName();

                break;
            case Localisation.GaragePageInSquad:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GaragePageInSquad();

                break;
            case Localisation.GaragePageBonuses:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GaragePageBonuses();

                break;
            case Localisation.TalantsPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalantsPageName();

                break;
            // Six consecutive keys, values 19 to 24, each with its own method. A page using
            // several of them holds several components, each doing its own lookup in its own
            // Start.
            case Localisation.RatingsPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPageName();

                break;
            case Localisation.RatingsPagePlace:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPagePlace();

                break;
            case Localisation.RatingsPagePlayerName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPagePlayerName();

                break;
            case Localisation.RatingsPageLevel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPageLevel();

                break;
            case Localisation.RatingsPageAuthority:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPageAuthority();

                break;
            case Localisation.RatingsPageWinLose:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RatingsPageWinLose();

                break;
            case Localisation.CasesPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasesPageName();

                break;
            case Localisation.CasesPageOpenCase:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasesPageOpenCase();

                break;
            case Localisation.CasesPageSpeedUp:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasesPageSpeedUp();

                break;
            // Values 28 to 30, each calling the method of the same name.
            case Localisation.BankPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BankPageName();

                break;
            case Localisation.BankPageBuy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BankPageBuy();

                break;
            case Localisation.BankPageSelect:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BankPageSelect();

                break;
            // Values 31 to 36, each with a method of its own. No case in this block shares a
            // string with another key.
            case Localisation.SupportPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageName();

                break;
            case Localisation.SupportPageContactSupportTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageContactSupportTitle();

                break;
            case Localisation.SupportPageMessage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageMessage();

                break;
            case Localisation.SupportPageEmail:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageEmail();

                break;
            case Localisation.SupportPageBaseText:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageBaseText();

                break;
            case Localisation.SupportPageSend:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SupportPageSend();

                break;
            case Localisation.WeaponStorePageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStorePageName();

                break;
            case Localisation.WeaponStoreHave:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStoreHave();

                break;
            case Localisation.WeaponStoreNewItemsIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStoreNewItemsIn();

                break;
            case Localisation.WeaponStoreBuy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStoreBuy();

                break;
            // Values 41 to 44. HeadHunterBuy and HeadHunterBuyAll are distinct keys with distinct
            // methods, unlike VipPageBuy, which reuses the weapon store string.
            case Localisation.HeadHunterPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.HeadHunterPageName();

                break;
            case Localisation.HeadHunterNewItemsIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.HeadHunterNewItemsIn();

                break;
            case Localisation.HeadHunterBuy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.HeadHunterBuy();

                break;
            case Localisation.HeadHunterBuyAll:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.HeadHunterBuyAll();

                break;
            // Values 45 to 48. The other casino keys, CasinoPageRoll (90), CasinoPageFreeRollIn
            // (93) and CasinoPageAdRollIn (169), are handled further down.
            case Localisation.CasinoPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageName();

                break;
            case Localisation.CasinoPageSelectBet:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageSelectBet();

                break;
            case Localisation.CasinoPageFreeRotate:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageFreeRotate();

                break;
            case Localisation.CasinoPageForAds:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageForAds();
                break;
            case Localisation.GarageBuyPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GarageBuyPageName();

                break;
            case Localisation.GarageBuyPageBonuses:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GarageBuyPageBonuses();

                break;
            case Localisation.GarageBuyPageNewItemsIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GarageBuyPageNewItemsIn();

                break;
            case Localisation.GarageBuyPageBuy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GarageBuyPageBuy();

                break;
            // Values 53 to 61, including InformantMissionPageSquadPower at 60. Informant keys also
            // sit at 91 and in the block from 114 to 119, so they are not one contiguous range.
            case Localisation.InformantPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageName();

                break;
            case Localisation.InformantPageOpen:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageOpen();

                break;
            case Localisation.InformantPageMinLevel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageMinLevel();

                break;
            case Localisation.InformantPageSelectRaid:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageSelectRaid();

                break;
            case Localisation.InformantPageEase:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageEase();

                break;
            case Localisation.InformantPageStart:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageStart();

                break;
            case Localisation.InformantPageForAds:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageForAds();

                break;
            case Localisation.InformantMissionPageSquadPower:
                // The member access is split over two lines only for width. It is still one call
                // evaluated as a single expression, as in the other split cases below.
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    InformantMissionPageSquadPower();

                break;
            case Localisation.InformantPageNeededPower:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageNeededPower();

                break;
            case Localisation.PlayerLevelUpTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpTitle();

                break;
            case Localisation.PlayerLevelUpAvailable:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpAvailable();

                break;
            case Localisation.PlayerLevelUpContinue:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PlayerLevelUpContinue();
                break;
            // Values 65 to 68 for the weapon level-up keys. The next block, 69 to 72, covers the
            // Playcard level-up keys, each again with its own method.
            case Localisation.LevelUpWeaponTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpWeaponTitle();

                break;
            case Localisation.LevelUpWeaponUpgradeText:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpWeaponUpgradeText();

                break;
            case Localisation.LevelUpWeaponUpgradeButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpWeaponUpgradeButton();

                break;
            case Localisation.LevelUpWeaponTitleSecond:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpWeaponTitleSecond();

                break;
            case Localisation.LevelUpPlaycardTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpPlaycardTitle();

                break;
            case Localisation.LevelUpPlaycardUpgrade:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpPlaycardUpgrade();

                break;
            case Localisation.LevelUpPlaycardExpience:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpPlaycardExpience();

                break;
            case Localisation.LevelUpPlaycardContinue:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LevelUpPlaycardContinue();

                break;
            case Localisation.TalantStorePageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalantStorePageName();

                break;
            case Localisation.TalantStorePageBuy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalantStorePageBuy();

                break;
            case Localisation.TalantStorePageNewItemsIn:
                // TalantStorePageNewItemsIn (75) reads WeaponStoreNewItemsIn(), the same method
                // used for key 39. The two labels therefore always show the same string.
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponStoreNewItemsIn();

                break;
            case Localisation.ItemInfoPageName:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ItemInfoPageName();

                break;
            case Localisation.ItemInfoPageRemoveModification:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ItemInfoPageRemoveModification();

                break;
            case Localisation.ItemInfoPageUpgrade:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ItemInfoPageUpgrade();

                break;
            case Localisation.ItemInfoPageDisassemble:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ItemInfoPageDisassemble();

                break;
            // Values 80 to 86, one method per key, covering both the simple and the paid titles
            // and buttons.
            case Localisation.WeaponDisassemblePageSimpleTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponDisassemblePageSimpleTitle();

                break;
            case Localisation.WeaponDisassemblePagePaidTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponDisassemblePagePaidTitle();

                break;
            case Localisation.WeaponDisassemblePageWillGet:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponDisassemblePageWillGet();

                break;
            case Localisation.WeaponDisassemblePageWillLose:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponDisassemblePageWillLose();

                break;
            case Localisation.WeaponDisassemblePageFreeDisassembleButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponDisassemblePageFreeDisassembleButton();

                break;
            case Localisation.WeaponDisassemblePagePaidDisassembleButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponDisassemblePagePaidDisassembleButton();

                break;
            // The colon on its own line is only layout. This is still a single case label, matched
            // by value 86.
            case Localisation.WeaponDisassemblePageModificationPaidLostDescription
                :
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponDisassemblePageModificationPaidLostDescription();

                break;
            case Localisation.RewardPageContinue:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.RewardPageContinue();

                break;
            case Localisation.ProfileNonActiveVip:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ProfileNonActiveVip();
                break;
            case Localisation.GarageDriveCar:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.GarageDriveCar();
                break;
            case Localisation.CasinoPageRoll:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageRoll();
                break;
            case Localisation.InformantPageGetReward:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageGetReward();
                break;
            case Localisation.ProfileActivateVipStatus:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ProfileActivateVipStatus();
                break;
            // A saved value of 93 selects this case. The similar-looking CasinoPageAdRollIn (169)
            // has its own case and its own method directly below.
            case Localisation.CasinoPageFreeRollIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageFreeRollIn();
                break;
            // Matched by value 169, the last enum member, even though its case sits here rather
            // than at the end of the switch.
            case Localisation.CasinoPageAdRollIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CasinoPageAdRollIn();
                break;
            case Localisation.BattleLoadingWaitingForOtherPlayer:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    BattleLoadingWaitingForOtherPlayer();
                break;
            case Localisation.ConnectionStatusTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ConnectionStatusTitle();
                break;
            case Localisation.ConnectionStatusDescription:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ConnectionStatusDescription();
                break;
            case Localisation.CityMapBattle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.CityMapBattle();
                break;
            // Values 98 to 101, each reading its own method.
            case Localisation.BattleResultsBonus:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleResultsBonus();
                break;
            case Localisation.BattleResultsLose:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleResultsLose();
                break;
            case Localisation.BattleResultsWin:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleResultsWin();
                break;
            case Localisation.BattleResultsDraw:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleResultsDraw();
                break;
            case Localisation.BattlePrepairePageFree:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattlePrepairePageFree();
                break;
            case Localisation.BattlePrepairePageNewIn:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattlePrepairePageNewIn();
                break;
            case Localisation.BattlePrepairePageTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattlePrepairePageTitle();
                break;
            // Values 105 to 109, each calling the method whose name matches the key's spelling.
            case Localisation.WeaponManagmentPageGetWeapon:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponManagmentPageGetWeapon();
                break;
            case Localisation.WeaponManagmentPageToWeaponShop:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponManagmentPageToWeaponShop();
                break;
            case Localisation.WeaponManagmentPageAddModification:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    WeaponManagmentPageAddModification();
                break;
            case Localisation.WeaponManagmentPageLevel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponManagmentPageLevel();
                break;
            case Localisation.WeaponManagmentPageTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.WeaponManagmentPageTitle();
                break;
            case Localisation.PopUpUseButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PopUpUseButton();
                break;
            case Localisation.PopUpCloseButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton();
                break;
            case Localisation.BattleOpponetsTurn:
                // Key 113 reads BattleEnemyTurn(), whose name differs from the key. Searching the
                // lookup class for the key's name will not find the method this label uses.
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleEnemyTurn();
                break;
            case Localisation.BattleYourTurn:
                // Key 112 reads BattleYouTurn(), which is also named differently from its key.
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleYouTurn();
                break;
            // Values 114 to 119, the second block of informant keys.
            case Localisation.InformantPageRaidCompleted:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageRaidCompleted();
                break;
            case Localisation.InformantPageCompleteRaid:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageCompleteRaid();
                break;
            case Localisation.InformantPageRaidInProgress:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageRaidInProgress();
                break;
            case Localisation.InformantPageCreateRaidPage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.InformantPageCreateRaidPage();
                break;
            case Localisation.InformantPageCreateRaidSelectButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    InformantPageCreateRaidSelectButton();
                break;
            case Localisation.InformantPageCreateRaidDesctiption:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    InformantPageCreateRaidDesctiption();
                break;
            case Localisation.BattleLoadingPageVipGang:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.BattleLoadingPageVipGang();
                break;
            case Localisation.PopUpNotEnoughMoneyToBank:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    PopUpNotEnoughMoneyToBank();
                break;
            case Localisation.PopUpNotEnoughMoneyToTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    PopUpNotEnoughMoneyToTitle();
                break;
            // Values 123 to 128, each with the same-named method.
            case Localisation.TalesnLearnPageTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalesnLearnPageTitle();
                break;
            case Localisation.TalesnLearnPageLearnButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalesnLearnPageLearnButton();
                break;
            case Localisation.TalesnLearnPageTraining:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TalesnLearnPageTraining();
                break;
            case Localisation.TalesnLearnPageForgetButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    TalesnLearnPageForgetButton();
                break;
            case Localisation.TalesnLearnPageWaitWhileLearning:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    TalesnLearnPageWaitWhileLearning();
                break;
            case Localisation.TalesnLearnPageChangeButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    TalesnLearnPageChangeButton();
                break;
case Localisation.BattleEnemySurrended:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    BattleEnemySurrended();
                break;
// Values 130 to 136, from ModificationsPageTitle through ModificationsPageGoToShop.
case Localisation.ModificationsPageTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ModificationsPageTitle();
                break;
case Localisation.ModificationsPageRemoveButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ModificationsPageRemoveButton();
                break;
case Localisation.ModificationsPageAdd:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ModificationsPageAdd();
                break;
case Localisation.ModificationsPageSetButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ModificationsPageSetButton();
                break;
case Localisation.ModificationsSelectPageTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.
                    ModificationsSelectPageTitle();
                break;

case Localisation.ModificationsPageNoItems:
locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ModificationsPageNoItems();
                break;
case Localisation.ModificationsPageGoToShop:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ModificationsPageGoToShop();
                break;
// Values 137 to 141, covering the no-connection title and description and the three low-speed
// connection keys.
case Localisation.NoConnectionTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.NoConnectionTitle();
                break;
case Localisation.NoConnectionDescription:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.NoConnectionDescription();
                break;
case Localisation.LowSpeedConnectionTitle:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LowSpeedConnectionTitle();
                break;
case Localisation.LowSpeedConnectionDescription:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LowSpeedConnectionDescription();
                break;
case Localisation.LowSpeedConnectionButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.LowSpeedConnectionButton();
                break;
case Localisation.TutorialDragHere:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TutorialDragHere();
                break;
case Localisation.PopUpContinueButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PopUpContinueButton();
                break;
case Localisation.TutorialPressButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.TutorialPressButton();
                break;
case Localisation.PopUpOkButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.PopUpOkButton();
                break;
// Values 146 to 155, ten parameter-name keys, each reading its own method.
case Localisation.ParameterNameRangedDamage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameRangedDamage();
                break;
case Localisation.ParameterNameBluntDamage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameBluntDamage();
                break;
case Localisation.ParameterNameEdgedDamage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameEdgedDamage();
                break;
case Localisation.ParameterNameFistDamage:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameFistDamage();
                break;
case Localisation.ParameterNameAttackZone:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameAttackZone();
                break;
case Localisation.ParameterNameMagazineSize:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameMagazineSize();
                break;
case Localisation.ParameterNameMeleeAccuracy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameMeleeAccuracy();
                break;
case Localisation.ParameterNameMeleeCritical:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameMeleeCritical();
                break;
case Localisation.ParameterNameRangedAccuracy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameRangedAccuracy();
                break;
case Localisation.ParameterNameRangedCritical:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.ParameterNameRangedCritical();
                break;
case Localisation.SettingsPrivacyPolicy:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SettingsPrivacyPolicy();
                break;
case Localisation.SettingsTermsOfService:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.SettingsTermsOfService();
                break;
// Values 158 to 168, the clan keys. CasinoPageAdRollIn at 169 follows them in the enum.
case Localisation.UiClanClanNameLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanClanNameLabel();
                break;
case Localisation.UiClanClanTypeLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanClanTypeLabel();
                break;
case Localisation.UiClanClanRequirementsLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanClanRequirementsLabel();
                break;
case Localisation.UiClanClanCountryLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanClanCountryLabel();
                break;
case Localisation.UiClanClanMembersLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanClanMembersLabel();
                break;
case Localisation.UiClanMemberScoreLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanMemberScoreLabel();
                break;
case Localisation.UiClanMemberClanLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanMemberClanLabel();
                break;
case Localisation.UiClanMemberNameLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanMemberNameLabel();
                break;
case Localisation.UiClanMemberLevelLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanMemberLevelLabel();
                break;
case Localisation.UiClanMemberPlaceLabel:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanMemberPlaceLabel();
                break;
case Localisation.UiClanSearchButton:
                locale = canvas.StrategyGameInstance.GameData.LocalizationStrings.UiClanSearchButton();
                break;
            default:
                // Reached only when localisationType holds a number outside 0 to 169, such as one
                // written into scene data directly. Because the exception leaves Start before the
                // assignment below, the Text keeps whatever text it was given in the Inspector.
                throw new System.ArgumentOutOfRangeException();
        }

        // Applied after the switch so that one flag covers every key. string.ToUpper() with no
        // argument follows the current culture's casing rules, so the same string can upper-case
        // differently on devices set to different cultures. Under a Turkish culture, for example,
        // a lowercase i becomes a dotted capital İ rather than I.
        if (upperCase)
        {
            // Strings are immutable, so ToUpper returns a new string and locale must be reassigned
            // to hold it.
            locale = locale.ToUpper();
        }

        // The only write to the label in this class. If the string is longer than the label's
        // area, how it fits depends on the Text component's own overflow and sizing settings.
        text.text = locale;
    }
}
