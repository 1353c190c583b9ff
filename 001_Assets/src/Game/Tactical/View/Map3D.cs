/*
 * Draws the tactical battlefield grid and its overlays. CreateGrid builds one Tile3D fill and one
 * Cell outline per map position, keeps them inactive, and lists them in an interleaved array.
 * UpdateGrid, ShowImpactZone, UpdateObjectsBorder and the other update methods set visibility,
 * colour, material and border flags from VisualGridData bit masks. CombineMesh then merges every
 * visible piece that shares a hash into one pooled mesh object, and LateUpdate pulses the alpha of
 * merged meshes marked as animated. _currentGrid holds the last applied state so that temporary
 * overlays can be restored afterwards. It also keeps one ring per character id under the grid
 * holder.
 */
using UnityEngine;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs;
using System.Collections.Generic;
using System.Linq;

namespace Game.Tactical.View
{
    public class Map3D : MonoBehaviour
    {
        private const float WIDTH_PATH_BORDER = 0.03f;

        public const float tileSize = 1f;
        public const float tileBorderWidth = 0.02f;

        /// <summary>
        /// Both grids are indexed [i, j], with i below mapWidth and j below mapHeight. They stay
        /// null until CreateGrid runs, so every update method requires CreateGrid first.
        /// </summary>
        Tile3D[,] _tileGrid;
        Cell[,] _cellGrid;

        public int mapWidth;
        public int mapHeight;
        public Color gridColor = new Color(0.784f, 0.564f, 0.341f, 1f);
        public LayerMask physicGroundLayer;
        public GridMaterialOptions originCellMaterial;
        public GridMaterialOptions originTileMaterial;
        public GridMaterialOptions lethalAreaMaterail;
        public GridMaterialOptions coverAreaMaterail;
        public GameObject CircleUnderChar_prefab;
        public GameObject Tile_prefab;
        public GameObject Cell_prefab;

        /// <summary>
        /// Rings keyed by character id, created on first use by the UpdateCircleUnderCharacter
        /// methods and never removed here.
        /// </summary>
        protected Dictionary<int, CircleUnderChar> circleUnderCharacters = new Dictionary<int, CircleUnderChar>();

        /// <summary>
        /// While set, ShowImpactZone, HideImpactZone and UpdateGrid return at once. ShowAllGrid and
        /// direct UpdateCell or UpdateTile calls are not blocked.
        /// </summary>
        public bool IsLockGrid { get; set; }

        /// <summary>
        /// prevImpactZone holds, for each position the impact zone overwrote, the state to put
        /// back. _currentGrid is the last grid applied through UpdateGrid. Both are keyed by
        /// Vector3(i, 0, j).
        /// </summary>
        Dictionary<Vector3, VisualGridData> prevImpactZone = new Dictionary<Vector3, VisualGridData>();
        Dictionary<Vector3, VisualGridData> _currentGrid = new Dictionary<Vector3, VisualGridData>();

        public Dictionary<Vector3, VisualGridData> CurrentGrid { get => _currentGrid; }

        private StaticObject[] objectsInWorld;
        private ChangeOpacity[] opacityObjectsInWorld;

        private int blinkDir = 1;
        private float blinkSpeed = 0.02f;
        /// <summary>
        /// _poolgrids holds inactive merged-mesh objects waiting for reuse, and grids holds those
        /// currently drawn. CombineMesh moves every entry of grids into the pool before building
        /// new ones.
        /// </summary>
        private List<GameObject> _poolgrids = new List<GameObject>();
        private List<GameObject> grids = new List<GameObject>();
        /// <summary>
        /// Meshes rebuilt by CombineMesh whose group is animated. LateUpdate rewrites their vertex
        /// colours each frame.
        /// </summary>
        private List<Mesh> _animateMeshes = new List<Mesh>();
        private bool _animateBlink;
        private List<Color> _animColors = new List<Color>();
        [HideInInspector]
        public Transform gridHolder;
        /// <summary>
        /// Interleaved list of every cell and tile, two entries per map position. CombineMesh walks
        /// it to find visible pieces.
        /// </summary>
        private Tile3D[] _tiles;
        private Color _currentAnimColor;

