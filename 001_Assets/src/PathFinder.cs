/*
 * A* search over a 2D grid of CellState, where a position's x and z, truncated to int, index the
 * grid's first and second dimensions. Initialize must supply the grid before FindPath, which
 * rebuilds the node cache and the open and closed lists on each call. Each step expands the open
 * node with the lowest f to its up to eight neighbours; a cell is passable only when its type is
 * 0, and a diagonal step cannot cut past a blocked cell. The result runs from start to end, or is
 * null when the open list empties or 15000 steps pass.
 */
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class PathFinder
{
    /// <summary>
    /// Candidates waiting for expansion, sorted by f before each pick; _closed holds the nodes
    /// already expanded.
    /// </summary>
    List<PNode> _open;
    List<PNode> _closed;
    /// <summary>
    /// Lazily filled cache with one PNode per grid cell, so within a search the same cell always
    /// yields the same object.
    /// </summary>
    PNode[,] nodes;
    CellState[,] map;
    /// <summary>
    /// Cost of a straight step; it also scales every heuristic.
    /// </summary>
    int straightCost = 1;

    private delegate float HeuristicDelegate(PNode node, PNode endNode);

    public void Initialize(CellState[,] data)
    {
        map = data;
    }

    private PNode CreateNode(float x, float y, CellState type)
    {
        // Grid x maps to world x and grid y to world z, with height 0; g, h and f start at zero
        // and there is no parent.
        return new PNode(new Vector3(x, 0, y), 0, 0, 0, null, type);
    }

    private PNode GetNode(float i, float j, CellState type)
    {
        // Coordinates are truncated for indexing, so 3.7 and 3.2 reach the same cell; the type is
        // used only when the cell is first created.
        if (nodes[(int)i, (int)j] == null)
        {
            nodes[(int)i, (int)j] = CreateNode(i, j, type);
        }
        return nodes[(int)i, (int)j];
    }

    /// <summary>
    /// Nodes match by x and z alone, and a null on either side never matches.
    /// </summary>
    private bool CompareNode(PNode n1, PNode n2)
    {
        if (n1 == null || n2 == null)
        {
            return false;
        }
        if (n1.orthoPos.x == n2.orthoPos.x && n1.orthoPos.z == n2.orthoPos.z)
        {
            return true;
        }
        return false;
    }

    private bool IsOpen(PNode node)
    {
        // Linear scan by coordinates, so each check takes time in proportion to the list length.
        for (int i = 0; i < _open.Count; i++)
        {
            if (CompareNode(_open[i], node))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsClosed(PNode node)
    {
        for (int i = 0; i < _closed.Count; i++)
        {
            if (CompareNode(_closed[i], node))
            {
                return true;
            }
        }
        return false;
    }

    //HEURISTICS
    private float Diagonal(PNode node, PNode endNode)
    {
        // Straight-line distance scaled by straightCost. From (2,2) to (5,6) it gives sqrt(9 + 16)
        // = 5.
        float dx = node.orthoPos.x - endNode.orthoPos.x;
        float dy = node.orthoPos.z - endNode.orthoPos.z;
        float F = (Mathf.Sqrt(dx * dx + dy * dy)) * straightCost;

        return F;
    }

    private float Manhattan(PNode node, PNode endNode)
    {
        // Sum of the axis distances: the same trip from (2,2) to (5,6) gives 3 + 4 = 7.
        float F = (Mathf.Abs(node.orthoPos.x - endNode.orthoPos.x) * straightCost + Mathf.Abs(node.orthoPos.z - endNode.orthoPos.z) * straightCost);

        return F;
    }

    private float Euclidian(PNode node, PNode endNode)
    {
        float dx = node.orthoPos.x - endNode.orthoPos.x;
        float dy = node.orthoPos.z - endNode.orthoPos.z;
        float F = Mathf.Sqrt(dx * dx + dy * dy) * straightCost;

        return F;
    }

    #region BuildPath/FindPath
    private List<Point> BuildPath(PNode sNode, PNode eNode)
    {
        // Walks parent links back from the end, inserting each node at the front, stops at the
        // node whose parent is the start, then prepends the start. For parents E to B to A to S
        // this yields S, A, B, E. When start and end are the same cell, it yields that point
        // twice.
        List<Point> path = new List<Point>();

        PNode node = eNode;

        path.Add(node.orthoPos.ToPoint());

        while (!CompareNode(node, sNode) && !CompareNode(node.parent, sNode))
        {
            node = node.parent;
            path.Insert(0, node.orthoPos.ToPoint());
        }

        path.Insert(0, sNode.orthoPos.ToPoint());

        return path;
    }

    public List<Point> FindPath(Vector3 startPos, Vector3 endPos)
    {
        // Width and depth are read from the grid on each call, so a grid passed to Initialize
        // between searches takes effect.
        int mapx = map.GetLength(0);
        int mapy = map.GetLength(1);

        nodes = new PNode[mapx, mapy];

        _open = new List<PNode>();
        _closed = new List<PNode>();

        #region Heuristic delegate
        //heuristic delegate
        HeuristicDelegate heuristicD = this.Diagonal;
        #endregion

        float diagonalCost = 1;

        // The start cell is created as Normal whatever the grid holds there, while the end cell
        // takes its type from the grid.
        PNode sNode = GetNode(startPos.x, startPos.z, CellState.Normal);
        PNode eNode = GetNode(endPos.x, endPos.z, map[(int)endPos.x, (int)endPos.z]);
        if (eNode == null)
        {
            //cliked on invalid tile
            return null;
        }
        // The start has no cost so far, so its f is just the heuristic estimate.
        sNode.g = 0;
        sNode.h = heuristicD(sNode, eNode);
        sNode.f = sNode.g + sNode.h;

        PNode node = sNode;

        // Caps the number of expansions; a search that hits the cap returns null after the loop.
        int maxSteps = 15000;
        for (int step = 0;
             !CompareNode(node, eNode) && step < maxSteps;
             step++)
        {
            #region Find nearest nodes

            // Neighbour window clamped to the grid: a node at x 0 scans only x 0 to 1.
            float minx = Mathf.Max(0, (node.orthoPos.x - 1));
            float maxx = Mathf.Min(mapx - 1, (node.orthoPos.x + 1));
            float miny = Mathf.Max(0, (node.orthoPos.z - 1));
            float maxy = Mathf.Min(mapy - 1, (node.orthoPos.z + 1));

            #endregion

            #region Try to find the way

            for (int i = (int)minx; i <= maxx; i++)
            {
                for (int j = (int)miny; j <= maxy; j++)
                {
                    //a - current node, b - vertical node, c - horizontal node
                    PNode a = GetNode(i, j, map[i,j]);
                    // b and c are the two cells that share a side with both the current node and
                    // a. For a diagonal step from (2,2) to (3,3) they are (2,3) and (3,2), and
                    // both must be free for the step.
                    PNode b = GetNode(node.orthoPos.x, a.orthoPos.z, map[(int)node.orthoPos.x, (int)a.orthoPos.z]);
                    PNode c = GetNode(a.orthoPos.x, node.orthoPos.z, map[(int)a.orthoPos.x, (int)node.orthoPos.z]);

                    //go to next node if it is invalid
                    if (a == null || b == null || c == null) continue;
                    //go to next node if it is current one
                    if (CompareNode(a, node)) continue;
                    //go to next node if it is not empty(node.type != 0)
                    //or if it is a corner and therefore vertical or horisontal one is not empty(node.type != 0)
                    if (a.type != 0 || b.type != 0 || c.type != 0) continue;

                    //straight way
                    PNode s = GetNode(node.orthoPos.x, a.orthoPos.z, map[(int)node.orthoPos.x, (int)a.orthoPos.z]);
                    PNode t = GetNode(a.orthoPos.x, node.orthoPos.z, map[(int)a.orthoPos.x, (int)node.orthoPos.z]);
                    if (s == null || t == null) continue;
                    //go to next node if straight ways are not empty(node.type != 0)
                    if (s.type != 0 || t.type != 0) continue;

                    // Straight and diagonal steps both cost 1 here, as diagonalCost equals
                    // straightCost.
                    float gTemp = straightCost; //for vertical and horizontal nodes

                    //diagonal ways
                    if (node.orthoPos.x != a.orthoPos.x && node.orthoPos.z != a.orthoPos.z)
                    {
                        gTemp = diagonalCost;
                    }

                    float g = node.g + gTemp;
                    float h = heuristicD(a, eNode);
                    float f = g + h;

                    // A node already seen is updated only when the new f is lower. A closed node
                    // then takes the new parent and costs but is not put back on the open list.
                    if (IsOpen(a) || IsClosed(a))
                    {
                        if (a.f > f)
                        {
                            a.f = f;
                            a.g = g;
                            a.h = h;
                            a.parent = node;
                        }
                    }
                    else
                    {
                        a.f = f;
                        a.g = g;
                        a.h = h;
                        a.parent = node;
                        _open.Add(a);
                    }
                }
            }

            // The expanded node is closed only after all its neighbours are processed.
            _closed.Add(node);

            #endregion

            if (_open.Count == 0)
            {
                if (step >= maxSteps)
                    Debug.Log("step>=maxSteps");
                return null;
            }

            // Sorting by ascending f puts the cheapest candidate first for Shift. List.Sort is not
            // stable, so ties come out in no fixed order.
            _open.Sort(delegate(PNode a, PNode b)
            {
                return a.f.CompareTo(b.f);
            });
            node = Shift(_open);
        }

        // Reached when the step cap ends the loop before the end cell is expanded.
        if (!CompareNode(node, eNode))
        {
            Debug.Log("step>=maxSteps");
            return null;
        }

        return BuildPath(sNode, eNode);
    }

    public class FNode
    {
        public int distance;
        public int i, j;

        public FNode(int pd, int pi, int pj)
        {
            distance = pd;
            i = pi;
            j = pj;
        }
    }

    /// <summary>
    /// Search node: orthoPos holds the grid cell, g the cost so far, h the estimate to the end, f
    /// their sum, and parent the previous node on the best route found.
    /// </summary>
    public class PNode
    {
        public PNode parent;
        public Vector3 orthoPos;
        public float f, h, g;
        public CellState type;

        public PNode(Vector3 apos, float af, float ah, float ag, PNode aparent, CellState atype)
        {
            orthoPos = apos;
            f = af;
            h = ah;
            g = ag;
            parent = aparent;
            type = atype;
        }
    }
    #endregion
    
    /// <summary>
    /// Removes and returns the first element, or returns null for an empty list.
    /// </summary>
    public PNode Shift(List<PNode> list)
    {
        PNode node = null;
        if (list.Count > 0)
        {
            node = list[0];
            list.RemoveAt(0);
            return node;
        }
        return node;
    }
}
