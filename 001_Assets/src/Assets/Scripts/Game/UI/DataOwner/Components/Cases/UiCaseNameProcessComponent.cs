/*
 * Shows the case's display name on a Text and switches it to a coloured "case is open" label once
 * the process has finished. The object is hidden and the text emptied when the owner is not a case
 * owner or has no entity.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    [RequireComponent(typeof(Text))]
    public class UiCaseNameProcessComponent : UiCaseProcessBaseComponent
    {
        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            var dataOwner = this.DataOwner as UiCaseDataOwner;
            // This runs after the base call, which may have hidden the object for lack of a
            // process. A case with an entity is re-enabled here, so the name shows even before
            // opening starts.
            if (dataOwner == null || dataOwner.Entity == null)
            {
                gameObject.Disable();
                GetComponent<Text>().text = string.Empty;
            }
            else
            {
                gameObject.Enable();

                // The name is written only when there is no process or it is still running. A
                // finished process leaves the text to EachSecondUpdate.
                if (dataOwner.ProcessComponent == null ||
                    !dataOwner.ProcessComponent.IsFinished(DataOwner.GameWorld.Time))
                {
                    GetComponent<Text>().text = (DataOwner as UiItemDataOwner).ItemTemplate.DisplayName;
                }
                  
            }


            
        }
        protected override void EachSecondUpdate()
        {
            var isFinished = process.IsFinished(DataOwner.GameWorld.Time);
            gameObject.SetActive(true);

            // Once the process has finished, the open label is written and process is cleared,
            // which stops further ticks until the next data update.
            if (isFinished)
            {
                GetComponent<Text>().text =
                    Localization.CaseIsOpenLabel().AddHtmlColorCode(UiColorHelper.GetColorByHexCode("00A74FFF"));
                process = null;
            }
        }

    }
}
