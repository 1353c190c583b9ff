/*
 * A mine view on the explosive base. It cannot be selected, hides by switching its whole game
 * object off, has no outline frame, and dies in one queued step that removes it.
 */
using UnityEngine;

namespace Game.Tactical.View
{
  public class Mine : ExplosiveStuff
  {
    public bool IsDropped { get; private set; }

    /// <summary>
    /// Does not call the base Awake, so no outline defaults or property block exist; ShowFrame and
    /// HideFrame are empty to match.
    /// </summary>
    protected override void Awake()
    {
      Render = GetComponentInChildren<Renderer>();
      abilities = GetComponent<AbilityManager>();
      cacheInfo = new EntityInfoBuffer();
      _mainMaterial = Render.material;
      Visible = true;
      // Marks the mine as not selectable from the start.
      IsNotSelecteble = true;
    }

    /// <summary>
    /// The attack direction is ignored; Die gets Vector3.zero.
    /// </summary>
    public override SequenceOfAction Death(Vector3 vAttak)
    {
      var result = new SequenceOfAction();
      result.Add(new SequenceOfAction.QAction(() =>
      {
        Die(Vector3.zero);
        return SequenceOfAction.ActionStatus.Next;
      }));
      return result;
    }

    public override bool Visible
    {
      get { return _isVisible; }
      set
      {
        // The early return keeps a repeated set from toggling the game object again.
        if (_isVisible == value)
        {
          return;
        }

        _isVisible = value;
        gameObject.SetActive(value);
        if (HUD != null)
        {
          HUD.Visible = value;
        }
      }
    }

    public override void ShowFrame(Color color)
    {
    }

    public override void HideFrame()
    {
    }

    public override SequenceOfAction UseAbility(EventWrapper e)
    {
      return abilities.Use(e);
    }
  }
}
