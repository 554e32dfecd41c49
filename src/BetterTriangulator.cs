/*
 * Triangulates a polygon given as a Vector2 array by repeatedly clipping one vertex and returns
 * triangles as index triples into that same array. Strip holds the vertices still remaining, and
 * Push emits the triangle formed by the first acceptable vertex and its two neighbours into
 * Result, then removes that vertex. Triangulate calls Push n-3 times and then PushLast for the
 * final three vertices. Result writes into a preallocated (n-2)*3 array, and any failure calls
 * Break, which stops further writes.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BetterTriangulator {
    #region FIELDS
    /// <summary>
    /// When false, ShowError logs nothing, and Result.Return hands back the array even if a failure
    /// occurred.
    /// </summary>
    static bool showDebug = false;
    #endregion


    #region METHODS
    static void ShowError(string str) {
        if (showDebug) {
            Debug.LogError(str);
        }
    }
    #endregion

    #region CLASSES
    /// <summary>
    /// Keeps a reference to the shared input array plus an index; Result stores only i, so triangle
    /// indices refer to the caller's original array even after vertices are removed from Strip.
    /// </summary>
    private struct Point {
        private Vector2[] points;
        public int i;

        public Point(Vector2[] points, int i) {
            this.points = points;
            this.i = i;
        }

        public Vector2 V { get { return points[i]; } }
        public static implicit operator Vector3(Point p) { return p.points[p.i]; }
        public static implicit operator Coord(Point p) { return new Coord(p.points[p.i].x, p.points[p.i].y); }
    }

    class Strip {
        List<Point> points;

        public Strip(Vector2[] points) {
            this.points = new List<Point>();
            for (int i = 0; i < points.Length; i++) {
                this.points.Add(new Point(points, i));
            }
        }

        public int Next(int i) { return (i + 1) % points.Count; }
        /// <summary>
        /// Wraps around the list, so Prev(0) is Count-1 and Next(Count-1) is 0.
        /// </summary>
        public int Prev(int i) { return (i - 1 + points.Count) % points.Count; }


        /// <summary>
        /// After an early Break, Add writes nothing, but the vertex is still removed.
        /// </summary>
        void PushVertex(Result res, int vert) {
            if (points.Count <= 3) {
                res.Break();
                ShowError("Attempted to add triangle when 3 or fewer verts remain: " + points.Count);
            }

            
            res.Add(points[Prev(vert)], points[vert], points[Next(vert)]);
            points.RemoveAt(vert);
        }

        bool CheckCollision(int a, int b, int c, int d) {
            return Calc.SegSeg(points[a], points[b], points[c], points[d], false);
        }

        bool CheckAllCollisions(int a, int b) {
            for (int i = 0; i < points.Count; i++) {
                // Edges are skipped by comparing positions with V, not indices, so edges touching
                // the candidate diagonal's endpoints do not count as crossings.
                if (points[i].V != points[a].V && points[i].V != points[b].V && points[Next(i)].V != points[a].V && points[Next(i)].V != points[b].V && CheckCollision(i, Next(i), a, b)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when v must be rejected, which happens if any of the four tests triggers;
        /// false means it can be clipped.
        /// </summary>
        bool CheckVertex(int v) {
            //is it convex?
            if (Calc.CCW(points[Prev(v)], points[v], points[Next(v)]) >= 0) { ShowError(v + " Concave."); return true; }

            //does prev intersect with the segment of next and v
            if (Calc.CCW(points[Prev(v)], points[Next(v)], points[Prev(Prev(v))]) >= 0
                && Calc.CCW(points[Prev(v)], points[v], points[Prev(Prev(v))]) <= 0) { ShowError(v + " Left intersects."); return true; }

            if (Calc.CCW(points[Prev(v)], points[Next(v)], points[Next(Next(v))]) >= 0
                && Calc.CCW(points[v], points[Next(v)], points[Next(Next(v))]) <= 0) { ShowError(v + " Right intersects."); return true; }


            if (CheckAllCollisions(Prev(v), Next(v))) { ShowError(v + " Something intersects."); return true; }

            return false;
        }

        /// <summary>
        /// Takes the first acceptable vertex in list order; if none passes, nothing is removed, so
        /// later calls see the same vertices.
        /// </summary>
        public void Push(Result res) {
            for (int i = 0; i < points.Count; i++) {
                if (CheckVertex(i) == false) {
                    PushVertex(res, i);
                    return;
                }
            }

            res.Break();
            ShowError("Error: No valid vertex found. Vertices left: " + points.Count);
        }

        public void PushLast(Result res) {
            if (points.Count != 3) {
                res.Break();
                ShowError("Attempted to push last while there are verts left: " + points.Count);
            }
            else {
                res.Add(points[0], points[1], points[2]);
            }
        }


        public int Count { get { return points.Count; } }
    }

    /// <summary>
    /// For 5 points, res holds 9 ints: two Push calls fill 6, and PushLast fills the last 3, so i
    /// ends equal to res.Length.
    /// </summary>
    class Result {
        int[] res;
        int i;
        bool valid = true;

        public Result(Vector2[] points) {
            res = new int[(points.Length - 2) * 3];
            i = 0;
        }

        public void Add(Point a, Point b, Point c) {
            if (valid) {
                res[i] = a.i;
                res[i + 1] = b.i;
                res[i + 2] = c.i;
                i += 3;
            }
        }

        public void Break() { valid = false; }

        public int[] Return {
            get {
                if (i != res.Length) {
                    valid = false;
                    ShowError("Expected " + res.Length + ", got " + i + ".");
                }
                
                // An empty array comes back only when debugging is on and the result is invalid;
                // otherwise res is returned as filled.
                if (showDebug == false || valid == true) { return res; }
                else {
                    ShowError("Error: No valid triangulation found.");
                    return new int[0];
                }
            }
        }
    }
    #endregion


    #region OUTSIDE METHODS
    public static int[] Triangulate(Vector2[] points) {
        Result res = new Result(points);
        Strip s = new Strip(points);
        //ASSUME SIMPLE BECAUSE OF CSG
        for (int i = 0; i < points.Length - 3; i++) {
            s.Push(res);
        }

        s.PushLast(res);
        return res.Return;
    }
    #endregion
}
