using System.Collections.Generic;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
  /// <summary>
  /// ExecuteInEditMode lets Awake run in the editor as well as in play mode.
  /// </summary>
  [RequireComponent(typeof(ChangeOpacity))]
  [RequireComponent(typeof(MeshCollider))]
  [ExecuteInEditMode]
  public class StaticObject : MonoBehaviour
  {
    public bool ShowShield = true;
    protected Renderer _render;
    [HideInInspector]
    public ChangeOpacity opacity;
    protected Vector3 DefaultCenterPosition;
    protected Vector3 deltaCenterPosition;
    protected Transform parentTransform;
    protected GameObject safeIcon;

    public bool IsShowBorder { get; set; }
    /// <summary>
    /// Min position in ortho.
    /// </summary>
    public Vector3 minOrtho { get; private set; }

    /// <summary>
    /// Max position in ortho.
    /// </summary>
    public Vector3 maxOrtho { get; private set; }

    /// <summary>
    /// Covered cells marked capture zone or safe zone; rebuilt by each InitializeZone call.
    /// </summary>
    public HashSet<Point> Zone { get; private set; }    

    protected void Awake()
    {
      _render = GetComponent<Renderer>();
      opacity = GetComponent<ChangeOpacity>();
      gameObject.layer = LayerMask.NameToLayer("World");
    }

    /// <summary>
    /// The body runs once, while parentTransform is null. An object sitting directly under the
    /// tactical view root moves itself rather than that root. The default center is the bounds
    /// center at the parent's height, and delta is the parent's offset from it. Example: parent
    /// (5,0,3), bounds center (6,1,4) gives center (6,0,4) and delta (-1,0,-1).
    /// </summary>
    private void InitParent()
    {
      if (parentTransform == null)
      {
        parentTransform = transform.parent;
        if (parentTransform == TacticalViewInstance.Instance.transform)
        {
          parentTransform = transform;
        }

        DefaultCenterPosition = _render.bounds.center;
        DefaultCenterPosition.y = parentTransform.position.y;
        deltaCenterPosition = parentTransform.position - DefaultCenterPosition;
      }
    }

    private void CreateSafeIcon(Vector3 localPos)
    {
      // The shield prefab is instantiated once and reused on later calls.
      if (safeIcon == null)
      {
        var prefab = TacticalViewInstance.Instance.GetPrefab
          ("Assets/_Prefabs/Tactical/HUD/Sheild.prefab");
        safeIcon = Instantiate(prefab);
      }

      // Each call turns the icon to the camera and places it at localPos taken in the tactical
      // view's space; SetParent keeps that world pose.
      safeIcon.transform.rotation = Camera.main.transform.rotation;
      safeIcon.transform.position = 
        TacticalViewInstance.Instance.transform.TransformPoint(localPos);
      safeIcon.transform.SetParent(transform);
      safeIcon.SetActive(true);
    }

    private bool _isInverseWorld = false;

    public bool IsInverseWorld
    {
      get { return _isInverseWorld; }
      // Setting repositions the parent and rebuilds the zone even when the value is unchanged;
      // InitParent must run first so center and delta exist.
      set
      {
        InitParent();
        _isInverseWorld = value;
        if (_isInverseWorld)
        {
          // Center minus delta mirrors the parent around the bounds center. With the example from
          // InitParent, (6,0,4) minus (-1,0,-1) gives (7,0,5), converted into the tactical view's
          // local space.
          var center = TacticalViewInstance.Instance.transform.InverseTransformPoint
            (DefaultCenterPosition - deltaCenterPosition);
          var maxPoint = _render.bounds.max;
          maxPoint.y = 0;
          var minPoint = _render.bounds.min;
          minPoint.y = 0;

          // The bounds max is turned 180 degrees about the object's position, and its offset from
          // the bounds min is the shift taken off the mirrored center.
          var rotatedMaxPonit = RotatePointAroundPivot(maxPoint, transform.position,
            new Vector3(0, 180, 0));
          var deltaSize = rotatedMaxPonit - minPoint;

          var inverseCenterPosition = TileMath.InverseUnitPosition(center) - deltaSize;

          parentTransform.localPosition = inverseCenterPosition;
        }
        else
        {
          // Restores the original parent position: center plus delta is the parent's world
          // position recorded in InitParent.
          parentTransform.localPosition = 
            TacticalViewInstance.Instance.transform.InverseTransformPoint
            (DefaultCenterPosition + deltaCenterPosition);          
        }

        InitializeZone();
      }
    }

    /// <summary>
    /// Rotates point about pivot by Euler angles in degrees. Example with (0,180,0): point (3,0,1)
    /// and pivot (1,0,0) give (-1,0,-1).
    /// </summary>
    private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
      var dir = point - pivot;
      dir = Quaternion.Euler(angles) * dir;
      point = dir + pivot;

      return point;
    }

    public void InitializeZone()
    {
      // The bounds corners are moved into the tactical view's local space before they become grid
      // coordinates.
      var max = TacticalViewInstance.Instance.transform.InverseTransformPoint(_render.bounds.max);
      var min = TacticalViewInstance.Instance.transform.InverseTransformPoint(_render.bounds.min);
      maxOrtho = TileMath.UnitToOrtho(max);
      minOrtho = TileMath.UnitToOrtho(min);

      Zone = new HashSet<Point>();
      var safeZones = new HashSet<Point>();
      // Which corner has the smaller grid coordinates depends on TileMath.IsInverseWorld, so the
      // loops run from min to max here and from max to min below; in the wrong order a loop would
      // run zero times. Ortho x feeds the Point's y, and ortho z its x.
      if (TileMath.IsInverseWorld)
      {
        for (int y = Mathf.FloorToInt(minOrtho.x); y <= Mathf.FloorToInt(maxOrtho.x); y++)
        {
          for (int x = Mathf.FloorToInt(minOrtho.z); x <= Mathf.FloorToInt(maxOrtho.z); x++)
          {
            Point point = new Point(x, y);
            var state = TacticalViewInstance.Instance.GetCellState(point);
            if (state == CellState.CaptureZone || state == CellState.SafeZone)
            {
              Zone.Add(point);
              if (state == CellState.CaptureZone)
              {
                // Capture-zone cells gathered here decide only whether the shield appears.
                safeZones.Add(point);
              }
            }
          }
        }
      }
      else
      {
        for (int y = Mathf.FloorToInt(maxOrtho.x); y <= Mathf.FloorToInt(minOrtho.x); y++)
        {
          for (int x = Mathf.FloorToInt(maxOrtho.z); x <= Mathf.FloorToInt(minOrtho.z); x++)
          {
            Point point = new Point(x, y);
            var state = TacticalViewInstance.Instance.GetCellState(point);
            if (state == CellState.CaptureZone || state == CellState.SafeZone)
            {
              Zone.Add(point);
              if (state == CellState.CaptureZone)
              {
                safeZones.Add(point);
              }
            }
          }
        }
      }

      // The shield shows only when some capture-zone cell is covered and ShowShield is on;
      // otherwise an existing icon is removed.
      if (safeZones.Count > 0 && ShowShield)
      {
        var dist = max - min;
        // dist.normalized times dist.magnitude equals dist, so this is the midpoint of min and
        // max, with its height capped at 2. Example: min (0,0,0), max (2,6,4) gives (1,3,2), then
        // (1,2,2).
        var localPos = dist.normalized * dist.magnitude * .5f + min;
        var height = localPos.y > 2 ? 2 : localPos.y;
        localPos.y = height;
        CreateSafeIcon(localPos);
      }
      else if (safeIcon != null)
      {
        // DestroyImmediate also works in edit mode, where Destroy is not allowed.
        DestroyImmediate(safeIcon);
        safeIcon = null;
      }
    }

    public Vector3 GetLocalPosition()
    {
      // InitParent runs first, so the parent is known even if IsInverseWorld was never set.
      InitParent();
      return parentTransform.localPosition;
    }
  }
}
