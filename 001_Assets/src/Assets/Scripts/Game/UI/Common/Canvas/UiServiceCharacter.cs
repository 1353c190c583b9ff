/*
 * Shows a vendor character portrait picked by enum. It swaps in a transparent sprite for None,
 * anchors the image at its left edge and sizes it to the sprite's proportions inside the parent.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Canvas
{
	[ExecuteInEditMode]
	public class UiServiceCharacter : MonoBehaviour
	{
		public enum UiServiceCharacterType
		{
			None = 0,
			Mechanic = 1,
			Croupier = 2,
			WeaponsVendor = 3,
			Coach = 4,
			DrugDealer = 7,
			HumanResource = 9,
			Banker = 10,
			Unlocker = 11,
            Informant = 12,
		}

		[SerializeField]
		private UiServiceCharacterType characterType = UiServiceCharacterType.Mechanic;

		public void SetCharacter(UiServiceCharacterType character)
		{
			characterType = character;
			var draggableImage = GetComponent<Image>() != null ? GetComponent<Image>() : gameObject.AddComponent<Image>();
			if (characterType == UiServiceCharacterType.None)
			{
				draggableImage.sprite = UiResourcesHelper.Load<Sprite>("UiGraphics/Transparent");
			}
			else
			{
				// The enum name is the resource name, so Banker loads
				// "UiGraphics/Characters/Banker".
				draggableImage.sprite = UiResourcesHelper.Load<Sprite>("UiGraphics/Characters/" + characterType);
			}
			// A pivot at the left, mid-height keeps the portrait against the parent's left edge as
			// it resizes.
			gameObject.GetComponent<RectTransform>().pivot = new Vector2 { x = 0, y = 0.5f };

			var aspectFitter = GetComponent<AspectRatioFitter>() != null ? GetComponent<AspectRatioFitter>() : gameObject.AddComponent<AspectRatioFitter>();
			aspectFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
			// Width over height of the loaded texture; a 512×1024 sprite gives 0.5. FitInParent
			// then fits that shape inside the parent.
			aspectFitter.aspectRatio = (float)draggableImage.sprite.texture.width / (float)draggableImage.sprite.texture.height;
		}
	}
}
