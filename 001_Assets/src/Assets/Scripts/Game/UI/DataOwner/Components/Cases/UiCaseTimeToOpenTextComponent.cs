/*
 * Shows a case's time to open on a Text, and only for a case owner with an item and no running
 * process.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    [RequireComponent(typeof(Text))]
    public class UiCaseTimeToOpenTextComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as UiCaseDataOwner;

            if (dataOwner == null ||
                dataOwner.ItemComponent == null ||
                dataOwner.ProcessComponent != null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
            // Formatted with a line break at the label's full font size.
            GetComponent<Text>().text = UiTimeHelper.ParseProcessTimeWithLineBreak(dataOwner.CaseTemplate.TimeToOpen, GetComponent<Text>().fontSize);
        }
    }
}
