/*
 * Turns a Button into one option of a UiToggleDataOwner group. A click goes to the owner's
 * SelectByClick. Each data update then compares the owner's SelectedItem with this component to
 * drive the highlight object and the size.
 */
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Other
{
	[RequireComponent(typeof(Button))]
	public class UiToggleComponent : UiDataOwnerComponent
	{
		[SerializeField]
		private GameObject selectedGameObject;

		[SerializeField]
		public bool AbleToBeDeselected = false;

		private bool isSelected = false;

		public override void Start()
		{
			base.Start();
			GetComponent<Button>().onClick.AddListener(OnClicked);
		}

		public void OnClicked()
		{
			var DataOwnerToggle = (UiToggleDataOwner)DataOwner;
			// With AbleToBeDeselected, clicking the selected option sends null to clear the
			// selection. Otherwise this option is sent again.
			if (AbleToBeDeselected && isSelected)
			{
				DataOwnerToggle.SelectByClick(null);
			}
			else
			{
				DataOwnerToggle.SelectByClick(this);
			}			
		}

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var DataOwnerToggle = (UiToggleDataOwner)DataOwner;
			isSelected = DataOwnerToggle.SelectedItem == this;
			UpdateSelection();
		}

		public virtual void UpdateSelection()
		{
			selectedGameObject.SetActiveFast(isSelected);
			var layoutElement = GetComponent<LayoutElement>();
			if (layoutElement != null)
			{
				// When a LayoutElement exists, the selected option is laid out at 150 by 150 and
				// the others at 100 by 100.
				var preferedResolution = isSelected ? 150f : 100f;
				layoutElement.preferredWidth = preferedResolution;
				layoutElement.preferredHeight = preferedResolution;
			}
		}
	}
}
