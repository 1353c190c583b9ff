/*
 * Drives a unit's floating HUD, which has life and defence bars, a buff icon, a text label, a
 * selection arrow and one slot under the icon holder that shows a single element at a time. Status
 * icons (reload, overwatch, warning, sight, caution) go into a newest-first list, and only its
 * head is shown. Floating values queued by AddFloatValue take the slot ahead of the icons, one at
 * a time, until HideElement removes each. When both lists are empty, the arrow reappears if
 * ShowSelectionArrow asked for it. Awake creates the arrow and records the holder position, so it
 * must run before the other calls.
 */
#pragma warning disable 0618
namespace Game.Tactical.View
{
	using System.Collections.Generic;
	using System.Linq;
	using Assets.Scripts.Game.UI.Helpers;
	using Evrino.MadDogs.GameParameters;
	using UnityEngine;

	public class HUDLayout : MonoBehaviour
	{
		/// <summary>
		/// Status icons, newest first. Index 0 is the one allowed on screen; the others stay hidden
		/// until the ones above them are removed.
		/// </summary>
		private readonly List<HUDElement> _currentIcon = new List<HUDElement>();
		/// <summary>
		/// Pending floating elements. Index 0 is the one on display, and while the list is
		/// non-empty it covers the status icons and the arrow.
		/// </summary>
		private readonly List<HUDElement> queueOfElements = new List<HUDElement>();

		public HUDProgressElement life;
		public HUDProgressElement defence;
		public HUDBuffs buff;
		public Transform iconHolder;
		public HUDElement textInfo;

		[HideInInspector]
		public HUDReloadIcon	ReloadIcon;

		[HideInInspector]
		public HUDElement		OverwatchIcon;

		[HideInInspector]
		public HUDElement		WarningIcon;

		[HideInInspector]
		public HUDSightIcon SightIcon;

		[HideInInspector]
		public HUDElement		CautionIcon;

		[HideInInspector]
		public HUDElement		ExplosionIcon;

		[HideInInspector]
		public float height;
		private HUDSelectionArrow arrow;
		/// <summary>
		/// Holder position as placed in the scene. ShiftHolder offsets from it and
		/// HideSelectionArrow returns to it.
		/// </summary>
		private Vector3 defPosIconHolder;
		/// <summary>
		/// Records that the arrow was requested. It stays true while an icon hides the arrow, so
		/// ShowCurrentIcon can bring the arrow back.
		/// </summary>
		private bool isShowArrow;
		private bool _isVisible = true;

		private void Awake()
		{
			this.buff.IsVisible = false;
			this.defPosIconHolder = this.iconHolder.localPosition;
			// The arrow is cloned from the hud manager's prefab, so TacticalViewInstance must be
			// ready before this component wakes.
			this.arrow = (Instantiate(TacticalViewInstance.Instance.hudManager.selectionArrow_prefab.gameObject, base.transform) as GameObject).GetComponent<HUDSelectionArrow>();
			this.arrow.transform.parent = base.transform;
			this.arrow.transform.localPosition = new Vector3(0f, 0.2f, 0f);
			this.arrow.transform.localRotation = Quaternion.identity;
			this.arrow.IsVisible = false;
		}

		public bool Visible
		{
			set
			{
				// _isVisible starts true, so a first assignment of true does not call SetActive.
				if (value != this._isVisible)
				{
					this._isVisible = value;
					this.gameObject.SetActive(value);
				}
			}
		}

		public void SetLife(float prc)
		{
			this.life.SetProgress(prc);
		}

		public void SetDefence(float prc)
		{
			// A value of 0 or below hides the bar, and 0.3 shows it.
			this.defence.IsVisible = (prc > 0f);
			this.defence.SetProgress(prc);
		}