        public static Color COLOR_CHAR_ALLY_TILE = new Color(0, 0.972f, 0.317f, 1f);
        public static Color COLOR_CHAR_TEMPSELECTED_TILE = new Color(1, 1, 0, 1);
        public static Color COLOR_CHAR_ENEMY_TILE = new Color(1f, 0.113f, 0.015f, 1f);
        public static Color COLOR_SELECTED_TILE = new Color(0.06f, 0.87f, 0.329f, 1f);
        public static Color COLOR_ABILITYZONE_TILE = new Color(1f, 0.113f, 0.015f, 0.24f);
        public static Color COLOR_LETHALAREA_TILE = new Color(0.87f, 0.06f, 0.06f, 0f);
        public static Color COLOR_LETHALAREA_CELL = new Color(0.87f, 0.06f, 0.06f, 1f);
        public static Color COLOR_CAPTURE_TILE = new Color(0f, 0f, 1f, 0.5f);
        public static Color COLOR_ACTIVECAPTURE_TILE = new Color(0, 1, 1, 1f);
        public static Color COLOR_EDGEOFMOVENEMT = new Color(0, 0.972f, 0.317f, 1f);
        public static Color COLOR_EDGEOFABILITY = new Color(1, 0f, 0, 1);
        public static Color COLOR_LARGESTATICOBSTACLE_CELL = new Color(1f, 1f, 0f, 1f);
        public static Color COLOR_LARGESTATICOBSTACLE_TILE = new Color(1f, 1f, 0f, 0.24f);
        public static Color COLOR_COVERZONE_TILE = new Color(1f, 0.113f, 0.015f, 0.24f);
        public static Color COLOR_TUTORIAL_SELECTED_CELL = new Color(1, 1, 0f, 1f);

        /// <summary>
        /// Caches the scene's static and opacity objects once. InitObjects refreshes only
        /// objectsInWorld, so opacityObjectsInWorld keeps the Awake result.
        /// </summary>
        private void Awake()
        {
            objectsInWorld = FindObjectsOfType<StaticObject>();
            opacityObjectsInWorld = FindObjectsOfType<ChangeOpacity>();
        }

        private void Start()
        {
        }

        /// <summary>
        /// Before drawing the new zone, restores whatever the previous impact zone covered. For
        /// each new point it then saves the state _currentGrid has there, or an Unused entry if
        /// there is none, so HideImpactZone can undo it. A point repeated in the list makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void ShowImpactZone(List<VisualGridData> points)
        {
            if (IsLockGrid || points == null)
                return;
            foreach (var item in prevImpactZone)
            {
                UpdateTile(item.Value);
                UpdateCell(item.Value);
            }

            prevImpactZone = new Dictionary<Vector3, VisualGridData>();
            if (points != null)
            {
                foreach (var item in points)
                {
                    if (_currentGrid.TryGetValue(new Vector3(item.i, 0, item.j), out VisualGridData res))
                    {
                        prevImpactZone.Add(new Vector3(item.i, 0, item.j), res);
                    }
                    else
                    {
                        prevImpactZone.Add(new Vector3(item.i, 0, item.j), new VisualGridData(item.i, item.j, VisualTileType.Unused));
                    }

                    UpdateTile(item);
                    UpdateCell(item);
                }

                // Rebuilds the merged meshes, because the individual tile and cell objects are
                // inactive and only the combined meshes are drawn.
                CombineMesh();
            }

        }

        /// <summary>
        /// Puts back the saved pre-impact state and rebuilds the meshes, then clears the record so
        /// a second call returns early.
        /// </summary>
        public void HideImpactZone()
        {
            if (IsLockGrid)
                return;
            if (prevImpactZone.Count == 0)
                return;
            foreach (var item in prevImpactZone)
            {
                UpdateTile(item.Value);
                UpdateCell(item.Value);
            }

            CombineMesh();
            prevImpactZone = new Dictionary<Vector3, VisualGridData>();
        }


        /// <summary>
        /// With reset true, ResetGrid(false) hides every piece before the data is drawn. With reset
        /// false, every piece is first shown in gridColor. ResetGrid replaces _currentGrid, but the
        /// data argument still holds the caller's dictionary, so passing CurrentGrid back in, as
        /// ShowAllGrid does, still redraws the old state.
        /// </summary>
        public void UpdateGrid(Dictionary<Vector3, VisualGridData> data, bool reset = true)
        {
            if (IsLockGrid)
                return;
            ResetGrid(!reset);
            _currentGrid = data;
            foreach (var item in data)
            {
                UpdateCell(item.Value, true);
                UpdateTile(item.Value);
            }

            CombineMesh();
        }

