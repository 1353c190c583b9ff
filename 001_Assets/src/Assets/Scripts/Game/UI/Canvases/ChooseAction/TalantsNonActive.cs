/*
 * Shows the lowest unlock level among shop lots whose item is a talent, and leaves the label blank
 * when the game data offers no such lot.
 */
namespace Assets.Scripts.Game.UI.Canvases.ChooseAction
{
    using System.Linq;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    public class TalantsNonActive : MonoBehaviour
    {
        [SerializeField]
        private Text unlockLevelText;

        public void SetData(GameData gameData)
        {
            var unlockLevels = gameData.GetShopLots().Where(l => l.Item.Type == ItemType.Talent).Select(l => l.Item.UnlockLevel).ToList();
            // Min would throw on an empty list, so the count is checked first; levels 5, 3 and 8
            // display "3".
            this.unlockLevelText.text = unlockLevels.Count == 0 ? string.Empty : unlockLevels.Min().ToString();
        }
    }
}
