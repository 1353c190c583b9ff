/*
 * Clickable slot in a weapon's modification list. OnDataUpdated shows the background when an item
 * template is bound and otherwise the optional more icon. It then shows the more-icon label only
 * while the parent list has fewer than maxNumber + 1 active elements. A click, unless
 * nonInteractible is set, stores the parent weapon entity in UiModification's static WeaponEntity
 * and opens that popup through the canvas manager.
 */
using Assets.Scripts.Game.UI.DataOwner.Components.Weapons;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Canvases;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications
{
  [RequireComponent(typeof(Button))]
  public class UiModificationSlotComponent : UiDataOwnerComponent
  {
    [SerializeField]
    private GameObject backGround;
    [SerializeField]
    private GameObject moreIcon;
    [SerializeField]
    private GameObject moreIconLabel;
    [SerializeField]
    private bool nonInteractible;

    /// <summary>
    /// Limit for the label: with 5, the label hides once the parent list reports 6 or more active
    /// elements.
    /// </summary>
    private int maxNumber = 5;

    public override void Start()
    {
      base.Start();

      // Read once in Start, so changing the flag later neither adds nor removes the listener;
      // OnClicked checks it again.
      if (!nonInteractible)
      {
        GetComponent<Button>().onClick.AddListener(OnClicked);
      }
      else
      {
        GetComponent<Button>().interactable = false;
      }
    }

    public override void OnDataUpdated()
    {
      var modificationDataOwner = this.DataOwner as UiItemDataOwner;

      if (modificationDataOwner == null || modificationDataOwner.ItemTemplate == null)
      {
        this.backGround.Disable();
        if (moreIcon != null)
        {
          moreIcon.Enable();
        }
      }
      else
      {
        this.backGround.Enable();
        if (moreIcon != null)
        {
          moreIcon.Disable();
        }
      }
      CheckActiveChildCount();
    }

    private void CheckActiveChildCount()
    {
      // Only the direct parent is checked. Without a list component there, the count stays 0 and
      // the label shows.
      var weaponModList = gameObject.transform.parent.GetComponent<UiWeaponModificationsListComponent>();
      int activeChildsCount = 0;

      if (weaponModList != null)
      {
        activeChildsCount = weaponModList.GetActiveElementCount();
      }
      
      if (moreIconLabel != null)
      {
        // For example, 6 active elements give 5, reaching maxNumber, so the label hides; 5 active
        // elements give 4 and keep it shown.
        if (activeChildsCount - 1 >= maxNumber)
        {
          moreIconLabel.Disable();
        }
        else
        {
          moreIconLabel.Enable();
        }
      }
    }

    private void OnClicked()
    {
      if(nonInteractible)
      {
        return;
      }

      // The sound plays before the owner checks, so it plays even when no popup opens.
      SoundManager.PlayUiSound(UiSound.WeaponManagementModificatorPopup);
      var modificationDataOwner = this.DataOwner as UiWeaponModificationDataOwner;
      var weaponDataOwner = this.GetComponentInParent<UiWeaponDataOwner>();

      if(modificationDataOwner == null || weaponDataOwner == null || weaponDataOwner.ItemComponent == null)
      {
        return;
      }
      // Set before GetOrCreatePopup, since that call passes the popup no other data about the
      // weapon.
      UiModification.WeaponEntity = weaponDataOwner.Entity;
      this.DataOwner.Canvas.UiCanvasManager.GetOrCreatePopup<UiModification>();
    }
  }
}
