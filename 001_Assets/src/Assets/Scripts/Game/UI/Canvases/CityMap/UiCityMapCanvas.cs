using Assets.Scripts.Game.Attributes;
using Game.UI.Helpers;
using Assets.Scripts.Game.UI.Canvases.ChooseAction;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Commands.Strategy;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.CityMap
{
    [UiTopPanelIgnore]
    [UiResource("CityMap/UiCityMap")]
    [UiBackButtonDisabled]
    public class UiCityMapCanvas : UiTopPanel
    {
        #region Fields

        private const float WaitTime = 1f;

        [SerializeField]
        private Text profileName;

        [SerializeField]
        private Text clanName;

        [SerializeField]
        private Text scoreText;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private Image levelProgress;

        [SerializeField]
        private Image clanIcon;

        [SerializeField]
        private GameObject uiGameObject;

        [SerializeField]
        private GameObject servicesGameObject;

        [SerializeField]
        private Button profileButton;

        [SerializeField]
        private Button clansButton;

        [SerializeField]
        private Button gangButton;

        [SerializeField]
        private Button battleTvButton;

        [SerializeField]
        private Button casesButton;

        [SerializeField]
        private Button garageButton;

        [SerializeField]
        private Button carsStoreButton;

        [SerializeField]
        private Button weaponsStoreButton;

        [SerializeField]
        private Button talentsStoreButton;

        [SerializeField]
        private GameObject talentsStoreNonActiveButton;

        [SerializeField]
        private Button playcardsStoreButton;

        [SerializeField]
        private Button bankButton;

        [SerializeField]
        private Button achievementsButton;

        [SerializeField]
        private Button settingsButton;

        [SerializeField]
        private Button ratingsButton;

        [SerializeField]
        private Button friendsButton;

        [SerializeField]
        private Button mailButton;

        [SerializeField]
        private Button helpButton;

        [SerializeField]
        private Button goldCase;
        
        [SerializeField]
        private Image goldCaseCompleteIcon;

        [SerializeField]
        private Button informantButton;

        [SerializeField]
        private Button casinoButton;

        [SerializeField]
        private Button armoryButton;

        [SerializeField]
        private Button talentsArmoryButton;

        [SerializeField]
        private Button battleButton;

        [SerializeField]
        private GameObject profileBlock;
        
        [SerializeField]
        private GameObject goldCaseGlow;

        [SerializeField]
        private GameObject profileGlow;

        [SerializeField]
        private Text battleButtonText;

        [SerializeField]
        private GameObject vipStatusContainer;
        
        [SerializeField]
        private Text goldCaseStarCounter;

        [SerializeField]
        private Text vipStatusTimer;
        
        private UiCityMapCasePopUpHelper casePopUpHelper;
        
        private TimeSpan timeToStarCase = TimeSpan.Zero;

        [SerializeField]
        private Text gangButtonText;

        [SerializeField]
        private Text ratingButtonText;

        [SerializeField]
        private Text clansButtonText;

        [SerializeField]
        private Text casesButtonText;

        [SerializeField]
        private Text weaponStoreServiceText;

        [SerializeField]
        private Text talantStoreServiceText;

        [SerializeField]
        private Text talantStoreMomActiveServiceText;

        [SerializeField]
        private Text bankServiceText;

        [SerializeField]
        private Text informantServiceText;

        [SerializeField]
        private Text garageStoreServiceText;

        [SerializeField]
        private Text casinoServiceText;

        [SerializeField]
        private Text headHunterServiceText;

        [SerializeField]
        private GameObject talantsPopUp;

        [SerializeField]
        private Text talantsPopUpDescription;

        [SerializeField]
        private GameObject fullScreenButton;
        
        private float currentWaitingTime;

        #endregion Fields.

        #region UiCanvas methods

        public override void Initialize()
        {
            base.Initialize();

            UiPlaycardInfo.FakeWorld = null;

            profileName.text = UiManager.CustomState.GetString("ProfileName", "DefaultValue");

            garageButton.onClick.AddListener(() => OpenService(UiScreen.UiGarage));
            carsStoreButton.onClick.AddListener(() => OpenService(UiScreen.UiGarageBuy));
            weaponsStoreButton.onClick.AddListener(() => OpenService(UiScreen.UiWeaponStore));
            talentsStoreButton.onClick.AddListener(() => OpenService(UiScreen.UiTalentsStore));
            bankButton.onClick.AddListener(() => OpenService(UiScreen.UiBank));

            gangButton.onClick.AddListener(() => OpenService(UiScreen.UiGang));

            casesButton.onClick.AddListener(() => OpenService(UiScreen.UiCases));

            achievementsButton.onClick.AddListener(OpenDailyQuests);

            settingsButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiContactSupport));

            helpButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiCheats));

            ratingsButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiRatings));

            mailButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiMail));
            
            battleTvButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiBattleTv));

            friendsButton.onClick.AddListener(() => OpenCanvas(UiScreen.UiFriends));

            clansButton.onClick.AddListener(() => OpenService(UiScreen.UiClans));

            playcardsStoreButton.onClick.AddListener(() => OpenService(UiScreen.UiHeadHunter));

            goldCase.onClick.AddListener(OnGoldCaseClicked);

            informantButton.onClick.AddListener(() => OpenService(UiScreen.UiInformant));

            casinoButton.onClick.AddListener(() => OpenService(UiScreen.UiCasinoWheel));

            armoryButton.onClick.AddListener(() => OpenService(UiScreen.UiArmory));
            talentsArmoryButton.onClick.AddListener(TalansPressed);
            
            battleButton.onClick.AddListener(TryOpenBattlePrepare);

            var isTalentsAvailable = UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld);
            talentsStoreButton.gameObject.SetActiveFast(isTalentsAvailable);
            talentsStoreNonActiveButton.SetActiveFast(!isTalentsAvailable);

            if (!isTalentsAvailable)
            {
                talentsStoreNonActiveButton.GetComponent<TalantsNonActive>().SetData(GameData);
            }

            casePopUpHelper = goldCase.GetComponent<UiCityMapCasePopUpHelper>();

            CheckTalents();
            CheckDailyQuests();

            profileButton.onClick.AddListener(OpenProfile);

            UpdateGoldCaseState();
            UpdatePanel();

            UpdateVipStatus();

            this.gangButtonText.text = Localization.CityMapGang();
            this.ratingButtonText.text = Localization.CityMapRatings();
            this.casesButtonText.text = Localization.CityMapCases();
            this.weaponStoreServiceText.text = Localization.ScreenTitleWeaponsStore();
            this.talantStoreServiceText.text = Localization.ScreenTitleDrugsStore();
            this.talantStoreMomActiveServiceText.text = Localization.ScreenTitleDrugsStore();
            this.bankServiceText.text = Localization.ScreenTitleBank();
            this.informantServiceText.text = Localization.ScreenTitleRaid();
            this.garageStoreServiceText.text = Localization.ScreenTitleCarShop();
            this.casinoServiceText.text = Localization.ScreenTitleCasino();
            this.headHunterServiceText.text = Localization.ScreenTitleHeadHunter();

            this.clansButtonText.text = Localization.ClansButton();

            helpButton.gameObject.SetActiveFast(StrategyGameInstance.Player.IsCheatsEnabled);

