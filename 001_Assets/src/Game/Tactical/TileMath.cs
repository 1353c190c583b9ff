/*
 * Converts between world positions ("unit") and tile grid coordinates ("ortho"), and holds the
 * small angle, snapping and bit helpers used by the tactical view. Initialize must run first:
 * every conversion multiplies or divides by tileSize and reads the inverse-world flag it sets. In
 * a normal world the grid axes are the negated world axes divided by tileSize. In an inverse
 * world, positions are first mirrored across the map's far corner. PrepareCoords stores the
 * hovered tile and its snapped world position in shared static state for other callers to read.
 */
using Game.Tactical.View;
using UnityEngine;

namespace Game.Tactical
{
    public static class TileMath
    {
        public static Vector3 ortho { get; private set; }
        public static Vector3 unit  { get; private set; }

        public static float tileSize { get; private set; }
        public static bool  IsInverseWorld { get; private set; }
        /// <summary>
        /// Mirror offsets for an inverse world, set only by Initialize when its flag is true; for
        /// example, tileSize 2 and mapWidth 10 give -18.
        /// </summary>
        private static float  WidthUnitSize, HeightUnitSize;

        public static void Initialize(float tileSize, int mapWidth, int mapHeight, bool IsInverseWorld)
        {
            TileMath.tileSize = tileSize;
            Debug.Log("tileSize " + tileSize);
            TileMath.IsInverseWorld = IsInverseWorld;
            if (IsInverseWorld)
            {
                WidthUnitSize = tileSize * (mapWidth - 1) * -1;
                HeightUnitSize = tileSize * (mapHeight - 1) * -1;
            }
        }

        /// <summary>
        /// Mirrors a world position on x and z. Applying it twice returns the input, since -18 -
        /// (-18 - x) = x, so the same call serves both conversion directions.
        /// </summary>
        public static Vector3 InverseUnitPosition(Vector3 v)
        {
            v.x = WidthUnitSize - v.x;
            v.z = HeightUnitSize - v.z;
            return v;
        }

        /// <summary>
        /// Stores the tile under the given world point, then that tile's centre position, so
        /// readers of ortho and unit see one consistent pair.
        /// </summary>
        public static void PrepareCoords(Vector3 mouseUnitCoords)
        {
            ortho = UnitToOrtho(mouseUnitCoords);
            unit = OrthoToUnit(ortho);
        }

        /// <summary>
        /// Flattens a 2D index with x as the major axis; for example, x=2, y=3 and width 10 give
        /// 23.
        /// </summary>
        public static int ToIndex(int x, int y, int width)
        {
            return width * x + y;
        }

        /// <summary>
        /// World forward expressed in the tactical view's local space when a view instance exists;
        /// otherwise plain world forward.
        /// </summary>
        public static Vector3 Forward
        {
            get
            {
                if (TacticalViewInstance.Instance != null)
                {
                    return TacticalViewInstance.Instance.transform.InverseTransformDirection(Vector3.forward);
                }

                return Vector3.forward;
            }
        }

        /// <summary>
        /// Rounds to the nearest tile and negates; for example, tileSize 2 and unit (4,0,-6) give
        /// (-2,0,3), and OrthoToUnit maps that back to (4,0,-6).
        /// </summary>
        public static Vector3 UnitToOrtho(Vector3 unit)
        {
            if (IsInverseWorld)
            {
                unit = InverseUnitPosition(unit);
            }

            return new Vector3
            (
                Mathf.Round(unit.x / tileSize),
                0,
                Mathf.Round(unit.z / tileSize)
            ) * (-1);
        }

        public static Vector3 OrthoToUnit(Vector3 ortho)
        {
            var result = new Vector3(ortho.x * tileSize, 0, ortho.z * tileSize) * -1;

            if (IsInverseWorld)
            {
                result = InverseUnitPosition(result);
            }

            return result;
        }

        public static Vector3 OrthoToUnit(int x, int y)
        {
            var result = new Vector3(x * tileSize, 0, y * tileSize) * -1;

            if (IsInverseWorld)
            {
                result = InverseUnitPosition(result);
            }

            return result;
        }

        public static Vector3 PointToVector3(Evrino.MadDogs.GameParameters.Point point)
        {
            return Vector3Extend.From(new Vector3(), point);
        }

        public static float GetSideAngle(Vector3 startOrthoPos, Vector3 endOrthoPos) { return GetSideAngle(startOrthoPos, endOrthoPos, Forward); }

        public static float GetSideAngle(Vector3 startOrthoPos, Vector3 endOrthoPos, Vector3 forward)
        {
            // Equal positions have no direction, so they return 0 instead of measuring a zero
            // vector.
            if (startOrthoPos == endOrthoPos)
                return 0;
            var direction =
                GetDirection(startOrthoPos, endOrthoPos);
            return SignedAngle(direction, forward);
        }

        /// <summary>
        /// Unsigned angle from 0 to 180, made negative when the cross product points up; for
        /// example, right against forward gives a cross y of -1, so the result stays +90.
        /// </summary>
        public static float SignedAngle(Vector3 vectorA, Vector3 vectorB)
        {
            var angel = Vector3.Angle(vectorA, vectorB);
            if (Vector3.Cross(vectorA, vectorB).y > 0)
            {
                angel = -angel;
            }

            return angel;
        }

        /// <summary>
        /// In a normal world grid axes are negated, so from - to points the world way. After
        /// mirroring, grid coordinates grow with world coordinates, so to - from is used instead.
        /// </summary>
        private static Vector3 GetDirection(Vector3 from, Vector3 to)
        {
            if (IsInverseWorld)
            {
                var dir = to - from;
                return dir.normalized;
            }

            return (from - to).normalized;
        }

        public static Vector3 SnapToTile(Vector3 unit)
        {
            return OrthoToUnit(UnitToOrtho(unit));
        }

        /// <summary>
        /// Rounds to the nearest multiple; for example, 100 with step 45 gives 2 × 45 = 90.
        /// </summary>
        public static float SnapNumber(this float value, float snapValue = 45f)
        {
            return snapValue * Mathf.Round(value / snapValue);
        }

        /// <summary>
        /// The tolerance bound is inclusive.
        /// </summary>
        public static bool Approximately(float a, float b, float tolerance = 0.1f)
        {
            return Mathf.Abs(a - b) <= tolerance;
        }

        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            var newPoint = point - pivot;
            newPoint = Quaternion.Euler(angles) * newPoint;
            point = newPoint + pivot;
            return point;
        }

        /// <summary>
        /// True when any bit of flag is set in source.
        /// </summary>
        public static bool CheckBit(int source, int flag)
        {
            return 0 != (source & flag);
        }
    }
}