        /// <summary>
        /// true hides every fill and outlines every cell in gridColor with the thin border. false
        /// redraws the stored state through UpdateGrid. Only the true branch ignores IsLockGrid.
        /// </summary>
        public void ShowAllGrid(bool v)
        {
            if (v)
            {
                for (int j = 0; j < mapHeight; j++)
                    for (int i = 0; i < mapWidth; i++)
                    {
                        if (_tileGrid[i, j] != null)
                            _tileGrid[i, j].IsVisible = false;
                        if (_cellGrid[i, j] != null)
                        {
                            _cellGrid[i, j].IsVisible = true;
                            _cellGrid[i, j].SetColor(gridColor);
                            _cellGrid[i, j].SetBorderWidth(tileBorderWidth, TileBorder.All, false);
                        }
                    }
            }
            else
            {
                UpdateGrid(_currentGrid);
            }

            CombineMesh();
        }

        /// <summary>
        /// Returns null for points off the map or with no stored entry. The lookup needs an exact
        /// Vector3 key, so y must be 0 and x and z whole numbers.
        /// </summary>
        public VisualGridData? GetHistoryData(Vector3 orthoPos)
        {
            if (!InMap(orthoPos))
                return default;
            if (_currentGrid.TryGetValue(orthoPos, out VisualGridData returnValue))
                return returnValue;
            return default;
        }

        /// <summary>
        /// Applies a cell's border flags side by side. With additive set, the stored type and
        /// borders are merged in first, so flags add to what UpdateGrid drew instead of replacing
        /// it. The checks do not exclude one another: a side flagged both Unused and Border is
        /// hidden and then shown again. UpdateMaterial at the end applies the changes.
        /// </summary>
        public void UpdateCell(VisualGridData item, bool isNew = false, bool additive = false)
        {
            if (!InMap(item.i, item.j))
                return;
            if (additive && _currentGrid.TryGetValue(new Vector3(item.i, 0, item.j), out VisualGridData res))
            {
                item.type |= res.type;
                item.borders |= res.borders;
            }

            foreach (var border in item.borders)
            {
                _cellGrid[item.i, item.j].SetOptions(originCellMaterial);
                if (TileMath.CheckBit((int)border.type, (int)VisualTileType.Unused))
                {
                    _cellGrid[item.i, item.j].SetBorderVisible(false, border.side);
                }

                if (TileMath.CheckBit((int)border.type, (int)VisualTileType.Border))
                {
                    _cellGrid[item.i, item.j].IsVisible = true;
                    _cellGrid[item.i, item.j].SetBorderColor(item.isEnemyGrid ? gridColor : gridColor, border.side);
                    _cellGrid[item.i, item.j].SetBorderWidth(tileBorderWidth, border.side, false);
                    _cellGrid[item.i, item.j].SetBorderVisible(true, border.side);
                }

                // Move-zone and ability edges use a 0.04 width, twice tileBorderWidth. Only the
                // ability edge is dashed.
                if (TileMath.CheckBit((int)border.type, (int)VisualTileType.EdgeOfMoveZone))
                {
                    _cellGrid[item.i, item.j].IsVisible = true;
                    _cellGrid[item.i, item.j].SetBorderWidth(0.04f, border.side, true);
                    _cellGrid[item.i, item.j].SetBorderColor(COLOR_EDGEOFMOVENEMT, border.side);
                    _cellGrid[item.i, item.j].SetBorderVisible(true, border.side);
                }

                if (TileMath.CheckBit((int)border.type, (int)VisualTileType.EdgeOfAbility))
                {
                    _cellGrid[item.i, item.j].IsVisible = true;
                    _cellGrid[item.i, item.j].SetBorderWidth(0.04f, border.side, true);
                    _cellGrid[item.i, item.j].SetBorderColor(COLOR_EDGEOFABILITY, border.side);
                    _cellGrid[item.i, item.j].SetBorderDash(true, border.side);
                    _cellGrid[item.i, item.j].SetBorderVisible(true, border.side);
                }
            }

            // TutorialSelected is read from the whole cell type, not from a border, and recolours
            // all four sides.
            if (TileMath.CheckBit(item.type, (int)VisualTileType.TutorialSelected))
            {
                _cellGrid[item.i, item.j].IsVisible = true;
                _cellGrid[item.i, item.j].SetBorderColor(COLOR_TUTORIAL_SELECTED_CELL, TileBorder.All);
                _cellGrid[item.i, item.j].SetBorderWidth(0.04f, TileBorder.All, false);
            }

            _cellGrid[item.i, item.j].UpdateMaterial();


        }

