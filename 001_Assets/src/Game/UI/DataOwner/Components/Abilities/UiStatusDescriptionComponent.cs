/*
 * Shows the localized description of a status effect, looked up by key in the given game data on
 * every OnDataUpdated call.
 */
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiStatusDescriptionComponent : MonoBehaviour
    {
        public void OnDataUpdated(GameData gamedata, string statusEffect)
        {
            GetComponent<Text>().text = gamedata.GetStatusEffects(statusEffect).Description_ByLanguage;
        }
    }
}
