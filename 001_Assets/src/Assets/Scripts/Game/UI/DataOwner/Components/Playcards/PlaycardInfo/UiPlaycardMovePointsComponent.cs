/*
 * Writes the playcard's action points into the required Text component each time the owner's data
 * is updated.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    [RequireComponent(typeof(Text))]
    public class UiPlaycardMovePointsComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                // With no playcard owner or template the label reads "0" instead of keeping the
                // last card's value.
                GetComponent<Text>().text = "0";
                return;
            }
            // A live playcard component's action points take precedence, and the template's value
            // is used only when no component is attached.
            GetComponent<Text>().text = playcardOwner.PlaycardComponent == null
                ? playcardOwner.PlaycardTemplate.ActionPoints.ToString()
                : playcardOwner.PlaycardComponent.ActionPoints.ToString();
        }
    }
}