        /// <summary>
        /// Resets the tile's material options and animation, then applies flags in a fixed order,
        /// so later flags win on colour and material. For example, a type with both AbilityZone and
        /// LethalArea ends with the lethal colour and lethalAreaMaterail. Visibility changes only
        /// when a flag is set, so a type with none of these bits keeps the tile's previous
        /// visibility.
        /// </summary>
        public void UpdateTile(VisualGridData item, bool additive = false)
        {
            if (!InMap(item.i, item.j))
                return;
            if (additive && _currentGrid.TryGetValue(new Vector3(item.i, 0, item.j), out VisualGridData res))
            {
                item.type |= res.type;
            }

            _tileGrid[item.i, item.j].SetOptions(originTileMaterial);
            _tileGrid[item.i, item.j].IsAnimate = false;

            if (TileMath.CheckBit(item.type, (int)VisualTileType.Unused))
            {
                _tileGrid[item.i, item.j].IsVisible = false;
            }

            if (TileMath.CheckBit(item.type, (int)VisualTileType.AbilityZone))
            {
                _tileGrid[item.i, item.j].IsVisible = true;
                if (TileMath.CheckBit(item.type, (int)VisualTileType.CoverTileType))
                {
                    _tileGrid[item.i, item.j].SetColor(COLOR_COVERZONE_TILE);
                    _tileGrid[item.i, item.j].SetOptions(coverAreaMaterail);
                }
                else
                    _tileGrid[item.i, item.j].SetColor(COLOR_ABILITYZONE_TILE);
                // Animated tiles are grouped separately by CombineMesh and then blink in
                // LateUpdate.
                if (TileMath.CheckBit(item.type, (int)VisualTileType.Projection))
                {
                    _tileGrid[item.i, item.j].IsAnimate = true;
                }
            }

            if (TileMath.CheckBit(item.type, (int)VisualTileType.LethalArea))
            {
                _tileGrid[item.i, item.j].IsVisible = true;
                _tileGrid[item.i, item.j].SetColor(COLOR_LETHALAREA_TILE);
                _tileGrid[item.i, item.j].SetOptions(lethalAreaMaterail);

            }

            if (TileMath.CheckBit(item.type, (int)VisualTileType.LargeStaticObstable))
            {
                _tileGrid[item.i, item.j].IsVisible = true;
                _tileGrid[item.i, item.j].SetColor(COLOR_LARGESTATICOBSTACLE_TILE);
            }
            _tileGrid[item.i, item.j].UpdateMaterial();

        }

        /// <summary>
        /// Compares floats, so a fractional point such as x = 9.5 on a width of 10 passes.
        /// IsVisiblePart then truncates it to index 9.
        /// </summary>
        public bool InMap(Vector3 ortho)
        {
            return ortho.x >= 0 && ortho.x < mapWidth && ortho.z >= 0 && ortho.z < mapHeight;
        }

        public bool InMap(int i, int j)
        {
            return i >= 0 && i < mapWidth && j >= 0 && j < mapHeight;
        }

        /// <summary>
        /// True when either the outline or the fill at the position is currently shown.
        /// </summary>
        public bool IsVisiblePart(Vector3 ortho)
        {
            if (!InMap(ortho))
                return false;
            return _cellGrid[(int)ortho.x, (int)ortho.z].IsVisible || _tileGrid[(int)ortho.x, (int)ortho.z].IsVisible;
        }


        /// <summary>
        /// Clears the stored state as well as the visuals, so GetHistoryData returns null
        /// everywhere until new data is applied.
        /// </summary>
        public void ResetGrid(bool isVisible)
        {
            _currentGrid = new Dictionary<Vector3, VisualGridData>();
            for (int j = 0; j < mapHeight; j++)
                for (int i = 0; i < mapWidth; i++)
                {
                    ResetPart(i, j, isVisible);
                }
        }

        private void ResetPart(int i, int j, bool isVisible)
        {
            if (_tileGrid[i, j] != null)
            {
                _tileGrid[i, j].IsVisible = isVisible;
                _tileGrid[i, j].SetColor(gridColor);
            }
            if (_cellGrid[i, j] != null)
            {
                _cellGrid[i, j].IsVisible = isVisible;
                _cellGrid[i, j].SetColor(gridColor);
                _cellGrid[i, j].SetBorderWidth(tileBorderWidth, TileBorder.All, false);
            }
        }

        public bool GridIsCreated { get; private set; }

