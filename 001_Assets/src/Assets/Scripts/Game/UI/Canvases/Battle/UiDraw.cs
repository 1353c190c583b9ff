/*
 * Draw screen in the battle-result flow. Initialize instantiates the draw animation, switches to
 * draw music, stops ambient sound, fills the ad button texts and sets the animation language when
 * possible. SetData then hooks the animation's end to OnAnimationEnded. SetData reads the instance
 * created in Initialize, so Initialize has to run first.
 */
using UnityEngine;

using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Helpers;

using AssetsScriptsGameSoundPlayers=Assets.Scripts.Game.Sound.Players;
using AssetsScriptsGameUICanvasesBattleWin=Assets.Scripts.Game.UI.Canvases.Battle.Win;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [UiResource("MissionComplete/UiDraw")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiDraw : UiBattleResult
    {
        
        public override void Initialize()
        {
            base.Initialize();

            var lossAnimation = UiResourcesHelper.Load<GameObject>("3DObjects/UiAnimations/Draw");

            AnimationPrefab = Instantiate(lossAnimation);
      
            SoundManager.GetPlayer<AssetsScriptsGameSoundPlayers.MusicPlayer>().Play(SoundMusic.DrawMusic.ToString());
            SoundManager.GetPlayer<AssetsScriptsGameSoundPlayers.AmbientPlayer>().StopAndRemoveAudioClips();

            // UiLose does not set this flag.
            IsDestroyable = false;

            addButtonText.text = GameData.LocalizationStrings.AdButtonToViewText();
            addTitle.text = GameData.LocalizationStrings.AdButtonWinDescription();
            
            SoundManager.PlayUiSound(UiSound.BattleWinEvent);

            var animLang = AnimationPrefab.GetComponent<global::Game.UI.UiBattleResultsLanguageSetterController>();

            // The language setter is optional on the prefab; when it is absent, this step is
            // skipped.
            if(animLang)
            AnimationPrefab.GetComponent<global::Game.UI.UiBattleResultsLanguageSetterController>().SetLanguage(UiManager.GetCurrentSelectedLanguage());
        }

        public override void SetData(Evrino.MadDogs.Game.ItemsWithQuantity reward) {
            base.SetData(reward);

            AssetsScriptsGameUICanvasesBattleWin.UiLoseAnimation loseAnimation = AnimationPrefab.GetComponent<AssetsScriptsGameUICanvasesBattleWin.UiLoseAnimation>();
            // The draw prefab is expected to carry the same UiLoseAnimation component that the
            // loss screen uses.
            loseAnimation.OnEnded.AddListener( OnAnimationEnded );
        }

    }
}
