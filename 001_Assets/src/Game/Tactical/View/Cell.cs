/*
 * Builds a flat square outline mesh in the XZ plane from four border strips (top, bottom, left,
 * right), each a quad of four vertices and two triangles, for 16 vertices in all. Awake creates
 * the mesh and fills the inherited vertex and colour lists. The setters then edit those lists in
 * place by fixed index ranges 0-3, 4-7, 8-11 and 12-15 and re-upload them to the same mesh.
 * TileBorder flags choose which strips a call touches, so colour, alpha, dash texture and width
 * can differ per edge, provided Awake has run first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Tactical.View
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class Cell : Tile3D
    {
        /// <summary>
        /// The strip width is read only when Awake builds the mesh; changing it later needs
        /// SetBorderWidth.
        /// </summary>
        public float borderWidth = 0.1f;                     

        /// <summary>
        /// The UVs are kept per vertex so SetBorderDash can rewrite single strips and re-upload the
        /// list.
        /// </summary>
        private List<Vector2> _uv;

        private void Awake()
        {
            // The mesh and the colour list are built before SetColor runs with the inherited
            // color.
            render = GetComponent<Renderer>();
            GetComponent<MeshFilter>().mesh = CreateMesh();            
            SetColor(color);
        }        
        
        /// <summary>
        /// U runs along each strip and V runs across it, over half the texture height; isDashed
        /// moves V into the upper half (0.5-1 instead of 0-0.5). Top and left put the outer edge at
        /// the high V, while bottom and right put it at the low V.
        /// </summary>
        private List<Vector2> GetUV(bool isDashed = false)
        {
            float x = isDashed ? 0.5f : 0f;

            var uv = new List<Vector2>();

            //TOP
            uv.Add(new Vector2(1f, 0.5f + x));
            uv.Add(new Vector2(1f, x));
            uv.Add(new Vector2(0f, 0.5f + x));
            uv.Add(new Vector2(0f, x));

            uv.Add(new Vector2(1f, 0.5f + x));
            uv.Add(new Vector2(1f, x));
            uv.Add(new Vector2(0f, 0.5f + x));
            uv.Add(new Vector2(0f, x));

            //LEFT
            uv.Add(new Vector2(1f, x));
            uv.Add(new Vector2(0f, x));
            uv.Add(new Vector2(1f, 0.5f + x));
            uv.Add(new Vector2(0f, 0.5f + x));

            uv.Add(new Vector2(1f, x));
            uv.Add(new Vector2(0f, x));
            uv.Add(new Vector2(1f, 0.5f + x));
            uv.Add(new Vector2(0f, 0.5f + x));

            return uv;
        }

        protected Mesh CreateMesh()
        {
            mesh = new Mesh();
            _vertices = CreateVertexes(size * .5f, borderWidth);
            // Each quad uses the pattern n, n+1, n+2, n+2, n+1, n+3 to form its two triangles in
            // submesh 0.
            int[] triangle = new int[24]   {
                                            0, 1, 2, 2, 1, 3, 
                                            4, 5, 6, 6, 5, 7,
                                            8, 9, 10, 10, 9, 11,
                                            12, 13, 14, 14, 13, 15
                                        };
           
           // The default colours are transparent black (all components 0), so nothing shows until
           // a colour is set.
           _colors = new List<Color>();
            for (int i = 0; i < _vertices.Count; i++)
            {
                _colors.Add(new Color());
            }

            _uv = GetUV(false);

            mesh.SetVertices(_vertices);
            mesh.SetUVs(0, _uv);
            mesh.SetTriangles(triangle, 0);
            mesh.SetColors(_colors);
            
            return mesh;           
        }

        /// <summary>
        /// s is half the tile size and b is the strip width, and each strip lies inside the square
        /// along one edge. For example, with s=0.5 and b=0.1 the top strip spans z 0.4 to 0.5
        /// across the full x range, and the left strip spans x -0.5 to -0.4 across the full z
        /// range, so each corner is covered by two strips.
        /// </summary>
        private List<Vector3> CreateVertexes(float s, float b)
        {
            List<Vector3> vertex = new List<Vector3>();

            //TOP FACE
            vertex.Add(new Vector3(s, 0, s));
            vertex.Add(new Vector3(s, 0, s - b));
            vertex.Add(new Vector3(-s, 0, s));
            vertex.Add(new Vector3(-s, 0, s - b));

            vertex.Add(new Vector3(s, 0, -s + b));
            vertex.Add(new Vector3(s, 0, -s));
            vertex.Add(new Vector3(-s, 0, -s + b));
            vertex.Add(new Vector3(-s, 0, -s));

            vertex.Add(new Vector3(-s + b, 0, s));
            vertex.Add(new Vector3(-s + b, 0, -s));
            vertex.Add(new Vector3(-s, 0, s));
            vertex.Add(new Vector3(-s, 0, -s));

            vertex.Add(new Vector3(s, 0, s));
            vertex.Add(new Vector3(s, 0, -s));
            vertex.Add(new Vector3(s - b, 0, s));
            vertex.Add(new Vector3(s - b, 0, -s));

            return vertex;
        }                    

        /// <summary>
        /// With All it delegates to the inherited SetColor; otherwise each flagged strip gets the
        /// colour on its four vertices, and flags may be combined.
        /// </summary>
        public void SetBorderColor(Color color, TileBorder border = TileBorder.All)
        {
            if (border == TileBorder.All)
            {
                SetColor(color);
            }
            else
            {
                if ((border & TileBorder.Top) != 0)               
                {
                    _colors[1] = _colors[2] = _colors[3] =_colors[0] = color;
                }
                if ((border & TileBorder.Bottom) != 0)
                {
                    _colors[5] = _colors[6] = _colors[7] = _colors[4] = color;
                }
                if ((border & TileBorder.Left) != 0)
                {
                    _colors[9] = _colors[10] = _colors[11] = _colors[8] = color;
                }
                if ((border & TileBorder.Right) != 0)
                {
                    _colors[13] = _colors[14] = _colors[15] = _colors[12] = color;
                }
            }

            mesh.SetColors(_colors);
        }

        /// <summary>
        /// Checks the flags in the order Top, Bottom, Left, Right and returns the first vertex
        /// colour of the first match, so combined flags report only one strip. With no flag set it
        /// returns the inherited color.
        /// </summary>
        public Color GetBorderColor(TileBorder border)
        {
            if ((border & TileBorder.Top) != 0)
            {
               return _colors[0];
            }
            if ((border & TileBorder.Bottom) != 0)
            {
               return _colors[4];
            }
            if ((border & TileBorder.Left) != 0)
            {
               return _colors[8];
            }
            if ((border & TileBorder.Right) != 0)
            {
               return _colors[12];
            }

            return color;
        }

        /// <summary>
        /// Solid gives outer V 0.5 and inner V 0, which matches GetUV(false). Dashed gives outer V
        /// 0.98 (0.5+0.48) and inner V 0.68 (0.48+0.2), a band in the upper half of the texture.
        /// </summary>
        public void SetBorderDash(bool isDashed, TileBorder border = TileBorder.All)
        {
            float y1 = 0.5f;
            float y2 = isDashed ? 0.48f : 0f;
            float y3 = isDashed ? 0.2f : 0f;

            if ((border & TileBorder.Top) != 0)
            {
                _uv[0] = new Vector2(1f, y1 + y2);
                _uv[1] = new Vector2(1f,  y2 + y3);
                _uv[2] = new Vector2(0f, y1 + y2);
                _uv[3] = new Vector2(0f,  y2 + y3);
            }
            if ((border & TileBorder.Bottom) != 0)
            {
                _uv[4] = new Vector2(1f, y1 + y2);
                _uv[5] = new Vector2(1f,  y2 + y3);
                _uv[6] = new Vector2(0f, y1 + y2);
                _uv[7] = new Vector2(0f,  y2 + y3);
            }
            if ((border & TileBorder.Left) != 0)
            {
                _uv[8] = new Vector2(1f,  y2 + y3);
                _uv[9] = new Vector2(0f,  y2 + y3);
                _uv[10] = new Vector2(1f, y1 + y2);
                _uv[11] = new Vector2(0f, y1 + y2);
            }
            if ((border & TileBorder.Right) != 0)
            {
                _uv[12] = new Vector2(1f, y2 + y3);
                _uv[13] = new Vector2(0f, y2 + y3);
                _uv[14] = new Vector2(1f, y1 + y2);
                _uv[15] = new Vector2(0f, y1 + y2);
            }

            mesh.SetUVs(0, _uv);
        }

        public void SetBorderWidth(float borderWidth, TileBorder border = TileBorder.All, bool useOffset = false)
        {
            _SetBorderWidth(borderWidth, border, useOffset);    
        }

        /// <summary>
        /// Takes the colour of the first matching strip, sets its alpha to 1 or 0 and writes it to
        /// every flagged strip, so with several flags they all take that strip's RGB.
        /// </summary>
        public void SetBorderVisible(bool visible, TileBorder border = TileBorder.All)
        {
            Color c = GetBorderColor(border);
            c.a = visible ? 1f : 0f;
            SetBorderColor(c, border);
        }

        /// <summary>
        /// Rebuilds the flagged strips at the current size, and useOffset pushes the outer edge out
        /// by a quarter of the width. For example, size 1 and width 0.2 with the offset give
        /// s=0.55, so the top strip spans z 0.35 to 0.55.
        /// </summary>
        protected void _SetBorderWidth(float borderWidth, TileBorder border = TileBorder.All, bool useOffset = false)
        {
            float s = size * .5f;
            if (useOffset)
            {
                s += borderWidth * .25f;               
            }

            if ((border & TileBorder.Top) != 0)
            {
                //TOP FACE
                _vertices[0] = new Vector3(s, 0, s);
                _vertices[1] = new Vector3(s, 0, s - borderWidth);
                _vertices[2] = new Vector3(-s, 0, s);
                _vertices[3] = new Vector3(-s, 0, s - borderWidth);
            }

            if ((border & TileBorder.Bottom) != 0)
            {
                _vertices[4] = new Vector3(s, 0, -s + borderWidth);
                _vertices[5] = new Vector3(s, 0, -s);
                _vertices[6] = new Vector3(-s, 0, -s + borderWidth);
                _vertices[7] = new Vector3(-s, 0, -s);
            }

            if ((border & TileBorder.Left) != 0)
            {
                _vertices[8] = new Vector3(-s + borderWidth, 0, s);
                _vertices[9] = new Vector3(-s + borderWidth, 0, -s);
                _vertices[10] = new Vector3(-s, 0, s);
                _vertices[11] = new Vector3(-s, 0, -s);
            }
            if ((border & TileBorder.Right) != 0)
            {
                _vertices[12] = new Vector3(s, 0, s);
                _vertices[13] = new Vector3(s, 0, -s);
                _vertices[14] = new Vector3(s - borderWidth, 0, s);
                _vertices[15] = new Vector3(s - borderWidth, 0, -s);
            }

            mesh.SetVertices(_vertices);
        }        
    }
}
