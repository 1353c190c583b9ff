/*
 * Swaps the sprite on a serialized SpriteRenderer to the small icon of a case's item, and clears
 * it when no case or template is given.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;

namespace Game.UI.DataOwner.Components.Items
{
    public class UiCasesOverride3DIcon : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer spriteToChange;

        public void UpdateIcon(UiCaseDataOwner caseDataOwner)
        {
            if (caseDataOwner == null || caseDataOwner.ItemTemplate == null)
            {
                this.spriteToChange.sprite = null;
            }
            else
            {
                this.spriteToChange.sprite = UiResourcesHelper.Load<Sprite>(string.Concat("Icons/Items/", caseDataOwner.CaseTemplate.Item.IconSet.Small.Name));
                // These set global shader properties, so they reach every material that reads
                // them, and they are set only when an icon is loaded.
                Shader.SetGlobalColor("_backlightColor", Color.black);
                Shader.SetGlobalVector("_backlightDir", Vector4.zero);
            }
        }
    }
}
