/*
 * Holds per-cell tile data for the grid view. VisualGridData places one tile by grid index and
 * ortho position, and it keeps the tile type, a UV shift, a direction, an enemy flag and a
 * CellBorders that gives each of the four sides its own tile type. CellBorders can merge two
 * border sets side by side with the | operator. BorderVertex groups BVertex entries under one
 * TileBorder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evrino.MadDogs.GameParameters;

namespace Game.Tactical.View
{
	/// <summary>
	/// This is a value type, but borders is a class reference. Copies of one VisualGridData
	/// therefore share the same CellBorders object, and a change to its sides shows in every copy.
	/// </summary>
	public struct VisualGridData  {
		public int i;
		public int j;
		public int type;
		public Vector2 phaseShiftUV;
		public Vector3 dir;
		public bool isEnemyGrid;
		public Vector3 orthoPosition;
		public CellBorders borders;

		/// <summary>
		/// The indices map to the ortho position (i, 0, j), so (3, 5) gives (3, 0, 5). All four
		/// borders get the cell's tile type.
		/// </summary>
		public VisualGridData (int inxI, int inxJ, VisualTileType tileType) {
			i = inxI;
			j = inxJ;
			orthoPosition = new Vector3(i,0 ,j);
			type = (int)tileType;

			phaseShiftUV = new Vector2 ();
			dir = new Vector3();
			isEnemyGrid = false;
			borders = new CellBorders(tileType);
		}

		/// <summary>
		/// The indices are x and z cast to int, which truncates toward zero: (2.7, 0, -0.5) gives i
		/// = 2 and j = 0. orthoPosition keeps the unrounded vector.
		/// </summary>
		public VisualGridData (Vector3 ortho, VisualTileType tileType) {
			i = (int)ortho.x;
			j = (int)ortho.z;
			orthoPosition = ortho;
			type = (int)tileType;

			phaseShiftUV = new Vector2 ();
			dir = new Vector3();
			isEnemyGrid = false;
			borders = new CellBorders(tileType);
		}

		/// <summary>
		/// The borders object is stored as given, not copied. The UV shift and direction default to
		/// zero vectors.
		/// </summary>
		public VisualGridData (int inxI, int inxJ, VisualTileType tileType, CellBorders borders, Vector2 phaseShiftUV = new Vector2 (), Vector3 dir = new Vector3 (), bool isEnemyGrid = false) {
			i = inxI;
			j = inxJ;
			orthoPosition = new Vector3(i,0 ,j);
			type = (int)tileType;

			this.phaseShiftUV = phaseShiftUV;
			this.dir = dir;
			this.isEnemyGrid = isEnemyGrid;
			this.borders = borders;
		}

		public VisualGridData (Vector3 ortho ,VisualTileType tileType , CellBorders farBorder , Vector2 phaseShiftUV = new Vector2 (), Vector3 dir = new Vector3(),  bool isEnemyGrid = false) {
			i = (int)ortho.x;
			j = (int)ortho.z;
			orthoPosition = ortho;
			type = (int)tileType;
			borders = farBorder;

			this.phaseShiftUV = phaseShiftUV;
			this.dir = dir;
			this.isEnemyGrid = isEnemyGrid;
		}
    }

    public class BorderVertex {
        public List<BVertex> vertexes;
        public TileBorder border;

        public BorderVertex (TileBorder b) {
            vertexes = new List<BVertex> ();
            border = b;
        }

        public void AddVectex (TileCorner c , int i , Side s) {
            vertexes.Add (new BVertex(c, i, s)); 
        }
    }

    public class BVertex {
        public int index;
        public TileCorner corner;
        public Side side;
        public BVertex (TileCorner c , int i , Side s) {
            corner = c;
            index = i; 
            side = s;
        }
    }

    public class CellBorders : IEnumerable, IEnumerable<Border> {
        public Border Top = new Border() { side = TileBorder.Top };
        public Border Bottom = new Border() { side = TileBorder.Bottom };
        public Border Left = new Border() { side = TileBorder.Left };
        public Border Right = new Border() { side = TileBorder.Right };

        /// <summary>
        /// Each side starts with the given tile type, or Unused when none is given. The side of
        /// each Border is set by its field initializer.
        /// </summary>
        public CellBorders (VisualTileType defaultType = VisualTileType.Unused) {
            Top.type = Bottom.type = Right.type = Left.type = defaultType;
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Yields the sides as Top, Bottom, Left, Right; the non-generic enumerator above returns
        /// the same sequence.
        /// </summary>
        public IEnumerator<Border> GetEnumerator() {
            yield return Top;
            yield return Bottom;
            yield return Left;
            yield return Right;
        }

        ////логическое сложение типов
        public static CellBorders operator |(CellBorders c1, CellBorders c2) {
            // Builds a new set and leaves c1 and c2 unchanged. A null operand throws
            // NullReferenceException.
            var result = new CellBorders (VisualTileType.Unused);
            result.Top.type = c1.Top.type | c2.Top.type;
            result.Bottom.type = c1.Bottom.type | c2.Bottom.type;
            result.Right.type = c1.Right.type | c2.Right.type;
            result.Left.type = c1.Left.type | c2.Left.type ;

            return result;
    }
    }
}
