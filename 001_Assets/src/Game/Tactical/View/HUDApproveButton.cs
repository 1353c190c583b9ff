/*
 * Switches a HUD icon between two inspector sprites: green when the flag is true, red otherwise.
 */
using UnityEngine;

namespace Game.Tactical.View
{
public class HUDApproveButton : HUDElement {
    public Sprite GreenBtn;
    public Sprite RedBtn;

    public void SetIconType(bool green) {
        if (green)
        {
            icon.sprite = GreenBtn;
        }
        else
        {
            icon.sprite = RedBtn;
        }
    }
}
}
