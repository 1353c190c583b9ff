/*
 * Runs the battle loading screen: it shows the local player's and the opponents' playcard avatars
 * and 3D cars on a road object, and it marks players with premium with VIP badges. Initialize
 * starts LoadGame at once. LoadGame plays a timed fake progress, waits for the tactical game,
 * loads the battle's asset bundles and map scene, then creates UiBattle and tells the matchmaker
 * the player is ready. The bar shows the average of fake and bundle progress, and Update redraws
 * it each frame. SetMission must run before any car is placed and before LoadGame reads
 * mission.Map, because it creates roadGameObject and sets mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Road;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Rest;
using Evrino.MadDogs.Utils;
using Game.Tactical.View;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;


namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("BattleLoadScreen/UiBattleLoadScreen")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiBattleLoadScreen : UiCanvas
    {
        /// <summary>
        /// Length of the fake progress phase: 6800 ms is 68,000,000 ticks. LoadGame adds the
        /// current UTC ticks to it, and from then on it holds an absolute deadline.
        /// </summary>
        private long timeToEnd = TimeSpan.FromMilliseconds(6800).Ticks;

        [SerializeField]
        private UiBattleLoadingAvatar avatarLeft;

        [SerializeField]
        private UiBattleLoadingAvatar avatarRight;

        /// <summary>
        /// Pools of avatar elements cloned from avatarLeft for the local player's playcards and
        /// from avatarRight for the opponents' playcards.
        /// </summary>
        private UiPool<UiBattleLoadingAvatar> leftAvatars;

        private MissionTemplate mission;
        [SerializeField]
        private UiLoadingTextAdvice advice;
        /// <summary>
        /// Created once by SetMyCar, and later calls leave it as it is.
        /// </summary>
        private GameObject myCar;

        [SerializeField]
        private GameObject myVip;

        [SerializeField]
        private GameObject myNickVip;

        private GameObject enemyCar;

        [SerializeField]
        private GameObject enemyVip;

        [SerializeField]
        private GameObject enemyNickVip;

        [SerializeField]
        private Text profileName;

        [SerializeField]
        private Text profileOpponentName;

        [SerializeField]
        private GameObject progressGameObject;

        [SerializeField]
        private Image progressImage;

        [SerializeField]
        private Text progressText;

        private StringBuilder progressValue;

        private UiPool<UiBattleLoadingAvatar> rightAvatars;
        private GameObject roadGameObject;
        /// <summary>
        /// Set by LoadGame once the scene is loaded. It switches Update from the blended progress
        /// to a full bar with the wait-for-opponent text.
        /// </summary>
        private bool isBundlesLoaded;
        /// <summary>
        /// Both values start at 0.01, so the first blended value is 0.01 rather than zero.
        /// </summary>
        private float bundleProgress = 0.01f;
        private float fakeProgress = 0.01f;
        private ProfileInfo otherPlayerProfile;

        public override void Initialize()
        {
            base.Initialize();

            UiExtensions.Disable(myVip);
            UiExtensions.Disable(enemyVip);
            UiExtensions.Disable(myNickVip);
            UiExtensions.Disable(enemyNickVip);


            progressValue = new StringBuilder();
            ClearProgressBarValue();
            profileName.text = UiManager.CustomState.GetString("ProfileName", "DefaultValue");

           

            InitAvatars();

            // The fake timer starts here, so the 6.8 s count runs from initialization.
            StartCoroutine(LoadGame());

            advice.SetGameData(UiManager.StrategyGameInstance.GameData);
            profileOpponentName.text = GameData.LocalizationStrings.DefaultGangName().ToUpper();
        }

        private string GetCarIconName(string templateId)
        {
            return GameData.GetCarTemplate(templateId).IconSet.FrontSmall.Name;
        }

        private void SetMyCar(string templateId)
        {
            if (templateId == null) throw new ArgumentNullException("templateId");

            // Only the first call creates a car, so calling it from both SetOpponents and FillMe
            // does not make a second one.
            if (myCar != null)
            {
                return;
            }

            var carIconName = GetCarIconName(templateId);

            // The prefab path comes from the car's icon name. For icon "x" it loads
            // "3DObjects/Cars/x_back", the rear view used for the bottom slot, while the enemy
            // gets "_front" at the top slot.
            myCar = Instantiate(UiResourcesHelper.Load<GameObject>("3DObjects/Cars/" + carIconName + "_back"));
            myCar.transform.parent = roadGameObject.transform.FindChild("car_down_pos");
            myCar.transform.localPosition = Vector3.zero;
            UiManager.AnaliticsController.SetMyCar(templateId);
            // The player's VIP badge depends on the local premium flag. The enemy's badge waits
            // for the asynchronous profile in OtherProfileResult.
            if (GameWorld.Strategy.Player.HasPremium)
            {
                AddVip(myVip, this.myCar);
                myNickVip.Enable();
            }
        }

        private void SetEnemyCar(string templateId)
        {
            if (templateId == null) throw new ArgumentNullException("templateId");

            if (enemyCar != null)
            {
                return;
            }

            var carIconName = GetCarIconName(templateId);

            enemyCar = Instantiate(UiResourcesHelper.Load<GameObject>("3DObjects/Cars/" + carIconName + "_front"));
            enemyCar.transform.parent = roadGameObject.transform.FindChild("car_up_pos");
            enemyCar.transform.localPosition = Vector3.zero;
            enemyCar.transform.localScale = Vector3.one;
            UiManager.AnaliticsController.SetOpponentCar(templateId);
        }

        /// <summary>
        /// Turns on the badge and makes its UI transform follow the car's CarTransform, seen
        /// through the camera on the road object.
        /// </summary>
        private void AddVip(GameObject vip, GameObject car)
        {
            vip.Enable();
            var follower = vip.GetComponent<UiRectTransformFollower>();
            var car3DComponent = car.GetComponent<Car3DComponent>();
            follower.SetTransformToFollow(car3DComponent.CarTransform, roadGameObject.GetComponent<Camera>());
        }

        /// <summary>
        /// Creates each pool only if it is missing, so calling it from both Initialize and
        /// SetOpponents is harmless.
        /// </summary>
        private void InitAvatars()
        {
            if (leftAvatars == null)
            {
                leftAvatars = new UiPool<UiBattleLoadingAvatar>(avatarLeft, false);
            }

            if (rightAvatars == null)
            {
                rightAvatars = new UiPool<UiBattleLoadingAvatar>(avatarRight, false);
            }
        }

        public void SetOpponents(IEnumerable<OpponentInfo> opponents)
        {
            InitAvatars();

            // The left side is always rebuilt. The right side is kept when the mission has
            // enemies, because SetMission has already filled it with the mission's enemy
            // playcards.
            leftAvatars.Reset();

            if (mission == null || !mission.Enemies.Any())
            {
                rightAvatars.Reset();
            }


            foreach (var opponentInfo in opponents)
            {
                foreach (var playcardTemplateId in opponentInfo.PlaycardTemplateIds)
                {
                     
                    // Each playcard goes into the left pool if it belongs to the local account,
                    // and into the right pool otherwise.
                    var element = opponentInfo.AccountId == StrategyGameInstance.AccountId ? 
                        leftAvatars.GetNextElement() : rightAvatars.GetNextElement();
                   
                    element.SetPlaycard(GameData.GetPlaycardTemplate(playcardTemplateId));

                    
                }

                if (opponentInfo.AccountId == StrategyGameInstance.AccountId)
                {
                    SetMyCar(opponentInfo.CarTemplateId);
                }
                else
                {
                    SetEnemyCar(opponentInfo.CarTemplateId);

                    var nickName = opponentInfo.Name;
                    // Cuts the name at the first '#'. For example "Rex#12" becomes "Rex". If the
                    // '#' is missing or is the first character, the name stays whole.
                    var sharpIndex = nickName.IndexOf("#", StringComparison.Ordinal);
                    if (sharpIndex > 0)
                    {
                        nickName = nickName.Substring(0, sharpIndex);
                    }

                    profileOpponentName.text = nickName;
                    // One profile request is made for each non-local opponent. The response that
                    // arrives last decides otherPlayerProfile.
                    var promise = StrategyGameInstance.PlayerApi.GetProfile(opponentInfo.AccountId);
                    promise.ContinueWith(OtherProfileResult);
                }
            }
        }

        /// <summary>
        /// On error it only logs, and no enemy VIP badge is shown. Otherwise the opponent has
        /// premium when the expiration date is later than the game world time.
        /// </summary>
        private void OtherProfileResult(Promise<ProfileResponse> promise)
        {
            if (promise.HasErrors)
            {
                Log.Error("Getting OtherProfileResult results with error");
            }
            else
            {
                var gameTime = StrategyGameInstance.GameWorld.Time;

                otherPlayerProfile = promise.GetResult().Profile;

                var havePremium = false;
                if (otherPlayerProfile != null)
                    havePremium = otherPlayerProfile.PremiumExpirationDate != null && otherPlayerProfile.PremiumExpirationDate.Value.Ticks > gameTime.Ticks;

                // If UiBattle already exists it gets the profile now. If not, LoadGame passes the
                // stored profile when it creates UiBattle, so either order of completion works.
                var ui = UiCanvasManager.FindCanvas<UiBattle>();
                if (ui != null)
                {
                    ui.SetOtherPlayerProfile(otherPlayerProfile);
                }


                if (havePremium)
                {
                    AddVip(enemyVip, enemyCar);
                    enemyNickVip.Enable();
                }
            }
        }

        IEnumerator LoadGame()
        {
            var uiManager = UiManager;
            
         
            
            // baseTime keeps the original duration, and the next line turns timeToEnd into a
            // deadline. For example, with 3400 ms left the fake progress is 1 - 0.5 = 0.5.
            var baseTime = timeToEnd;
            timeToEnd += DateTime.UtcNow.Ticks;
            yield return new WaitForEndOfFrame();
            while (timeToEnd > DateTime.UtcNow.Ticks)
            {
                SetFakeProgress(1f - (float) (timeToEnd - DateTime.UtcNow.Ticks)/baseTime);
                yield return new WaitForEndOfFrame();
            }

            Log.Info("load bundles");

            // Polls once per frame until a TacticalGameInstance exists, then until its Loading has
            // completed.
            var tacticalGame =(TacticalGameInstance)FindObjectOfType(typeof(TacticalGameInstance));
            while (null == tacticalGame)
            {
                tacticalGame = (TacticalGameInstance)FindObjectOfType(typeof(TacticalGameInstance));
                yield return new WaitForEndOfFrame();
            }
            while (tacticalGame.Loading == null || !tacticalGame.Loading.IsCompleted)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // The map scene's asset path is added to the battle assets so that its bundle loads in
            // the same batch.
            var map = "Assets/TacticalMaps/" + mission.Map.Id + ".unity";
            
            var assets = tacticalGame.GetAllAssetsInBattle();

            assets.Add(map);
            
            var progress = AssetBundlesManager.LoadBundlesWithAssets(assets.ToArray());

            // Waits for the bundle loading to finish, passing each progress value to
            // SetBundleProgress.
            yield return StartCoroutine(progress.Process(SetBundleProgress));

            var sceneBundle = AssetBundlesManager.FindBundleWithAsset(map);

            if (sceneBundle == null)
            {
                // Throwing here ends the coroutine, so the matchmaker is never set ready.
                throw new Exception("Bandle with scene " + mission.Map.Id + " not found");
            }

            // The first scene path in the bundle is the one loaded.
            var scenePath = sceneBundle.GetAllScenePaths();
            var scene = Path.GetFileNameWithoutExtension(scenePath[0]);

            // The new scene replaces the current one. roadGameObject survives because SetMission
            // marked it DontDestroyOnLoad.
            yield return SceneManager.LoadSceneAsync(scene);

            uiManager.IsBattleScene = true;

            TacticalViewInstance.Instance.CurrentAssets = assets;

            // Passing false unloads the bundle's own data and keeps the objects already loaded
            // from it.
            AssetBundlesManager.Unload(sceneBundle.name, false);


            Log.Info("init ui");
            isBundlesLoaded = true;

            if (uiManager.SoundManager != null)
            {
                uiManager.SoundManager.RegisterCameraController(FindObjectOfType<CameraController>(), this.mission);
            }

            var uiBattle = uiManager.UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiBattle>();
            uiBattle.SetOtherPlayerProfile(this.otherPlayerProfile);
            
            uiBattle.RightPlayerName = this.profileOpponentName.text;

            Log.Info("wait when ui will be loaded ");

            // Readiness is sent only after UiBattle reports that it has loaded.
            while (uiBattle.IsLoaded == false)
            {
                yield return new WaitForEndOfFrame();
            }

            Log.Info("try to Matchmaker.SetReady ");

            this.UiManager.Matchmaker.SetReady(true);
            Log.Info("Matchmaker.SetReady ");

        }

        public void SetBundleProgress(float progress)
        {
            // Capped at 0.995 so the bar never looks full during loading. Only Update's fill of 1
            // after loading completes it.
            bundleProgress = Mathf.Clamp(progress, 0, 0.995f);
            UpdateLoadingProgress();
        }

        public void SetFakeProgress(float progress)
        {
            fakeProgress = Mathf.Clamp(progress, 0, 0.995f);
            UpdateLoadingProgress();
        }

        //For seeing bundle progress and fake progress in one slider
        private void UpdateLoadingProgress()
        {
            // Blends the two values. For example, fake 0.995 and bundle 0.5 give 0.7475. Because
            // the fake phase ends first, the bar sits near half before bundle progress starts
            // adding to it.
            var fullProgress = (bundleProgress + fakeProgress) / 2;

            UpdateProgressFill(fullProgress);

            ClearProgressBarValue();

            progressText.text = progressValue.ToString();
        }

        private void UpdateProgressFill(float fullProgress)
        {
            progressGameObject.Enable();
            progressImage.fillAmount = fullProgress;
        }

        private void ClearProgressBarValue()
        {
            // Setting Length to 0 empties the buffer and keeps its storage for reuse.
            progressValue.Length = 0;
            progressValue.EnsureCapacity(10);

        }

        private void Update()
        {
            if (!isBundlesLoaded)
            {
                UpdateLoadingProgress();
            }
            else
            {
                ClearProgressBarValue();
                UpdateProgressFill(1);
                progressText.text = Localization.BattleLoadingWaitOpponent();
            }
        
            
        }

        public override void Destroy()
        {
            base.Destroy();
            // The road object was marked DontDestroyOnLoad, so it has to be destroyed here
            // explicitly.
            DestroyImmediate(roadGameObject);

            ClearProgressBarValue();
        }

        public void SetMission(string missionTemplateId)
        {
            // Only the first call sets up the mission. Later calls change nothing.
            if (roadGameObject != null) return;

            var enemiesList = new List<string>();
            

            mission = GameData.GetMissionTemplate(missionTemplateId);

            roadGameObject = Instantiate(UiResourcesHelper.Load<GameObject>(mission.RoadType.Path));

            DontDestroyOnLoad(roadGameObject);

            // Takes at most EnemiesMax enemies, sorts their playcards by Id and reverses them, so
            // the avatars appear in descending Id order.
            var playCards =
                mission.Enemies.Take(mission.EnemiesMax)
                    .Select(e => e.Enemy.Playcard)
                    .ToSortedList(p => p.Id)
                    .Values.Reverse();

            foreach (var playcardTemplate in playCards)
            {
                rightAvatars.GetNextElement().SetPlaycard(playcardTemplate);
                enemiesList.Add(playcardTemplate.Id);
            }

            // In the tutorial the enemy car uses the local squad's car template.
            if (UiTutorial.IsTutorial)
            {
                SetEnemyCar(UiCarsHelper.GetSquadCarTemplateId(GameWorld));
            }

            UiManager.AnaliticsController.SetOpponentPlaycards(enemiesList);
        }

        public override void OnEvent(IEvent eventObject)
        {
            if (eventObject is CommandExecutedEvent)
            {
                // When a StartGameCommand is executed, the tactical view starts the game.
                if ((eventObject as CommandExecutedEvent).Command is StartGameCommand)
                {
                    UiManager.TacticalViewInstance.StartGame();
                }
            }
        }

        /// <summary>
        /// Fills the left avatars with the local squad's playcards, places the player's car and
        /// reports the playcard ids to analytics. It relies on InitAvatars having created
        /// leftAvatars.
        /// </summary>
        public void FillMe()
        {
            leftAvatars.Reset();

            var playerPlaycardsIds = new List<string>();

            foreach (var playerPlaycardsTemplatesId in UiPlaycardsHelper.GetSquadPlaycardsTemplatesIds(GameWorld))
            {
                var template = GameData.GetPlaycardTemplate(playerPlaycardsTemplatesId);

                leftAvatars.GetNextElement().SetPlaycard(template);
                playerPlaycardsIds.Add(template.Id);
            }
            SetMyCar(UiCarsHelper.GetSquadCarTemplateId(GameWorld));

            UiManager.AnaliticsController.SetMyPlaycards(playerPlaycardsIds);
        }
    }
}
