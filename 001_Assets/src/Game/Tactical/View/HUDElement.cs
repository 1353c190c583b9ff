/*
 * Base for a small HUD piece made of an optional sprite icon and optional text mesh. Awake moves
 * both onto one named sorting layer and prepares a property block, and the setters skip a missing
 * icon or text. IsVisible toggles the whole game object. The element can ask its owning layout to
 * hide, and it notifies Pool when destroyed.
 */
using UnityEngine;

namespace Game.Tactical.View
{
  public class HUDElement : MonoBehaviour {
        
    protected MaterialPropertyBlock matProperty;
    protected bool _isVisible = true;

    public SpriteRenderer icon;
    public TextMesh Text;
    public Animator animator;
    [HideInInspector]
    public HUDLayout layout;

    protected void Awake()
    {
      matProperty = new MaterialPropertyBlock();
      if (null != Text)
      {
        // Icon and text go to the same named sorting layer, so they draw in that layer's order.
        Text.GetComponent<MeshRenderer>().sortingLayerName = "UI_SetItLastPlease";
      }
      if (null != icon)
      {
        icon.sortingLayerName = "UI_SetItLastPlease";
        // Seeds the block from the icon renderer's current overrides.
        icon.GetPropertyBlock(matProperty);
      }
    }

    public virtual bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        // Returns early on an unchanged value, so SetActive runs only on real changes.
        if (value == _isVisible)
        {
          return;
        }

        _isVisible = value;
        gameObject.SetActive(value);
      }
    }

    public virtual void SetIconColor(Color color)
    {
      if (icon != null)
      {
        icon.color = color;
      }
    }

    public void SetText(string txt)
    {
      if (Text != null)
      {
        Text.text = txt;
      }
    }

    public void SetTextColor(Color color)
    {
      if (Text != null)
      {
        Text.color = color;
      }
    }

    public void SetFontSize(int fontSize)
    {
      if (Text != null)
      {
        Text.fontSize = fontSize;
      }
    }

    public void SetFont(Font font)
    {
      if (Text != null)
      {
        Text.font = font;
      }
    }

    public void SetStyle(FontStyle style)
    {
      if (Text != null)
      {
        Text.fontStyle = style;
      }
    }

    private void OnHideHudElement()
    {
      // Hiding goes through the owning layout; nothing happens when no layout was assigned.
      if (layout != null)
      {
        layout.HideElement();
      }
    }

    private void OnDestroy()
    {
      // Runs when Unity destroys the element and hands its game object to
      // Pool.RemoveRefAndAddNewItem.
      Pool.RemoveRefAndAddNewItem(gameObject);
    }
  }
}