		public void ReloadIconVisible(bool isVisible)
		{
			if (this.ReloadIcon != null)
			{
				if (isVisible)
				{
					// Hides the arrow and the previous head before this icon goes to the front.
					this.HideCurrentIcon();
					// An already activated reload icon is not listed, so it will not be restored
					// when a newer icon is removed.
					if (!this.ReloadIcon.isActivated && !this._currentIcon.Contains(this.ReloadIcon))
					{
						this._currentIcon.Insert(0, this.ReloadIcon);
					}
				}
				else
				{
					this._currentIcon.Remove(this.ReloadIcon);
					// Shows the next queued element if any, otherwise the new head icon or the
					// arrow.
					this.ShowNextElement();
				}
				this.ReloadIcon.IsVisible = isVisible;
				// Runs after the visibility change because the arrow may have just been hidden.
				this.ShiftHolder();
			}
		}

		public void OverwatchIconVisible(bool isVisible)
		{
			if (this.OverwatchIcon != null)
			{
				if (isVisible)
				{
					this.HideCurrentIcon();
					if (!this._currentIcon.Contains(this.OverwatchIcon))
					{
						this._currentIcon.Insert(0, this.OverwatchIcon);
					}
				}
				else
				{
					this._currentIcon.Remove(this.OverwatchIcon);
					this.ShowNextElement();
				}
				this.OverwatchIcon.IsVisible = isVisible;
				this.ShiftHolder();
			}
		}

		public void WarningIconVisible(bool isVisible)
		{
			if (this.WarningIcon != null)
			{
				if (isVisible)
				{
					this.HideCurrentIcon();
					if (!this._currentIcon.Contains(this.WarningIcon))
					{
						this._currentIcon.Insert(0, this.WarningIcon);
					}
				}
				else
				{
					this._currentIcon.Remove(this.WarningIcon);
					this.ShowNextElement();
				}
				this.WarningIcon.IsVisible = isVisible;
				this.ShiftHolder();
			}
		}

		public void SightIconVisible(bool isVisible, HUDSightIcon.SightIconType type = HUDSightIcon.SightIconType.Default)
		{
			if (this.SightIcon != null)
			{
				if (isVisible)
				{
					this.HideCurrentIcon();
				    if (!this._currentIcon.Contains(this.SightIcon))
				    {
				        this._currentIcon.Insert(0, this.SightIcon);
				    }
				}
				else
				{
				    this._currentIcon.Remove(this.SightIcon);
					this.ShowNextElement();
				}
                // The type is applied when hiding as well as when showing.
                this.SightIcon.SetIconType(type);
                this.SightIcon.IsVisible = isVisible;
				this.ShiftHolder();
			}
		}

		public void CautionIconVisible(bool isVisible)
		{
			if (this.CautionIcon != null)
			{
				if (isVisible)
				{
					this.HideCurrentIcon();
					if (!this._currentIcon.Contains(this.CautionIcon))
					{
						this._currentIcon.Insert(0, this.CautionIcon);
					}
				}
				else
				{
					this._currentIcon.Remove(this.CautionIcon);
					this.ShowNextElement();
				}
				this.CautionIcon.IsVisible = isVisible;
				this.ShiftHolder();
			}
		}

		public void ExplosionIconVisible(bool isVisible)
		{
			if (this.ExplosionIcon != null)
			{
				// The explosion icon stays out of the icon list and does not compete for the slot.
				this.ExplosionIcon.IsVisible = isVisible;
			}
		}

		public void ShowEffects(EffectsState state)
		{
		}

		public void LifeBarVisible(bool isVisible)
		{
			this.life.IsVisible = isVisible;
		}

		public void DefenceBarVisible(bool isVisible)
		{
			this.defence.IsVisible = isVisible;
		}

		public void AddFloatValue(HUDElement element)
		{
			if (element == null) return;

			element.transform.parent = this.iconHolder;
			element.transform.localPosition = Vector3.zero;
			element.transform.localRotation = Quaternion.identity;

			// Gives the element a reference back to this layout.
			element.layout = this;

			this.queueOfElements.Add(element);

			// Only the first element starts the display; later ones wait until HideElement
			// advances the queue.
			if (this.queueOfElements.Count == 1)
			{
				this.ShowNextElement();
			}
		}

