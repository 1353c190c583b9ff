/*
 * Shows an item's icon on the sibling Image. On each data update it picks the template's big or
 * small sprite according to iconSize. When the owner isn't an item owner or has no template, it
 * falls back to a transparent sprite rather than hiding the object.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[RequireComponent(typeof(Image))]
	public class UiItemIconComponent : UiDataOwnerComponent
	{
		/// <summary>
		/// Set in the inspector; Small unless changed there.
		/// </summary>
		[SerializeField]
		private IconSize
			iconSize = IconSize.Small;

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
					GetComponent<Image>().sprite = UiIconHelper.GetBigIcon<Sprite>(dataOwner.ItemTemplate);
					break;
				case IconSize.Small:
					GetComponent<Image>().sprite = UiIconHelper.GetSmallIcon<Sprite>(dataOwner.ItemTemplate);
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
}
