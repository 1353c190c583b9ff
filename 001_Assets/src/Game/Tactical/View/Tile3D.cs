/*
 * Builds a flat square mesh for one grid tile and controls its look through vertex colours and a
 * material property block. Awake creates the mesh and applies the serialized colour. SetOptions,
 * SetOffset, AddOffset and SetTextureOffset only change the stored options, and UpdateMaterial
 * pushes those options into the renderer's property block. ExecuteInEditMode makes Awake run in
 * the editor as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Game.Tactical.View
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    [Serializable]
    public class Tile3D : MonoBehaviour
    {
        public Mesh mesh { get; protected set; }
        public Renderer render { get; protected set; }

        protected List<Vector3> _vertices;
        protected List<Color> _colors;

        public MeshFilter meshFilter { get; protected set; }


        public float size = 1f;
        protected bool _isVisible;
        public Color color;
        public MaterialPropertyBlock propertyBlock;

        /// <summary>
        /// The tile's own options instance, filled field by field by SetOptions; isAnimate is not
        /// among the copied fields and changes only through IsAnimate.
        /// </summary>
        protected GridMaterialOptions options = new GridMaterialOptions();

        void Awake()
        {
            render = GetComponent<Renderer>();
            propertyBlock = new MaterialPropertyBlock();
            render.GetPropertyBlock(propertyBlock);
            meshFilter = GetComponent<MeshFilter>();
            meshFilter.mesh = CreateMesh();
            // CreateMesh must run first, because SetColor writes into the _vertices, _colors and
            // mesh that it creates.
            SetColor(color);
        }

        protected Mesh CreateMesh()
        {

            mesh = new Mesh();

            // Half the side length: with size 1 the corners sit at (±0.5, 0, ±0.5) in the XZ
            // plane, centred on the object.
            var d = size * 0.5f;

            _vertices = new List<Vector3>()
            {
                new Vector3(d,0,d),
                new Vector3(d,0,-d),
                new Vector3(-d,0,d),
                new Vector3(-d,0,-d)
            };


            var uvs = new List<Vector2>()
            {
                new Vector2(1,1),
                new Vector2(1,0),
                new Vector2(0,1),
                new Vector2(0,0)
            };


            // Two triangles, 0-1-2 and 2-1-3, share the diagonal between vertices 1 and 2.
            var triangles = new int[] { 0, 1, 2, 2, 1, 3 };

            // One colour slot per vertex, so that SetColors later gets a list of matching length;
            // no vertex colours are set on the mesh until SetColor runs.
            _colors = new List<Color>();
            for (int i = 0; i < _vertices.Count; i++)
            {
                _colors.Add(new Color());
            }

            mesh.SetVertices(_vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0);
            return mesh;

        }

        public void SetColor(Color c)
        {
            // Every vertex gets the same colour, giving the tile one flat tint.
            for (int i = 0; i < _vertices.Count; i++)
            {
                _colors[i] = c;
            }

            mesh.SetColors(_colors);
            color = c;
        }

        public virtual bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                render.enabled = value;
            }
        }

        public void SetPosition(Vector3 pos)
        {
            transform.position = pos;
        }

        public void SetLocalPosition(Vector3 pos)
        {
            transform.localPosition = pos;
        }

        public Vector3 GetLocalPosition()
        {
            return transform.localPosition;
        }

        public void SetOptions(GridMaterialOptions options)
        {
            this.options.color = options.color;
            this.options.offsetFactor = options.offsetFactor;
            this.options.offsetTexture = options.offsetTexture;
            this.options.offsetUnits = options.offsetUnits;
            this.options.texture = options.texture;
            this.options.texturePower = options.texturePower;
            this.options.vertexColorPower = options.vertexColorPower;
        }

        public void UpdateMaterial()
        {
        	// Before Awake has created the block there is nothing to write into, so the call
        	// returns without doing anything.
        	if (propertyBlock == null)
        	{
        		return;
        	}

        	propertyBlock.SetColor("_Color", options.color);
            // _MainTex_ST packs tiling into x and y and the offset into z and w; tiling is fixed
            // at 1.
            propertyBlock.SetVector("_MainTex_ST", new Vector4(1f, 1f, options.offsetTexture.x, options.offsetTexture.y));
            propertyBlock.SetFloat("_Offset", options.offsetUnits);
            propertyBlock.SetFloat("_Factor", options.offsetFactor);
            propertyBlock.SetFloat("_TexturePower", options.texturePower);
            propertyBlock.SetFloat("_VertexColorLerp", options.vertexColorPower);

            // A null texture leaves in place whatever texture the block already holds.
            if (options.texture != null)
            {
				propertyBlock.SetTexture ("_MainTex", options.texture);
			}
            render.SetPropertyBlock(propertyBlock);

        }

        public bool IsAnimate
        {
            get
            {
                return options.isAnimate;
            }

            set
            {
                options.isAnimate = value;
            }
        }


        /// <summary>
        /// Offset changes reach the renderer only on the next UpdateMaterial call.
        /// </summary>
        public void SetOffset(float offset)
        {
            options.offsetFactor = offset;
        }

        public void AddOffset(float offset)
        {
            options.offsetFactor = options.offsetFactor + offset;
        }

        public void SetTextureOffset(Vector2 value)
        {
            options.offsetTexture = value;
        }


        public string GetHash()
        {
            // Joins the options hash code and the shared material's instance id into one string.
            return this.options.GetHashCode().ToString() + render.sharedMaterial.GetInstanceID().ToString();
        }
    }
}