#if !UNITY_EDITOR
            if (!Ads.AdsHelper.IsInited())
            {
                Ads.AdsHelper.Init(StrategyGameInstance.AccountId, BuildParameters.IsTestBuild);
            }
#endif

            UiCanvas.SorterOrder = UiCanvas.DefaultSorterOrder;

            if (StrategyGameInstance.ProfileInfo.ClanId != "000000000000000000000000")
            {
                clanIcon.sprite = UiClanIconHelper.GetIcon(StrategyGameInstance.ProfileInfo.ClanPicture);
                clanName.text = StrategyGameInstance.ProfileInfo.ClanName;
                clanIcon.gameObject.Enable();
                clanName.gameObject.Enable();
            }
            else
            {
                clanIcon.gameObject.Disable();
                clanName.gameObject.Disable();
            }

            GetDailyQuestBecameAvailable();
        }

        private void GetDailyQuestBecameAvailable()
        {
           
            if(UiManager.DailyQuestBecameAvailable)
            {
                var finishDialog = UiCanvasManager.FindCanvas<UiConfirm>();
                if (finishDialog == null)
                {
                    var dialog = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                    dialog.DisableBackGroundButton();
                    dialog.Title = StrategyGameInstance.GameData.LocalizationStrings.NewDailyQuestPopUpTitle();
                    dialog.Message = StrategyGameInstance.GameData.LocalizationStrings.NewDailyQuestPopUpDescription();
                    dialog.AddTextButton(
                        Common.Buttons.BuyButton.UiButtonStyleEnum.Red,
                        StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpNo(),
                        () => { },
                        UiSound.CancelButton,
                        false);

                    dialog.AddTextButton(
                        Common.Buttons.BuyButton.UiButtonStyleEnum.Green,
                        StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpYes(),
                        () =>
                        {
                            UiManager.UiScreenManager.RedirectTo(UiScreen.UiDailyQuests,null,false,false);
                        },
                        UiSound.OkButton,
                        false);
                    UiManager.DailyQuestBecameAvailablePopUpShowned();

                }

            }
        }

        #endregion UiCanvas methods.

        #region UiCityMap methods
        private void TalansPressed()
        {
            var isTalentsAvailable = UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld);

            if (isTalentsAvailable)
            {
                if (HaveTalents())
                {
                    OpenService(UiScreen.UiTalentsArmory);
                }
                else
                {
                   var finishDialog = UiCanvasManager.FindCanvas<UiConfirm>();
                    if (finishDialog != null)
                    {
                        return;
                    }


                    var dialog = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                    dialog.Title = this.StrategyGameInstance.GameData.LocalizationStrings.TalantRedirectToStoreTitle();
                    dialog.Message = this.StrategyGameInstance.GameData.LocalizationStrings.TalantRedirectToStoreDescription();
                    dialog.AddTextButton(
                        Common.Buttons.BuyButton.UiButtonStyleEnum.Red,
                        StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(),
                        () =>
                        {
                        },
                        UiSound.CancelButton,
                        false);

                    dialog.AddTextButton(
                        Common.Buttons.BuyButton.UiButtonStyleEnum.Green,
                        StrategyGameInstance.GameData.LocalizationStrings.PopUpOkButton(),
                        () =>
                        {
                            UiManager.UiScreenManager.RedirectTo(UiScreen.UiTalentsStore,null,false,false);
                           
                        },
                        UiSound.OkButton,
                        false);
                }
                }
            else
            {

                int talantUnlockLevel = 0;

                var firstTalantShopLot = GameData.GetShopLots().FirstOrDefault(l => l.Item.Type == ItemType.Talent);
                
                if (firstTalantShopLot != null)
                {
                    talantUnlockLevel = firstTalantShopLot.Item.UnlockLevel;
                }

                OpenTalansPopUp(talantUnlockLevel);
            }
        }

        private bool HaveTalents()
        {
            var talants = GameWorld.Strategy.Items.List(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Talent).ToList();
            return talants.Count > 0;
        }
        private void OpenTalansPopUp(int talantUnlockLevel)
        {
            talantsPopUp.Enable();
            talantsPopUpDescription.text = GameData.LocalizationStrings.TalantPopUpDescription(talantUnlockLevel.ToString());
            UiManager.AddAnyClickListener(CloseTalantsPopUp);

            SoundManager.PlayUiSound(UiSound.MapStarCaseFailClick);
        }

        private void CloseTalantsPopUp()
        {
            if (this.UiManager != null)
            {
                UiManager.RemoveAnyClickListener(CloseTalantsPopUp);
            }

            if (talantsPopUp)
            {
                talantsPopUp.Disable();
            }
        }
        private void UpdateVipStatus()
        {
            if (this.StrategyGameInstance == null || StrategyGameInstance.Player == null || this.StrategyGameInstance.Player.IsAbandoned)
            {
                return;
            }
                
            var playerHelper = GameWorld.Strategy.Player;
            var player = playerHelper.GetPlayer();

            if (vipStatusContainer == null || vipStatusTimer == null)
            {
                return;
            }

            if (playerHelper.HasPremium)
            {
                var currentTimeSpan = GameWorld.Time.Span;
                var timer = TimeSpan.FromTicks(player.PremiumExpirationTime - currentTimeSpan.Ticks);

                if (timer.TotalSeconds > 0)
                {
                    vipStatusContainer.Enable();

                    if (timer.Days > 0)
                    {
                        vipStatusTimer.text = $"{timer.Days}.{timer.Hours}.{timer.Minutes}";
                    }
                    else
                    {
                        vipStatusTimer.text = $"{timer.Hours}.{timer.Minutes}.{timer.Seconds}";
                    }
                }
                else
                {
                    vipStatusContainer.Disable();
                }
            }
            else
            {
                vipStatusContainer.Disable();
            }
        }

        private void Update()
        {
            if (currentWaitingTime <= 0)
            {
                currentWaitingTime = WaitTime;

                UpdateVipStatus();
            }
            else
            {
                currentWaitingTime -= Time.deltaTime;
            }
        }

        private void OpenDailyQuests()
        {
            SoundManager.PlayUiSound(UiSound.MapDailyQuestClick);
            UiManager.UiScreenManager.RedirectTo(UiScreen.UiDailyQuests,null,false,false);
        }

        private void CheckTalents()
        {
            var isTalentsAvailable = UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld);

            var color = Color.white;
            color.a = isTalentsAvailable ? 1f : 0.3f;

            talentsArmoryButton.GetComponent<Image>().color = color;
        }

        private void CheckDailyQuests()
        {
            var haveGoldDailyQuest =
                GameWorld.Strategy.DailyQuests.List()
                    .Select(GameWorld.Strategy.DailyQuests.GetDailyQuest)
                    .Any(
                        q =>
                        StrategyCommand.Check.DailyQuestCanBeCompleted(this.StrategyGameInstance, q.Id)
                            .GetValueOrDefault(false));

            var image = this.achievementsButton.GetComponent<Image>();
            var imagePath = haveGoldDailyQuest ? "UiGraphics/Daily_quest_icon_gold" : "UiGraphics/Daily_quest_icon_grey";

            image.sprite = UiResourcesHelper.Load<Sprite>(imagePath);
        }

        private void UpdateGoldCaseState()
        {
            if (goldCaseStarCounter == null || goldCaseCompleteIcon == null || goldCase == null || casePopUpHelper == null)
            {
                return;
            }

            UpdateGoldCaseTime();
        }

        private void UpdateGoldCaseTime()
        {
            timeToStarCase = GameWorld.Strategy.Player.GetTimeToStarCaseUpdate(GameWorld.Time.Ticks);

            if (timeToStarCase <= TimeSpan.Zero)//можно обменять слитки на звезды
            {
                var maxStarCaseCount = GameData.CaseSettings.StarCaseCost.Quantity;
                var starCaseCount = Mathf.Min(maxStarCaseCount, GameWorld.Strategy.Items.GetQuantity(GameData.CaseSettings.StarCaseCost.Item.Id));


                goldCaseStarCounter.text = starCaseCount + "/" + maxStarCaseCount;
                goldCaseCompleteIcon.gameObject.SetActive((starCaseCount >= maxStarCaseCount));
                goldCase.GetComponent<Image>().enabled = (starCaseCount >= maxStarCaseCount);//у кейса имеется компонент имаге, аккуратно)

                goldCaseStarCounter.color = starCaseCount < maxStarCaseCount ? Color.white : UiColorHelper.GetColorByHexCode("FEC62AFF");


                casePopUpHelper.ChangeState(false,maxStarCaseCount,GameData);
            }
            else//не можем обменять слитки на звезды позтому высчитываем сколько осталось до обеспения всего кейса
            {
                goldCaseStarCounter.text = UiTimeHelper.ParseTimeToRefresh(timeToStarCase);
                goldCaseCompleteIcon.gameObject.SetActive(false);
                goldCase.GetComponent<Image>().enabled = false;

                goldCaseStarCounter.color = Color.white;

                casePopUpHelper.ChangeState(true, GameData.CaseSettings.StarCaseCost.Quantity,GameData);
            }
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();

            if (timeToStarCase > TimeSpan.Zero)
            {
                UpdateGoldCaseTime();
            }
        }

        private void OnGoldCaseClicked()
        {
            if (goldCaseStarCounter == null || goldCaseCompleteIcon == null || goldCase == null || casePopUpHelper == null)
            {
                return;
            }

            var command = new ReceiveStarCaseCommand();

            if (command.GetCondition().CheckFast(this.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.MapStarCaseClick);

                StrategyGameInstance.CommandProcessor.Execute(command);
            }
            else
            {
                casePopUpHelper.ShowPopUp(UiManager);
                SoundManager.PlayUiSound(UiSound.MapStarCaseFailClick);
            }

        }

        protected override void UpdatePanel()
        {
            base.UpdatePanel();

            levelText.text = GameWorld.Strategy.Player.Level.ToString();

            var playerExp = GameWorld.Strategy.Player.Experience;
            var currentLevelExpCap = GameData.GetLevelTemplate(GameWorld.Strategy.Player.Level).ExperienceForNextLevel;
            var levelProgressValue = currentLevelExpCap > 0 ? (float)playerExp / currentLevelExpCap : 0;
            levelProgress.fillAmount = levelProgressValue;

            scoreText.text = this.GameWorld.Strategy.Items.GetQuantity("Score").ToString();

            CheckTalents();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            switch (eventObject)
            {
                case ItemsChangedEvent _:
                    UpdatePanel();
                    break;
                case UiPlayerNameIsChangedEvent _:
                    {
                        var uiPlayerNameIsChangedEvent = (UiPlayerNameIsChangedEvent)eventObject;

                        this.profileName.text = uiPlayerNameIsChangedEvent.newName;
                    }
                    break;
                case CaseWasOpenedEvent _:
                    {
                        var caseWasOpenedEvent = (CaseWasOpenedEvent)eventObject;
                        var caseTemplate = GameData.GetCaseTemplate(caseWasOpenedEvent.CaseTemplateId);

                        if (caseTemplate.Kind == CaseKind.StarCase)
                        {
                            UiManager.TryStartDailyCase();
                        }

                        UpdateGoldCaseState();

                        
                        UiManager.PopUpHelper.ShowReward(caseWasOpenedEvent.Content);
                    }
                    break;
            }
        }

        private void OpenService(UiScreen uiScreen)
        {
            SoundManager.PlayUiSound(UiSound.MapServiceClick);
            UiManager.UiScreenManager.RedirectTo(uiScreen,null,false,false);
        }

        private void OpenCanvas(UiScreen uiScreen)
        {
            SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
            UiManager.UiScreenManager.RedirectTo(uiScreen,null,false,false);
        }

        private void TryOpenBattlePrepare()
        {
            var caseEntities = GameWorld.Strategy.Items.List()
                .Where(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Case)
                .ToList();

            var sortedCases = new List<Entity> { caseEntities.FirstOrDefault(e => GameData.GetCaseTemplate(e.GetComponent<ItemComponent>().TemplateId).Kind == CaseKind.StarCase) };
            sortedCases.AddRange(caseEntities.Where(e =>
            {
                var kind = GameData.GetCaseTemplate(e.GetComponent<ItemComponent>().TemplateId).Kind;

                return kind != CaseKind.StarCase;
            }));

            var hasPremium = GameWorld.Strategy.Player.HasPremium;

            if(sortedCases.Count < GameData.Global.CaseStorageCapacity * (!hasPremium ? 1 : 2))
            {
                OpenBattlePrepare();
            }
            else
            {
                var finishDialog = UiCanvasManager.FindCanvas<UiConfirm>();
                if (finishDialog != null)
                {
                    return;
                }

                var dialog = UiManager.UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                dialog.Title = GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesTitle();
                dialog.Message = !hasPremium ? GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesDescription() 
                                   : GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesDescriptionVip();
                dialog.AddTextButton(Common.Buttons.BuyButton.UiButtonStyleEnum.Red,
                        GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesOkButton(),
                        OpenBattlePrepare,
                        UiSound.OkButton,
                        false);

                if (!hasPremium)
                {
                    dialog.AddTextButton(Common.Buttons.BuyButton.UiButtonStyleEnum.Green,
                        GameData.LocalizationStrings.PopUpNoEmptySlotsForCasesBuyVipButton(),
                        ()=> {
                            SoundManager.PlayUiSound(UiSound.MapServiceClick);
                            UiManager.UiScreenManager.RedirectTo(UiScreen.UiVipStore,null,false,false);

                        },
                        UiSound.OkButton,
                        false);
                }
                
            }
            
        }

        private void OpenBattlePrepare()
        {
            SoundManager.PlayUiSound(UiSound.MapBattlePrepareClick);
            UiManager.UiScreenManager.RedirectTo(UiScreen.UiBattlePrepare,null,false,false);
          
        }

        private void OpenProfile()
        {
            SoundManager.PlayUiSound(UiSound.MapUserProfileClick);

            UiMyProfilePlayer.AccountToShow = this.StrategyGameInstance.AccountId;

            UiManager.UiScreenManager.RedirectTo(UiScreen.UiMyProfilePlayer,null,false,false);
        }

        #endregion UiCityMap methods.

        #region For tutorial

        public void HideUi()
        {
            this.uiGameObject.Disable();
        }

        public void ShowUi()
        {
            this.uiGameObject.Enable();
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);

            servicesGameObject.Disable();
            achievementsButton.gameObject.Disable();
            goldCase.gameObject.Disable();
            battleButton.gameObject.Disable();
            profileGlow.gameObject.Disable();
            goldCaseGlow.gameObject.Disable();

            if (UiManager.UiScreenManager.CurrentScreen == UiScreen.UiBattlePrepare)
            {
                return;
            }

            switch (step)
            {
                case TutorialStep.CaseUnlock:
                case TutorialStep.CaseGet:
                case TutorialStep.CaseUnlock2:
                case TutorialStep.CaseBoost:
                    Highlight(casesButton.gameObject);
                    WrapElementsToCanvas(casesButton.gameObject);
                    break;

                case TutorialStep.GangBane:
                case TutorialStep.GangUpgrade:
                case TutorialStep.GangBola:
                    Highlight(gangButton.gameObject);
                    WrapElementsToCanvas(gangButton.gameObject);
                    break;

                case TutorialStep.Battle1:
                case TutorialStep.Battle2Prepare:
                case TutorialStep.Battle2:
                case TutorialStep.Battle3:

                    WrapBattleButton();
                    break;

                case TutorialStep.GoldCase:
                    goldCase.gameObject.Enable();
                    goldCase.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
                    WrapElementsToCanvas(goldCase.gameObject);
                    break;

                case TutorialStep.WeaponEquip:
                    Highlight(armoryButton.gameObject);
                    WrapElementsToCanvas(armoryButton.gameObject);
                    break;

                case TutorialStep.Garage:
                    Highlight(garageButton.gameObject);
                    WrapElementsToCanvas(garageButton.gameObject);
                    break;

                case TutorialStep.Comics:
                    StartCoroutine(WatchComics());
                    break;

                case TutorialStep.ComicsEnd:
                case TutorialStep.EnterName:
                    break;

                case TutorialStep.Complete:
                case TutorialStep.Finished:
                    UiCanvasManager.DestroyCanvas<UiTutorialDialogue>();
                    UiCanvasManager.DestroyCanvas<UiTutorialBlockScreen>();
                    servicesGameObject.Enable();
                    achievementsButton.gameObject.Enable();
                    goldCase.gameObject.Enable();
                    battleButton.gameObject.Enable();
                    UnwrapCanvasElements();
                    UiPlaycardInfo.Reset();
                    return;

                case TutorialStep.None:
                case TutorialStep.Battle3PrepareUtility:
                case TutorialStep.GarageGarage:
                case TutorialStep.GarageGarage2:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(step), step, null);
            }
            WrapMenuButtons();
            UiCanvasManager.GetOrCreatePopup<UiTutorialDialogue>();
        }

        private IEnumerator WatchComics()
        {
            Log.Info("WatchComics");

            Hide();

            var comicsGameObject = InstantiateUi(UiResourcesHelper.Load<GameObject>("3DObjects/UiAnimations/Comics"));

            comicsGameObject.Disable();

            while (UiCanvasManager.FindCanvas<UiFakeLoadScreen>() != null)
                yield return null;

            // Включаем комикс.

            comicsGameObject.Enable();

            SoundManager.GetPlayer<AmbientPlayer>().Play(nameof(SoundAmbients.Comics));
            SoundManager.GetPlayer<MusicPlayer>().StopAndRemoveAudioClips();

            yield return new WaitForSeconds(15);

            RemoveUi();

            Show();

            UiManager.UiTutorial.CompleteStep(TutorialStep.Comics);

            SoundManager.GetPlayer<MusicPlayer>().Play(nameof(SoundMusic.CityMusic));
        }

        protected void WrapMenuButtons()
        {
            if (helpButton.gameObject.HasComponent<Canvas>()) return;
            
            WrapElement(helpButton.gameObject);
        }

        private static void WrapElement(GameObject go)
        {
            var canvas = go.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = UiCanvas.SorterOrder = UiCanvas.SorterOrder + 1;
            go.AddComponent<GraphicRaycaster>();
        }

        private void WrapBattleButton(bool withArrow = true)
        {
            if (UiCanvasManager.FindCanvas<UiBattlePrepare>() != null)
            {
                return;
            }

            battleButton.gameObject.Enable();
            WrapElementsToCanvas(battleButton.gameObject);
            if (withArrow) battleButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
            
            battleButton.onClick.RemoveAllListeners();
            battleButton.onClick.AddListener(() =>
            {
                UnwrapCanvasElements();
                UiCanvasManager.DestroyCanvas<UiTutorialDialogue>();
            });
            battleButton.onClick.AddListener(TryOpenBattlePrepare);
        }

        #endregion For tutorial.
    }
}
