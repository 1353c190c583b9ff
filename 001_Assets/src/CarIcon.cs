/*
 * Shows a sprite and its pixel size, colouring the label red and logging a warning when the width
 * differs from maxWidth or exceeds maxAllowedWidth. The inner frame appears only at exactly the
 * allowed width.
 */
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;

public class CarIcon : MonoBehaviour {
    
    [SerializeField] private Image iconImage;
    [SerializeField] private Image innerFrame;
    [SerializeField] private Text resolutionText;

    public void SetIcon(Sprite sprite, int maxWidth, int maxAllowedWidth)
    {
        iconImage.sprite = sprite;
        var width = iconImage.sprite.texture.width;
        var height = iconImage.sprite.texture.height;

        innerFrame.gameObject.SetActiveFast(width == maxAllowedWidth);
        
        resolutionText.text = $"{width}x{height}";

        // Example: with maxWidth 256, maxAllowedWidth 512 and a texture 512 wide, 512 != 256 makes
        // this a warning, while the frame is still shown because the width equals 512.
        var isWarning = width != maxWidth || width > maxAllowedWidth;

        resolutionText.color = isWarning ? Color.red : Color.white;

        if (isWarning)
        {
            Debug.LogWarning(iconImage.sprite.texture.name, iconImage.sprite.texture);
        }
        else
        {
            Debug.Log(iconImage.sprite.texture.name, iconImage.sprite.texture);
        }

    }
}
