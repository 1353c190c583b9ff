/*
 * Car icon that flips between front and back views on every click, because Start hooks the base
 * class's SwapView onto the required Button's click event.
 */
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cars
{
    [RequireComponent(typeof(Button))]
    public class UiCarInteractableIconComponent : UiCarIconComponent
    {
        public override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(SwapView);
        }
    }
}
