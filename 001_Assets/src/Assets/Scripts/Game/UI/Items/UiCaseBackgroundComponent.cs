/*
 * Sets the sprite and tint of the Image on the same GameObject according to the case kind.
 * RequireComponent guarantees that GetComponent<Image> finds one.
 */
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Items
{
    [RequireComponent(typeof(Image))]
    public class UiCaseBackgroundComponent : MonoBehaviour
    {
        public void SetBackgroundType(CaseKind caseKind)
        {
            var image = GetComponent<Image>();
            switch (caseKind)
            {
                // Six kinds share the common rarity background, tinted black at half alpha.
                case CaseKind.Simple:
                case CaseKind.VipRaid:
                case CaseKind.Key:
                case CaseKind.Chance:
                case CaseKind.GoldenKey:
                case CaseKind.KeyRaid:
                    image.sprite = UiResourcesHelper.Load<Sprite>("UiGraphics/Items/CommonRarityBackground");
                    image.color = new Color(0, 0, 0, 0.5f);
                    break;
                // Gold gets its own sprite with a white tint, which leaves the sprite's colours
                // unchanged.
                case CaseKind.Gold:
                    image.sprite = UiResourcesHelper.Load<Sprite>("UiGraphics/Items/GoldCaseBackground");
                    image.color = Color.white;
                    break;
                // Any other kind throws, and the image keeps its previous sprite and colour.
                default:
                    throw new System.ArgumentOutOfRangeException("caseKind", caseKind, null);
            }
        }
    }
}
