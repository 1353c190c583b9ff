/*
 * Trap view: it cannot be selected, hides by switching its game object off, and has no outline
 * frame. Its death plays an activation animation, waits four seconds, then removes the object, all
 * as steps of one action sequence.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Tactical.View
{
  public class Trap : DynamicObject
  {
    #region Fields

    public Animator _animator;

    #endregion


    #region Public methods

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

    #endregion

    public Vector3 targetOrthoPosition { get; set; }

    public bool IsDropped { get; private set; }

    /// <summary>
    /// Skips the base Awake, so no outline defaults or property block are made; ShowFrame and
    /// HideFrame are empty overrides to match.
    /// </summary>
    protected override void Awake()
    {
      Render = GetComponentInChildren<Renderer>();
      abilities = GetComponent<AbilityManager>();
      cacheInfo = new EntityInfoBuffer();
      _mainMaterial = Render.material;
      Visible = true;
      IsNotSelecteble = true;
    }

    public override SequenceOfAction Death(Vector3 vAttak)
    {
      var result = new SequenceOfAction();
      result.Add(new SequenceOfAction.QAction(() =>
      {
        Activation();
        return SequenceOfAction.ActionStatus.Next;
      }));

      // The delay comes between the trigger and Die, so the animation plays before the object is
      // destroyed.
      result.Add(SequenceOfAction.Delay(4f));

      result.Add(new SequenceOfAction.QAction(() =>
      {
        // The attack direction is ignored; Die gets Vector3.zero.
        Die(Vector3.zero);
        return SequenceOfAction.ActionStatus.Next;
      }));

      return result;
    }

    public void Activation()
    {
      // Needs _animator assigned in the inspector, with an Enable trigger in its controller.
      _animator.SetTrigger("Enable");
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
