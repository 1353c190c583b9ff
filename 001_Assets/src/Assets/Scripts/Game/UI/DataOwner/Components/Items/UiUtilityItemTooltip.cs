/*
 * Popup tooltip showing an item name and description, loaded by its UiResource name. A static list
 * holds the open instance: Awake destroys any earlier tooltips still alive and records itself, so
 * only the newest stays. Update closes it on any mouse-down, and TryClose guards against
 * destroying twice. The parameter Text serves as a hidden template that SetDescription clones for
 * the description line.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
  [UiResource("UiUtilityItemTooltip")]
  public class UiUtilityItemTooltip : MonoBehaviour
  {
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text parameter;
    private UiBlocker blocker;
    /// <summary>
    /// Shared across instances; after each Awake it holds only the newest tooltip.
    /// </summary>
    private static List<UiUtilityItemTooltip> otherVersionsOfTooltips;
    private bool destroyed;

    private void Awake()
    {
      if (UiUtilityItemTooltip.otherVersionsOfTooltips != null)
      {
        int num = UiUtilityItemTooltip.otherVersionsOfTooltips.Count;
        if (num > 0)
        {
          for (int index = 0; index < num; ++index)
          {
            // Unity's overloaded equality treats already-destroyed tooltips as null, so they are
            // skipped.
            if ((UnityEngine.Object) UiUtilityItemTooltip.otherVersionsOfTooltips[index] != (UnityEngine.Object) null)
              UnityEngine.Object.Destroy((UnityEngine.Object) UiUtilityItemTooltip.otherVersionsOfTooltips[index].gameObject);
          }
        }
      }
      else
        UiUtilityItemTooltip.otherVersionsOfTooltips = new List<UiUtilityItemTooltip>();
      UiUtilityItemTooltip.otherVersionsOfTooltips.Clear();
      UiUtilityItemTooltip.otherVersionsOfTooltips.Add(this);
    }

    private void Update()
    {
      if (global::Game.InputController.OnMouseDown)
        this.TryClose();
    }

    public void TryClose()
    {
      if (!this.destroyed)
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.gameObject);
      // Set after the destroy so that later calls in the same frame do nothing.
      this.destroyed = true;
    }

    public void SetName(string str)
    {
      this.itemName.text = str;
      this.parameter.gameObject.Disable();
    }

    public void SetDescription(string desc)
    {
      // Each call clones the hidden parameter object, enables the clone and writes the text into
      // it. The original stays hidden as the template.
      GameObject clone = this.parameter.gameObject.GetClone(true);
      clone.Enable();
      clone.GetComponent<Text>().text = desc;
    }
  }
}