        /// <summary>
        /// Builds the grid only once per call and overwrites the arrays and holder each time. Each
        /// position gets a tile under "Solid Grid" and a cell under "Ceil Grid" at the same local
        /// position. Both objects are deactivated and are drawn only through merged meshes.
        /// </summary>
        public void CreateGrid(int mapWidth, int mapHeight, CellState[][] gridData = null)
        {
            this.mapWidth = mapWidth;
            this.mapHeight = mapHeight;
            _tileGrid = new Tile3D[mapWidth, mapHeight];
            _cellGrid = new Cell[mapWidth, mapHeight];
            _tiles = new Tile3D[mapWidth * mapHeight * 2];
            gridHolder = new GameObject("GRID").transform;
            gridHolder.parent = transform;
            // The inverse transform of the object's own position is the origin, so the holder sits
            // on this object.
            gridHolder.localPosition = transform.InverseTransformPoint(transform.position);
            GameObject SolidGridHolder = new GameObject("Solid Grid");
            SolidGridHolder.transform.parent = gridHolder;
            SolidGridHolder.transform.localPosition = Vector3.zero;
            GameObject BlendingGridHolder = new GameObject("Ceil Grid");
            BlendingGridHolder.transform.parent = gridHolder;
            BlendingGridHolder.transform.localPosition = Vector3.zero;

            int index = 0;
            for (int j = 0; j < mapHeight; j++)
            {
                for (int i = 0; i < mapWidth; i++)
                {
                    var item = Instantiate(Tile_prefab, Vector3.zero, Quaternion.identity) as GameObject;
                    var golTile = item.GetComponent<Tile3D>();
                    golTile.SetOptions(originTileMaterial);
                    _tileGrid[i, j] = golTile;
                    golTile.transform.parent = SolidGridHolder.transform;
                    Vector3 pos = TileMath.OrthoToUnit(i, j);
                    golTile.transform.localPosition = pos;
                    golTile.UpdateMaterial();
                    golTile.IsVisible = false;

                    var item1 = Instantiate(Cell_prefab, Vector3.zero, Quaternion.identity) as GameObject;
                    var golCell = item1.GetComponent<Cell>();
                    golCell.SetOptions(originCellMaterial);
                    golCell.SetBorderWidth(tileBorderWidth, TileBorder.All, false);
                    _cellGrid[i, j] = golCell;
                    golCell.transform.parent = BlendingGridHolder.transform;
                    golCell.transform.localPosition = pos;
                    golCell.IsVisible = false;
                    golCell.UpdateMaterial();
                    item.SetActive(false);
                    item1.SetActive(false);

                    // The cell is stored first and the tile second. With a width of 3, position
                    // (1, 1) uses index (1 * 3 + 1) * 2 = 8 for the cell and 9 for the tile.
                    // Storing a Cell in a Tile3D array relies on Cell deriving from Tile3D.
                    _tiles[index] = golCell;
                    index++;
                    _tiles[index] = golTile;
                    index++;
                }
            }
            GridIsCreated = true;
        }

        /// <summary>
        /// Groups visible pieces by GetHash. The first piece of each group decides its material,
        /// property block and animation flag. Old merged objects go back to the pool with their
        /// meshes destroyed, and one new merged object is created per group. _animateMeshes is
        /// refilled by CreateGridInstance, which is why it is cleared first.
        /// </summary>
        void CombineMesh()
        {
            _animateMeshes = new List<Mesh>();
            var meshdata = new Dictionary<string, MergeMeshData>();
            foreach (var tile in _tiles)
            {
                if (!tile.IsVisible)
                    continue;
                MergeMeshData companion;
                if (!meshdata.TryGetValue(tile.GetHash(), out companion))
                {
                    companion = new MergeMeshData();
                    meshdata.Add(tile.GetHash(), companion);
                    companion.material = tile.render.sharedMaterial;
                    companion.property = tile.propertyBlock;
                    companion.isAnimate = tile.IsAnimate;
                }
                CombineInstance ci = new CombineInstance
                {
                    mesh = tile.mesh,
                    transform = tile.transform.localToWorldMatrix
                };
                companion.Add(ci);
            }

            foreach (var item in grids)
            {
                _poolgrids.Add(item);
                Destroy(item.GetComponent<MeshFilter>().sharedMesh);
                item.SetActive(false);
            }

            grids = new List<GameObject>();
            foreach (var item in meshdata)
            {
                Mesh mesh = new Mesh();
                mesh.CombineMeshes(item.Value.ToArray());
                grids.Add(CreateGridInstance(mesh, item.Value.material, item.Value.property, item.Value.isAnimate));
            }

            _animateBlink = _animateMeshes.Count > 0;
        }

