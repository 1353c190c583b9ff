/*
 * A friends screen whose drop-down is hidden during Initialize and can later be moved to a
 * position when shown, or hidden again.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiTopPanelDisabled]
    [UiResource("Friends/UiFriends")]
    public class UiFriends : UiCanvas
    {
        [SerializeField] private GameObject dropDown;
        public override void Initialize()
        {
            base.Initialize();
            dropDown.Disable();
        }

        private void ShowDropDown(Vector3 position)
        {
            dropDown.Enable();
            // The position goes straight into transform.position, so it is in world space, not
            // anchored coordinates.
            dropDown.transform.position = position;
        }

        private void HideDropDown()
        {
            dropDown.Disable();
        }

        private void OnClanClicked()
        {
        }

        private void OnNameClicked()
        {
        }
    }
}
