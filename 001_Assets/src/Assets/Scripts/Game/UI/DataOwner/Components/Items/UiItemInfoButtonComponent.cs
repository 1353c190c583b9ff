/*
 * Opens the item info view from its Button. The listener is added in Start after the base setup,
 * and a click plays a sound and asks the canvas's UI manager to show the owner's item entity.
 */
using System;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[RequireComponent(typeof(Button))]
	public class UiItemInfoButtonComponent : UiDataOwnerComponent
	{
		public override void Start()
		{
			base.Start();
			GetComponent<Button>().onClick.AddListener(OnClicked);
		}

		private void OnClicked()
		{
			var dataOwner = DataOwner as UiItemDataOwner;
			if (dataOwner == null)
				throw new NullReferenceException("dataOwner is null (may be it not UiPlaycardDataOwner)");
			// An owner with a template but no entity makes the click do nothing.
			if (dataOwner.Entity != null)
			{
				SoundManager.PlayUiSound(UiSound.ItemInfoButton);
				DataOwner.Canvas.UiManager.ShowItemInfo(dataOwner.Entity);
			}
		}
	}
}
