/*
 * Base view for a grid entity on the tactical map. It keeps a cached copy of the entity's data, an
 * id and team, a grid (ortho) position mirrored into the transform, and an outline frame drawn
 * through a per-renderer property block. Awake must run before the outline methods, because it
 * reads the material's default outline values and creates the block they write to. UpdateData
 * copies incoming data and refreshes the HUD, and Death wraps Die, which removes the object and
 * its shadow objects, in a one-step action sequence.
 */
using UnityEngine;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Game.Tactical.View
{
  /// <summary>
  /// AbilityManager is required because Awake fetches it with GetComponent.
  /// </summary>
  [RequireComponent(typeof(AbilityManager))]
  public class DynamicObject : MonoBehaviour, IDynamicObject
  {
    protected Renderer Render;
    protected Material _mainMaterial;
    protected float _defaultOutlineWidth;
    protected Color _defaultOutlineColor;
    protected MaterialPropertyBlock _block;
    protected bool _isVisible = true;
    public Transform targetAim;

    /// <summary>
    /// Filled by UpdateData; UpdateHUD reads hit point and armor percentages from it.
    /// </summary>
    public virtual EntityInfoBuffer cacheInfo { get; protected set; }

    public virtual TeamId teamId { get; protected set; }

    public virtual int Id { get; protected set; }

    public virtual Vector3 orthoPosition { get; protected set; }

    public virtual bool IsDead { get; protected set; }

    public AbilityManager abilities { get; protected set; }

    public string DefaultAbilityTemplateId { get; set; }

    public HUDLayout HUD { get; set; }

    public virtual Renderer Renderer
    {
      get { return Render; }
    }

    public virtual bool IsEnemy { get; set; }

    public virtual bool IsMoving { get; set; }

    public virtual bool IsInactive { get; set; }

    public virtual bool IsNotSelecteble { get; set; }

    public FastShadowReceiver.LightProjector shadowProjector{ get; set; }

    public FastShadowReceiver.InfinitePlaneShadowReceiver receiver { get; set; }

    protected virtual void Awake()
    {
      Render = GetComponentInChildren<Renderer>();
      abilities = GetComponent<AbilityManager>();
      cacheInfo = new EntityInfoBuffer();
      // sharedMaterial is read, so no per-object copy is made; per-object outline changes go
      // through _block instead.
      _mainMaterial = Render.sharedMaterial;
      // Kept so HideFrame can restore the material's own outline width and color.
      _defaultOutlineWidth = _mainMaterial.GetFloat("_OutlineWidth");
      _defaultOutlineColor = _mainMaterial.GetColor("_OutlineColor");
      Visible = true;
      _block = new MaterialPropertyBlock();
      // Starts the block from the renderer's current overrides, so later SetPropertyBlock calls
      // keep them.
      Render.GetPropertyBlock(_block);
    }

    public virtual bool Visible
    {
      get { return _isVisible; }
      set
      {
        // Only the renderer and HUD are toggled; the game object stays active.
        _isVisible = value;
        Render.enabled = value;
        if (HUD != null)
        {
          HUD.Visible = value;
        }
      }
    }

    /// <summary>
    /// Nothing happens until the sequence runs; Die is called in its single step, which then
    /// reports Next.
    /// </summary>
    public virtual SequenceOfAction Death(Vector3 vAttak)
    {
      var result = new SequenceOfAction();
      result.Add(new SequenceOfAction.QAction(() =>
      {
        Die(vAttak);
        return SequenceOfAction.ActionStatus.Next;
      }));
      return result;
    }

    /// <summary>
    /// Sets IsDead, destroys the optional shadow receiver and projector, then this game object;
    /// Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    public virtual void Die(Vector3 vAttak)
    {
      IsDead = true;
      if (receiver != null)
      {
        Destroy(receiver.gameObject);
      }
      if (shadowProjector != null)
      {
        Destroy(shadowProjector.gameObject);
      }
      Destroy(gameObject);
    }

    public virtual Vector3 GetLocalPosition()
    {
      return transform.localPosition;
    }

    public virtual void SetLocalPosition(Vector3 pos, bool first = false)
    {
      // pos is in local unit space; the grid position is derived from it through TileMath so both
      // stay in step.
      orthoPosition = TileMath.UnitToOrtho(pos);
      transform.localPosition = pos;
    }

    public virtual void SetPositionOrtho(Vector3 ortho, bool first = false)
    {
      orthoPosition = ortho;
      // The reverse direction: the grid position is stored and the local unit position is derived
      // from it.
      var unitPos = TileMath.OrthoToUnit(orthoPosition);
      transform.localPosition = unitPos;
    }

    public virtual void UpdateData(EntityInfo data = null)
    {
      // With null data only the HUD is refreshed from the existing cache; Id comes from data,
      // teamId from the buffer after the copy.
      if (data != null)
      {
        cacheInfo.Copy(data);
        Id = data.Id;
        teamId = cacheInfo.teamId;
      }
      // Needs HUD to be set before this is called.
      UpdateHUD();
    }

    public virtual void ShowFrame(Color color)
    {
      if (_mainMaterial != null)
      {
        // A fixed width while framed; only the color comes from the caller.
        _block.SetFloat("_OutlineWidth", 0.01f);
        _block.SetColor("_OutlineColor", color);
        Render.SetPropertyBlock(_block);
      }
    }

    public virtual void HideFrame()
    {
      if (_mainMaterial != null)
      {
        _block.SetFloat("_OutlineWidth", _defaultOutlineWidth);
        _block.SetColor("_OutlineColor", _defaultOutlineColor);
        Render.SetPropertyBlock(_block);
      }
    }

    protected virtual void UpdateHUD()
    {
      HUD.SetLife(cacheInfo.GetHPPercent());
      HUD.SetDefence(cacheInfo.GetArmorPercent());
    }

    #region IDynamicObject

    public virtual SequenceOfAction UseAbility(EventWrapper e)
    {
      return null;
    }

    public virtual void OnActionComplete()
    {
    }

    public virtual Transform TargetAim
    {
      // Falls back to the object's own transform when no aim point is assigned.
      get { return targetAim == null ? transform : targetAim; }
    }

    /// <summary>
    /// Explicit interface member, so IDynamicObject callers get this component's transform.
    /// </summary>
    Transform IDynamicObject.transform
    {
      get { return transform; }
    }

    #endregion
  }
}
