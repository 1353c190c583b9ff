/*
 * Labels a status effect as negative or positive from the KindOfStatus value in the given game
 * data.
 */
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiStatusTypeTextComponent : MonoBehaviour
    {
        public void OnDataUpdated(GameData gamedata, string statusEffect)
        {
            StatusEffects influences = gamedata.GetStatusEffects(statusEffect.ToString());
            // A KindOfStatus of 0 or below picks the negative label, so only values above 0 get
            // the positive one.
            GetComponent<Text>().text = influences.KindOfStatus <= 0 ?
                       gamedata.LocalizationStrings.AbilityPopUpNegativeStatusEffect() : 
                       gamedata.LocalizationStrings.AbilityPopUpPositiveStatusEffect();
        }
    }
}
