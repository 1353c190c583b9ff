/*
 * Loss screen in the battle-result flow. Initialize instantiates the lose animation, plays loss
 * music, stops ambient sound, sets the ad button texts and plays the lose sound. SetData then
 * subscribes OnAnimationEnded to the animation's OnEnded, so it needs the instance created in
 * Initialize.
 */
using UnityEngine;

using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Helpers;

using AssetsScriptsGameSoundPlayers=Assets.Scripts.Game.Sound.Players;
using AssetsScriptsGameUICanvasesBattleWin=Assets.Scripts.Game.UI.Canvases.Battle.Win;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [UiResource("MissionComplete/UiLose")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiLose : UiBattleResult
    {
        
        public override void Initialize()
        {

            base.Initialize();

            var lossAnimation = UiResourcesHelper.Load<GameObject>("3DObjects/UiAnimations/Lose");

            AnimationPrefab = Instantiate(lossAnimation);
      
            SoundManager.GetPlayer<AssetsScriptsGameSoundPlayers.MusicPlayer>().Play(SoundMusic.LossMusic.ToString());

            SoundManager.GetPlayer<AssetsScriptsGameSoundPlayers.AmbientPlayer>().StopAndRemoveAudioClips();

            addButtonText.text = GameData.LocalizationStrings.AdButtonToViewText();
            addTitle.text = GameData.LocalizationStrings.AdButtonLoseDescription();

            SoundManager.PlayUiSound(UiSound.BattleLoseEvent);

            var animLang = AnimationPrefab.GetComponent<global::Game.UI.UiBattleResultsLanguageSetterController>();
            // The language is set only when the prefab has the setter component.
            if(animLang)
                AnimationPrefab.GetComponent<global::Game.UI.UiBattleResultsLanguageSetterController>().SetLanguage(UiManager.GetCurrentSelectedLanguage());
        }

        public override void SetData(Evrino.MadDogs.Game.ItemsWithQuantity reward) {
            base.SetData(reward);

            AssetsScriptsGameUICanvasesBattleWin.UiLoseAnimation loseAnimation = AnimationPrefab.GetComponent<AssetsScriptsGameUICanvasesBattleWin.UiLoseAnimation>();
            loseAnimation.OnEnded.AddListener( OnAnimationEnded );
        }

    }
}
