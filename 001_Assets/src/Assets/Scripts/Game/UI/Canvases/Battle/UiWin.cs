/*
 * Runs the mission-won screen. Initialize spawns the win animation prefab, switches to win music
 * and hides the content. SetData then passes the earned Star count to that animation and starts a
 * star counter at the pre-reward total. Each skull the animation delivers bumps the counter, and
 * when the animation ends the content appears and the stars block is hidden. SetData uses
 * AnimationPrefab, so it must follow Initialize.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Canvases.Battle.Win;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [UiResource("MissionComplete/UiWin")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiWin : UiBattleResult
    {
        [SerializeField] private GameObject starsAndChest;

        [SerializeField] private GameObject content;

        [SerializeField] private Text goldCaseStarCounter;

        /// <summary>
        /// Holds the Star reward briefly inside SetData, then the star total shown in the counter.
        /// </summary>
        private int starCount;

        private int starsRequired;

        public override void Initialize()
        {
            base.Initialize();

            var animation = UiResourcesHelper.Load<GameObject>("3DObjects/UiAnimations/Win");
            this.AnimationPrefab = Instantiate(animation);

            SoundManager.GetPlayer<MusicPlayer>().Play(SoundMusic.WinMusic.ToString());
            SoundManager.GetPlayer<AmbientPlayer>().StopAndRemoveAudioClips();

            IsDestroyable = false;
            SoundManager.PlayUiSound(UiSound.BattleWinEvent);
            // starCount is still zero here unless SetData already ran, so the stars block starts
            // hidden; SetData evaluates it again.
            starsAndChest.SetActiveFast(starCount > 0);
            this.starsRequired = this.GameData.CaseSettings.StarCaseCost.Quantity;

            var battleResultsLanguageSetter = AnimationPrefab.GetComponent<global::Game.UI.UiBattleResultsLanguageSetterController>();
            if(battleResultsLanguageSetter)
                battleResultsLanguageSetter.SetLanguage(this.UiManager.GetCurrentSelectedLanguage());
            
            Show(false);
            // The content stays disabled until OnAnimationEnded enables it.
            content.gameObject.Disable();
        }

        private void UpdateStars(int stars)
        {
            this.goldCaseStarCounter.text = stars + "/" + this.starsRequired;
        }

        public override void SetData(ItemsWithQuantity reward)
        {
            base.SetData(reward);

            starCount = reward.FirstOrDefault(item => item.Key == "Star").Value;

            var animator = this.AnimationPrefab.GetComponent<UiWinAnimation>();
            animator.SetSkullCount(starCount);
            animator.OnEnded.AddListener(this.OnAnimationEnded);

            this.starsAndChest.SetActiveFast(starCount > 0);
            animator.OnSkullEarned.AddListener(this.OnSkullEarned);
            // Rewinds the counter to the total before this reward: with 7 stars owned and 3 just
            // earned it shows 4/required, and OnSkullEarned climbs back toward 7.
            this.starCount = GameWorld.Strategy.Items.GetQuantity("Star") - starCount;
            this.UpdateStars(this.starCount);
        }

        protected override void OnAnimationEnded()
        {
            base.OnAnimationEnded();
            content.gameObject.Enable();
            starsAndChest.Disable();
        }

        private void OnSkullEarned()
        {
            this.UpdateStars(++this.starCount);
        }
    }
}
