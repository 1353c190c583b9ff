/*
 * Shows one weapon modification. SetWeaponModification looks up the template by id for the data
 * owner and tints the icon, while the close and cancel buttons both destroy the pop-up, each with
 * its own sound.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

[UiResource("Battle/UiWeaponModificationPopup")]
[UiTopPanelDisabled]
[UiBackButtonDisabled]
public class UiWeaponModificationPopup : UiCanvas
{
    [SerializeField] private UiWeaponModificationDataOwner weaponModificationDataOwner;

    [SerializeField] private Button closeButton;

    [SerializeField] private Button cancelButton;

    [SerializeField] private Image icon;

    public override void Initialize()
    {
        base.Initialize();
        this.closeButton.onClick.AddListener(this.Close);
        this.cancelButton.onClick.AddListener(this.OnCancelClicked);
    }

    private void Close()
    {
        SoundManager.PlayUiSound(UiSound.CloseButtonClick);
        this.Destroy();
    }

    private void OnCancelClicked()
    {
        SoundManager.PlayUiSound(UiSound.CancelButton);
        this.Destroy();
    }

    public void OnlyInfo()
    {
        // Leaves only the close button, for a view that offers no cancel choice.
        cancelButton.gameObject.Disable();
    }

    public void SetWeaponModification(string templateId, Color iconColor)
    {   
        this.weaponModificationDataOwner.ModificationTemplate = GameData.GetWeaponModificationTemplate(templateId);
        // The icon is optional; without one the colour is ignored.
        if (icon != null)
        {
            icon.color = iconColor;
        }
    }

}
