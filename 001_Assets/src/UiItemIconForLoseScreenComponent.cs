/*
 * Sets the sibling Image to an item icon for the lose screen. Like the regular item icon it uses
 * the template's big or small sprite, or a transparent one when there is no template. Any template
 * whose id contains "Score" instead gets a fixed lose-screen sprite loaded by resource path.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UiItemIconForLoseScreenComponent : UiDataOwnerComponent
{
    [SerializeField]
    private IconSize iconSize = IconSize.Small;

    public override void OnDataUpdated()
    {
        var dataOwner = DataOwner as UiItemDataOwner;
        if (dataOwner == null || dataOwner.ItemTemplate == null)
        {
            GetComponent<Image>().sprite = UiIconHelper.TransparentSprite;
            return;
        }

        switch (iconSize)
        {
            case IconSize.Big:
                // Contains is case-sensitive, so an id with "score" in lower case still uses the
                // template icon.
                GetComponent<Image>().sprite = !dataOwner.ItemTemplate.Id.Contains("Score")
                    ? UiIconHelper.GetBigIcon<Sprite>(dataOwner.ItemTemplate)
                    : UiResourcesHelper.Load<Sprite>("Icons/Items/Score_Lose_big");
                break;
            case IconSize.Small:
                GetComponent<Image>().sprite = !dataOwner.ItemTemplate.Id.Contains("Score")
                    ? UiIconHelper.GetSmallIcon<Sprite>(dataOwner.ItemTemplate)
                    : UiResourcesHelper.Load<Sprite>("Icons/Items/Score_Lose_small");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private enum IconSize
    {
        Big,
        Small
    }
}
