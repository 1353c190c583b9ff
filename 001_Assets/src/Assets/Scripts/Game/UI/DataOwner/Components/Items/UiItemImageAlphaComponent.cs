/*
 * Dims or restores the alpha of the Image on this object. The choice depends on whether the item
 * owner currently holds the part picked by targetFor: the entity, the item component or the
 * template. Full opacity is used when that presence matches isVisible, otherwise alphaValue. Only
 * alpha is written, so the image's RGB tint is kept.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	public class UiItemImageAlphaComponent : UiDataOwnerComponent
	{
		[SerializeField]
		private TypeOfEntity
			targetFor = TypeOfEntity.Entity;

		[SerializeField]
		private bool
			isVisible = true;

		[SerializeField]
		private float alphaValue = 0.5f;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			UpdateVisibility();
		}

		private void UpdateVisibility()
		{
			var uiItemDataOwner = (UiItemDataOwner)DataOwner;
			if (uiItemDataOwner == null)
				return;
			bool isFormalValuePresented;

			switch (targetFor)
			{
				case TypeOfEntity.Entity:
					isFormalValuePresented = uiItemDataOwner.Entity != null;
					break;

				case TypeOfEntity.ItemComponent:
					isFormalValuePresented = uiItemDataOwner.ItemComponent != null;
					break;

				case TypeOfEntity.ItemTemplate:
					isFormalValuePresented = uiItemDataOwner.ItemTemplate != null;

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			var image = GetComponent<Image>();

			var color = image.color;

			// Example with targetFor Entity and alphaValue 0.5: isVisible true and no entity gives
			// 0.5, while isVisible false and no entity gives 1.
			color.a = (isFormalValuePresented && isVisible || (!isFormalValuePresented && !isVisible))
				? 1f
				: alphaValue;

			image.color = color;
		}

		private enum TypeOfEntity
		{
			Entity,
			ItemComponent,
			ItemTemplate
		}
	}
}