        /// <summary>
        /// Reuses the first pooled object if one exists. Otherwise it creates one parented to
        /// gridHolder with shadows, motion vectors and reflection probes turned off. The first
        /// animated mesh seeds the blink colour from its first vertex colour, so blinking continues
        /// from the merged tiles' colour.
        /// </summary>
        GameObject CreateGridInstance(Mesh mesh, Material mat, MaterialPropertyBlock property, bool isAnimate)
        {
            GameObject obj;
            MeshRenderer ren;
            MeshFilter filt;
            if (_poolgrids.Count == 0)
            {
                obj = new GameObject("gridInstance");
                obj.transform.parent = gridHolder;
                ren = obj.AddComponent<MeshRenderer>();
                filt = obj.AddComponent<MeshFilter>();
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                ren.receiveShadows = false;
                ren.motionVectors = false;
                ren.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

            }
            else
            {
                obj = _poolgrids[0];
                obj.SetActive(true);
                _poolgrids.RemoveAt(0);
                ren = obj.GetComponent<MeshRenderer>();
                filt = obj.GetComponent<MeshFilter>();

            }
            filt.mesh = mesh;
            ren.sharedMaterial = mat;
            ren.SetPropertyBlock(property);
            if (isAnimate)
            {
                if (_animateMeshes.Count == 0)
                {
                    _currentAnimColor = mesh.colors[0];
                }
                _animateMeshes.Add(mesh);
            }
            return obj;
        }

        /// <summary>
        /// Clears the character-overlap flag on every opacity object cached in Awake.
        /// </summary>
        public void ObjectInWorldUnoverlapByCharacter()
        {
            foreach (var item in opacityObjectsInWorld)
            {
                item.IsHaveOverlapByCharacter = false;
            }
        }

        public void InverseObjects(bool inverse)
        {
            foreach (var item in objectsInWorld)
            {
                item.IsInverseWorld = inverse;
            }
        }

        /// <summary>
        /// Outlines the zone of each static object under the mouse, and restores the stored state
        /// once the mouse leaves. IsShowBorder stops the same outline being rebuilt on every call,
        /// and immediately forces a redraw either way. This method does not call CombineMesh, so
        /// its changes show only after a later call rebuilds the merged meshes.
        /// </summary>
        public void UpdateObjectsBorder(bool immediately = false)
        {
            foreach (var item in objectsInWorld)
            {
                if (item.opacity.IsHaveOverlapByMouse)
                {
                    if (!item.IsShowBorder || (immediately && item.IsShowBorder))
                    {
                        if (item.Zone != null)
                        {
                            // dj flips with the world inversion so that X + dj always maps to the
                            // bottom side and X - dj to the top. Y + dj maps to the left side and
                            // Y - dj to the right.
                            int dj = (!TileMath.IsInverseWorld ? 1 : -1);
                            var dictionary = new Dictionary<Vector3, VisualGridData>();
                            foreach (var p in item.Zone)
                            {
                                var ortho = Vector3Extend.From(new Vector3(), p);
                                // Each point starts from its stored state, or from Unused, and its
                                // type comes from its cell state. A side takes that type when the
                                // point next to it on that side is not in item.Zone.
                                VisualTileType visualTileType = VisualTileType.Unused;
                                var borders = new CellBorders(visualTileType);
                                var historyData = GetHistoryData(ortho);
                                if (historyData.HasValue)
                                {
                                    visualTileType = (VisualTileType)historyData.Value.type;
                                    borders = historyData.Value.borders;
                                }
                                var cellState = TacticalViewInstance.Instance.GetCellState(p);
                                VisualTileType visualType = CellStatic.VolumeObjectZone(cellState);

                                var point = new Point(p.X + dj, p.Y);

                                if (!InMap(Vector3Extend.From(new Vector3(), point)) || !item.Zone.Contains(point))
                                {
                                    borders.Bottom.type |= visualType;
                                    visualTileType |= visualType;
                                }
                                point = new Point(p.X - dj, p.Y);
                                var neighbour = Vector3Extend.From(new Vector3(), point);

                                if (!InMap(neighbour) || !item.Zone.Contains(point))
                                {
                                    borders.Top.type |= visualType;
                                    visualTileType |= visualType;
                                }
                                point = new Point(p.X, p.Y + dj);

                                if (!InMap(neighbour) || !item.Zone.Contains(point))
                                {
                                    borders.Left.type |= visualType;
                                    visualTileType |= visualType;
                                }
                                point = new Point(p.X, p.Y - dj);

                                if (!InMap(neighbour) || !item.Zone.Contains(point))
                                {
                                    borders.Right.type |= visualType;
                                    visualTileType |= visualType;
                                }

                                // If two zone points map to the same position, their types and
                                // borders are OR-ed into one entry.
                                if (dictionary.TryGetValue(ortho, out VisualGridData data))
                                {
                                    data.type |= (int)visualTileType;
                                    data.borders |= borders;
                                    dictionary[ortho] = data;
                                }
                                else
                                {
                                    dictionary.Add(ortho, new VisualGridData(ortho, visualTileType, borders));
                                }
                            }
                            foreach (var dataitem in dictionary)
                            {
                                UpdateCell(dataitem.Value);
                                UpdateTile(dataitem.Value);
                            }
                            item.IsShowBorder = true;
                        }
                    }
                }
                else if (item.IsShowBorder || (immediately && !item.IsShowBorder && item.Zone != null))
                {
                    // Restores each zone point to its stored state. Points with no stored state
                    // are set to Unused, which hides the tile and every cell side.
                    foreach (var p in item.Zone)
                    {
                        var ortho = Vector3Extend.From(new Vector3(), p);
                        var historyData = GetHistoryData(ortho);
                        var data = historyData == null ? new VisualGridData(ortho, VisualTileType.Unused) : historyData.Value;
                        UpdateTile(data);
                        UpdateCell(data);
                    }
                    item.IsShowBorder = false;
                }
            }
        }

