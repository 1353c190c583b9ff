/*
 * A C4 charge view built on the explosive base. It sets itself up without the base's outline
 * state, gives itself a default ability template, and hides by switching its whole game object
 * off. Its death is one queued step that removes it. Ability use goes straight to the ability
 * manager, and the outline frame calls do nothing.
 */
using UnityEngine;

namespace Game.Tactical.View
{
  public class C4Bomb : ExplosiveStuff
  {
    public Vector3 targetOrthoPosition { get; set; }

    public bool IsDropped { get; private set; }

    /// <summary>
    /// Replaces the base Awake without calling it, so no outline defaults or property block are
    /// created; this works only because ShowFrame and HideFrame below are empty. Render.material
    /// gives this instance its own material copy.
    /// </summary>
    protected override void Awake()
    {
      Render = GetComponentInChildren<Renderer>();
      abilities = GetComponent<AbilityManager>();
      cacheInfo = new EntityInfoBuffer();
      _mainMaterial = Render.material;
      Visible = true;
      DefaultAbilityTemplateId = "C4Explosion";
    }

    /// <summary>
    /// The attack vector is ignored; Die always receives Vector3.zero.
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

    public override bool Visible
    {
      get { return _isVisible; }
      set
      {
        // Unlike the base, hiding deactivates the whole object, and the early return stops a
        // repeated set from toggling it again.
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
  }
}
