/*
 * Canvas shown without the top panel that carries character info; pressing CloseButton calls
 * Destroy, removing the canvas itself.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiTopPanelDisabled]
	[UiResource("CharacterInfo/UiCharacterInfo")]
	public class UiCharacterInfo : UiCanvas
	{
		public Button CloseButton;

		public override void Initialize()
		{
			base.Initialize();

			CloseButton.onClick.AddListener(OnCloseClicked);
		}

		private void OnCloseClicked()
		{
			Destroy();
		}
	}
}