        /// <summary>
        /// Alpha moves by 0.02 on each call and turns at 0.5 and 0.1, so one pulse from 0.5 down to
        /// 0.1 and back takes about 40 frames. The step does not use deltaTime, so the speed
        /// follows the frame rate. Every vertex of every animated mesh gets the same colour.
        /// </summary>
        private void LateUpdate()
        {
            if (_animateBlink)
            {
                if (_currentAnimColor.a >= 0.5f)
                    blinkDir = -1;
                if (_currentAnimColor.a <= 0.1f)
                    blinkDir = 1;
                _currentAnimColor.a += blinkSpeed * blinkDir;
                foreach (var mesh in _animateMeshes)
                {
                    _animColors = new List<Color>();
                    for (int i = 0; i < mesh.vertexCount; i++)
                    {
                        _animColors.Add(_currentAnimColor);
                    }
                    mesh.SetColors(_animColors);
                }
            }

        }

        /// <summary>
        /// Any cell state other than Walkable counts as an obstacle.
        /// </summary>
        public bool IsObstacle(CellState tcell)
        {
            return !(tcell == CellState.Walkable);
        }

        /// <summary>
        /// Skips a step onto the same point. It also skips a half or full cover cell whose four
        /// direct neighbours are all in movePoints. For example, cover at (2, 2) is skipped only if
        /// (3, 2), (1, 2), (2, 3) and (2, 1) are all move points. All other cases return false.
        /// </summary>
        public bool IsSkip(Point p0, Point p1, CellState tcell, HashSet<Point> movePoints)
        {
            if (p0 == p1)
                return true;
            if (tcell == CellState.CoveredHalf || tcell == CellState.CoveredFull)
            {
                var point = new Point(p1.X + 1, p1.Y);
                bool isOpenPoint = movePoints.Contains(point);
                point = new Point(p1.X - 1, p1.Y);
                isOpenPoint &= movePoints.Contains(point);
                point = new Point(p1.X, p1.Y + 1);
                isOpenPoint &= movePoints.Contains(point);
                point = new Point(p1.X, p1.Y - 1);
                isOpenPoint &= movePoints.Contains(point);
                return isOpenPoint;

            }
            return false;
        }

        /// <summary>
        /// Re-collects the static objects and builds their zones. UpdateObjectsBorder reads those
        /// zones, so this must run before it.
        /// </summary>
        public void InitObjects()
        {
            objectsInWorld = FindObjectsOfType<StaticObject>();
            foreach (var item in objectsInWorld)
            {
                item.InitializeZone();
            }
        }