	    private void HideCurrentIcon()
		{
			if (this.arrow != null)
			{
				this.arrow.IsVisible = false;
			}
		    if (this._currentIcon.Count > 0)
		    {
		        // Only the head needs hiding, because each older icon was hidden when a newer one
		        // was inserted.
		        this._currentIcon.ElementAt(0).IsVisible = false;
		    }
	    }

		public void ShowCurrentIcon()
		{
		    if (this._currentIcon.Count > 0)
		    {
		        this._currentIcon.ElementAt(0).IsVisible = true;
		    }
            else if (this.arrow != null && this.isShowArrow)
		    {
		        this.arrow.IsVisible = true;
		    }
		}

		/// <summary>
		/// Depth-first, so every descendant gets the layer, not only direct children.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, int layer)
		{
			foreach (Transform child in trans)
			{
				child.gameObject.layer = layer;
				ChangeLayersRecursively(child, layer);
			}
		}

		public void ChangeLayersRecursively(int layer)
		{
			base.transform.gameObject.layer = layer;

			foreach (Transform child in base.transform)
			{
				child.gameObject.layer = layer;
				ChangeLayersRecursively(child, layer);
			}
		}

		public void HideElement()
		{
			if (this.queueOfElements.Count > 0)
			{
				// The head element is handed to the pool. On an empty queue this call only
				// refreshes the slot.
				Pool.RestoreOrDestroyItem(this.queueOfElements[0].gameObject, false);
				this.queueOfElements.RemoveAt(0);
			}

			this.ShowNextElement();
		}

		public void ShowNextElement()
		{
			if (this.queueOfElements.Count > 0)
			{
				this.HideCurrentIcon();
				// Runs after the arrow is hidden, so the holder returns to its default position
				// for the floating element.
				this.ShiftHolder();

				this.queueOfElements[0].IsVisible = true;
			}
			else
			{
				this.ShowCurrentIcon();
			}
		}

		public void AddBuffs(EffectStatus effectStatus)
		{
			// If there is no entry for this status or the entry has no sprite, the buff is hidden.
			// Each call replaces the single buff icon.
			var sprite = TacticalViewInstance.Instance.hudManager.statusIcons.FirstOrDefault(x => effectStatus == x.type);

			if(sprite == null || sprite.Icon == null)
			{
				this.buff.IsVisible = false;
				return;
			}

			this.buff.IsVisible = true;
			this.buff.icon.sprite = sprite.Icon;
		}

		public void ShowTextInfo(string txt)
		{
			this.textInfo.IsVisible = true;
			this.textInfo.SetText(txt);
		}

		public void HideTextInfo()
		{
			this.textInfo.IsVisible = false;
		}

		private void ShiftHolder()
		{
			if (arrow != null && arrow.IsVisible)
			{
				// Moves the holder 0.35 along local x so it clears the visible arrow.
				this.iconHolder.localPosition = this.defPosIconHolder + new Vector3(0.35f, 0f, 0f);
			}
			else
			{
				this.iconHolder.localPosition = this.defPosIconHolder;
			}
		}

		public void ShowSelectionArrow(Color color)
		{
			// Repeated calls are ignored while the arrow is requested, so a new colour takes
			// effect only after HideSelectionArrow.
			if (this.isShowArrow) return;
			this.arrow.IsVisible = true;
			this.arrow.SetIconColor(color);
			this.isShowArrow = true;
		}

		public void HideSelectionArrow()
		{
			if (!this.isShowArrow) return;
			this.isShowArrow = false;
			this.arrow.IsVisible = false;
			this.iconHolder.localPosition = this.defPosIconHolder;
		}
	}
}
