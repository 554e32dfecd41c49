/*
 * Triangulates a polygon by ear clipping and returns index triples into the given points. The
 * index list V is ordered so that its winding has positive area. Triangulate walks consecutive
 * triples, asks Snip whether each is a convex ear with no remaining point strictly inside, records
 * it, and removes the middle vertex.
 */
using System.Collections.Generic;
using UnityEngine;

public class Triangulator {
    private List<Vector2> m_points = new List<Vector2>();
    public Triangulator(Vector2[] points) {
        m_points = new List<Vector2>(points);
    }
    public int[] Triangulate() {
        List<int> indices = new List<int>();
        // Fewer than three points yields an empty array.
        int n = m_points.Count; if (n < 3) {
            return indices.ToArray();
        }
        // A positive area means counter-clockwise order. Otherwise V is reversed so that Snip's
        // positive-cross-product test accepts true ears.
        int[] V = new int[n]; if (Area() > 0) {
            for (int v = 0; v < n; v++) {
                V[v] = v;
            }
        } else {
            for (int v = 0; v < n; v++) {
                V[v] = (n - 1) - v;
            }
        }
        int nv = n;
        int count = 2 * nv;
        // The count guard returns the triangles found so far when 2*nv steps pass without clipping
        // an ear, as with degenerate or self-intersecting input.
        for (int v = nv - 1; nv > 2; ) {
            if ((count--) <= 0) {
                return indices.ToArray();
            }
            // u, v and w are three consecutive positions in V, each wrapping to 0 at nv.
            int u = v;
            if (nv <= u) {
                u = 0;             }
            v = u + 1;
            if (nv <= v) {
                v = 0;             }
            int w = v + 1;
            if (nv <= w) {
                w = 0;             }
            if (Snip(u, v, w, nv, V)) {
                int a, b, c, s, t;
                a = V[u];
                b = V[v];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                // Shifts V left over the clipped middle vertex, which shrinks the active range. A
                // four-point square ends with 2 triangles, or 6 indices.
                for (s = v, t = v + 1; t < nv; s++, t++) {
                    V[s] = V[t];                 }
                nv--;
                count = 2 * nv;
            }
        }
        // Reversing the list also flips each triangle's vertex order, from a,b,c to c,b,a.
        indices.Reverse(); return indices.ToArray();
    }

    private float Area() {
        int n = m_points.Count;
        float A = 0.0f;
        // Shoelace formula over each edge p→q, where p starts at the last point to close the loop.
        // The square (0,0),(1,0),(1,1),(0,1) sums to 2, giving an area of 1.
        for (int p = n - 1, q = 0; q < n; p = q++) {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];                 A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    private bool Snip(int u, int v, int w, int n, int[] V) {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        // This is the cross product of AB and AC. Collinear or clockwise triples fall below
        // Mathf.Epsilon and are rejected as ears.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)))) {
            return false;
        }
        // n here is the active count nv, so only the remaining vertices are tested.
        for (p = 0; p < n; p++) {
            if ((p == u) || (p == v) || (p == w)) {
                continue;
            }
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P)) {
                return false;
            }
        } return true;
    }

    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cBbP, aAcP, bCaP;
        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;
        aAcP = ax * bpy - ay * bpx;
        cBbP = cx * apy - cy * apx;
        bCaP = bx * cpy - by * cpx;
        // Each term crosses an edge with the point's offset. All three must be positive, so a
        // point lying exactly on an edge does not block the ear.
        return (aAcP > 0.0f) && (bCaP > 0.0f) && (cBbP > 0.0f);
    }
}