        /// <summary>
        /// Marks each side of a zone point whose neighbour is outside the zone with CapturePoint.
        /// Inner points are left out of the result. For example, zone {(0,0), (1,0)} without
        /// inversion gives (0,0) top, left and right, and gives (1,0) left, bottom and right.
        /// Unlike UpdateObjectsBorder, the map bounds are not checked here.
        /// </summary>
        public HashSet<VisualGridData> GetEdgeOfZone(HashSet<Point> zone)
        {
            int dj = (!TileMath.IsInverseWorld ? 1 : -1);
            var dictionary = new Dictionary<Vector3, VisualGridData>();
            foreach (var p in zone)
            {
                var ortho = Vector3Extend.From(new Vector3(), p);
                VisualTileType visualType = VisualTileType.Unused;
                var borders = new CellBorders(visualType);
                var pointOnBorder = new Point(p.X - dj, p.Y);
                if (!zone.Contains(pointOnBorder))
                {
                    borders.Top.type |= VisualTileType.CapturePoint;
                    visualType |= VisualTileType.CapturePoint;
                }

                pointOnBorder = new Point(p.X, p.Y + dj);
                if (!zone.Contains(pointOnBorder))
                {
                    borders.Left.type |= VisualTileType.CapturePoint;
                    visualType |= VisualTileType.CapturePoint;
                }

                pointOnBorder = new Point(p.X + dj, p.Y);
                if (!zone.Contains(pointOnBorder))
                {
                    borders.Bottom.type |= VisualTileType.CapturePoint;
                    visualType |= VisualTileType.CapturePoint;
                }

                pointOnBorder = new Point(p.X, p.Y - dj);
                if (!zone.Contains(pointOnBorder))
                {
                    borders.Right.type |= VisualTileType.CapturePoint;
                    visualType |= VisualTileType.CapturePoint;
                }
                if (visualType != VisualTileType.Unused)
                {
                    if (dictionary.TryGetValue(ortho, out VisualGridData res))
                    {
                        res.type |= (int)visualType;
                        res.borders |= borders;
                        dictionary[ortho] = res;
                    }
                    else
                    {
                        dictionary.Add(ortho, new VisualGridData(ortho, visualType, borders));
                    }
                }
            }

            return new HashSet<VisualGridData>(dictionary.Values.ToList());
        }

        /// <summary>
        /// Creates the ring for an id on first use. Setting renderQueue on sharedMaterial changes
        /// the material asset shared by every renderer that uses it, not just this ring. The ring
        /// is placed at the map position converted by TileMath.OrthoToUnit.
        /// </summary>
        public void UpdateCircleUnderCharacter(int id, Vector3 ortho, Color color, bool isVisible, bool isSelected, bool isVisibleCircle)
        {
            if (!circleUnderCharacters.TryGetValue(id, out CircleUnderChar circle))
            {
                circle = (Instantiate(CircleUnderChar_prefab, gridHolder) as GameObject).GetComponent<CircleUnderChar>();

                circle._render.sharedMaterial.renderQueue = 1002;
                circleUnderCharacters.Add(id, circle);
            }
            circle.SetColor(color);
            circle.IsVisible = isVisible;
            circle.SetLocalPosition(TileMath.OrthoToUnit(ortho));

            circle.Selected(isSelected);
            circle.IsVisibleCircle = isVisibleCircle;
        }

        /// <summary>
        /// Moves and shows or hides a ring without touching its colour or selection. An unknown id
        /// creates a ring the same way.
        /// </summary>
        public void UpdateCircleUnderCharacter(int id, Vector3 ortho, bool isVisible)
        {
            if (!circleUnderCharacters.TryGetValue(id, out CircleUnderChar circle))
            {
                circle = (Instantiate(CircleUnderChar_prefab, gridHolder) as GameObject).GetComponent<CircleUnderChar>();
                circleUnderCharacters.Add(id, circle);
                circle._render.sharedMaterial.renderQueue = 1002;
            }
            circle.IsVisible = isVisible;
            circle.SetLocalPosition(TileMath.OrthoToUnit(ortho));
        }

        /// <summary>
        /// isVisible is applied to the ring directly only when it is created. On later calls it
        /// reaches the ring only through ShowInfo.
        /// </summary>
        public void UpdateCircleUnderCharacterInfo(int id, Vector3 ortho, int points, bool isVisible = true, bool isActive = true)
        {
            if (!circleUnderCharacters.TryGetValue(id, out CircleUnderChar circle))
            {
                circle = (Instantiate(CircleUnderChar_prefab, gridHolder) as GameObject).GetComponent<CircleUnderChar>();

                circleUnderCharacters.Add(id, circle);
                circle._render.sharedMaterial.renderQueue = 1002;
                circle.IsVisible = isVisible;
            }
            circle.ShowInfo(points, isVisible, isActive);
            circle.SetLocalPosition(TileMath.OrthoToUnit(ortho));
        }
    }
}
