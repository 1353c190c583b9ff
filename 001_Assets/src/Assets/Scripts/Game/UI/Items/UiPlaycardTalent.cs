/*
 * Holds inspector-assigned references for a playcard talent widget as public fields: an item data
 * owner, a forgo button, a process data owner and an add button. It has no behaviour of its own.
 */
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Items {
    public class UiPlaycardTalent : MonoBehaviour {
        public UiItemDataOwner ItemDataOwner;
        public UiButtonComponent ForgoButtonComponent;
        public UiProcessDataOwner ProcessDataOwner;
        public Button AddButton;
    }
}
