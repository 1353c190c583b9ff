/*
 * Base view for UI items that receive an IUiData and show its icon. SetData stores the data and
 * then calls the virtual OnDataUpdated, which subclasses override to refresh their own widgets
 * after this icon step.
 */
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Items {
    public class UiBaseItem : MonoBehaviour, IUiDataAccepter {
        [SerializeField] private Image iconImage;

        public IUiData Data { get; private set; }

        public void SetData(IUiData data) {
            Data = data;
            OnDataUpdated();
        }

        protected virtual void OnDataUpdated() {
            if (Data == null) {
                // Null data clears both overrideSprite and the assigned sprite, so no icon remains.
                iconImage.overrideSprite = null;
                iconImage.sprite = null;
                return;
            }
            // The cast throws InvalidCastException unless the data implements IUiBaseItemData. Its
            // Icon is the key passed to UiResourcesHelper.Load.
            var d = (IUiBaseItemData)Data;
            iconImage.sprite = Helpers.UiResourcesHelper.Load<Sprite>(d.Icon);
        }
    }
}
