/*
 * Shows the small item icon of a weapon modification from a UiWeaponModificationDataOwner, and
 * hides itself when there is no owner of that type or no template.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Image))]
public class UiWeaponModificationIconComponent : Assets.Scripts.Game.UI.DataOwner.UiDataOwnerComponent
{
    public override void OnDataUpdated()
    {
        var uiDataOwner = DataOwner as UiWeaponModificationDataOwner;
        if (uiDataOwner == null || uiDataOwner.ModificationTemplate == null)
        {
            gameObject.Disable();
            return;
        }
        
        gameObject.Enable();
        // With no small icon set, InvalidImage is shown and the template id is logged as an error,
        // so the missing icon can be traced.
        if (uiDataOwner.ModificationTemplate.Item.IconSet.Small == null)
        {
            GetComponent<Image>().sprite = UiResourcesHelper.InvalidImage;
            Debug.LogError("ICON IS NOT SETTED FOR ABILITY " + uiDataOwner.ModificationTemplate.Id);
            return;
        }
        
        GetComponent<Image>().sprite = UiResourcesHelper.Load<Sprite>(uiDataOwner.ModificationTemplate.Item.IconSet.Small.Id);
    }
}
