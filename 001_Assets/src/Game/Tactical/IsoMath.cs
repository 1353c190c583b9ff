/*
 * Converts between three coordinate forms on a tilted tile grid: world positions (unit), skewed
 * axes scaled by the tile step (iso), and whole cell indices (ortho). Initialize must run first,
 * because it fills the shared cosine, sine and step that every conversion reads, and these are
 * zero until then. PrepareCoords passes one mouse position through UnitToIso, IsoToOrtho and
 * OrthoToUnit and stores each stage in the static properties, so unit ends up as the centre of the
 * hovered cell.
 */
using UnityEngine;

namespace Game.Tactical
{
    public static class IsoMath
    {
        public static Vector3 ortho { get; private set; }

        public static Vector3 iso { get; private set; }

        public static Vector3 unit { get; private set; }

        public static float tileSize { get; private set; }

        public static float tileDiagonalWidth { get; private set; }
        public static float tileDiagonalHeight { get; private set; }

        public static float mapWidth { get; private set; }
        public static float mapHeight { get; private set; }

        /// <summary>
        /// Returns the sign as -1, 1 or 0; NaN fails both comparisons and yields 0.
        /// </summary>
        public static float SingOrZero(float number)
        {
            if (number < 0f) return -1;
            if (number > 0f) return 1;
            return 0;
        }

        private static float dd;
        private static float COS;
        private static float SIN;
        private static float dw;

        public static float angleRad;

        /// <summary>
        /// The angle comes from the ratio of the diagonals. For example, diagonals 2 and 1 give
        /// atan(0.5) ≈ 0.464 rad, tileSize 1, dd 0.125 and step dw 1.125.
        /// </summary>
        public static void Initialize(float diagonalWidth, float diagonalHeight, float mwidth, float mheight) 
        {
            tileDiagonalWidth = diagonalWidth;
            tileDiagonalHeight = diagonalHeight;
            mapWidth = mwidth;
            mapHeight = mheight;

            angleRad = Mathf.Atan(diagonalHeight / diagonalWidth);

            tileSize = diagonalWidth * 0.5f;

            dd = diagonalHeight / 2f / 4f;
            COS = Mathf.Cos(angleRad);
            SIN = Mathf.Sin(angleRad);
            dw = tileSize + dd;
        }

        public static Vector2 CalcIsoDiagonalSize(float tileWidth, float tileHeight, float anglePerspective)
        {
            float w = Mathf.Sqrt(tileWidth * tileWidth + tileHeight * tileHeight);
            float tileDiagonalAngle = anglePerspective * Mathf.Deg2Rad;
            float h = Mathf.Sin(tileDiagonalAngle) * w;

            return new Vector2(w, h);
        }

        public static void PrepareCoords(Vector3 mouseUnitCoords)
        {
            iso = UnitToIso(mouseUnitCoords);
            ortho = IsoToOrtho(iso);
            unit = OrthoToUnit(ortho);
        }

        public static Vector3 UnitToIso(Vector3 coord)
        {
            //x && z isPoint;
            return new Vector3
            {
                x = coord.x / (2 * COS) - coord.z / (2 * SIN),
                z = -(coord.x / (2 * COS)) - coord.z / (2 * SIN),
            };
        }

        /// <summary>
        /// Inverts UnitToIso for cell indices times dw: x-z undoes the cosine term and x+z undoes
        /// the sine term.
        /// </summary>
        public static Vector3 OrthoToUnit(Vector3 coord)
        {
            return new Vector3
            {
                z = -SIN * (coord.x + coord.z),
                x = (coord.x - coord.z) * COS,
            } * dw;
        }

        /// <summary>
        /// Divides by dw and rounds to the nearest cell; an exact .5 goes to the even integer under
        /// Mathf.Round.
        /// </summary>
        public static Vector3 IsoToOrtho(Vector3 coord)
        {
            return new Vector3
            {
                x = Mathf.Round(coord.x / dw),
                z = Mathf.Round(coord.z / dw)
            };
        }

        public static Vector3 UnitToOrtho(Vector3 coord)
        {
            return IsoToOrtho(UnitToIso(coord));
        }
    }
}
