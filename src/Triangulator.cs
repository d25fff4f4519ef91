/*
 * Splits a polygon, given as 2D points, into triangles by ear clipping and returns a flat index
 * array with three entries per triangle. Triangulate runs the clipping loop, Area picks the
 * walking order, Snip tests whether three consecutive remaining vertices form an ear, and
 * InsideTriangle lets Snip reject ears that contain another vertex.
 */
using UnityEngine;
using System.Collections.Generic;



public class Triangulator
{
    List<Vector2> m_points = new List<Vector2>();
	
    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }
	
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        // Fewer than three points give an empty array.
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];
        // V maps positions in the shrinking polygon to point indices. A positive signed area keeps
        // the input order and anything else reverses it, so the vertices are walked
        // counter-clockwise in x-right, y-up terms, which Snip's convexity test requires.
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        int count = 2 * nv;
        int w = 0;
        for (int v = nv - 1; nv > 2; )
        {

            // Allows 2*nv attempts without a clip; when they run out, for example on
            // self-intersecting input, the triangles found so far are returned.
            if ((count--) <= 0)
                return indices.ToArray();

            int u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            
            int s = v + 1;
            if (nv <= s)
                s = 0;

            if (Snip(u, v, s, nv, V))
            {
                int a, b, c;
                a = V[u];
                b = V[v];
                c = V[s];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                w++;

                // Removes vertex v by shifting later entries left, then resets the attempt budget
                // for the smaller polygon.
                for (int s1 = v, t = v + 1; t < nv; s1++, t++)
                    V[s1] = V[t];
                    
                nv--;
                count = 2 * nv;
            }
        }

        // For the square (0,0),(1,0),(1,1),(0,1), the loop collects [3,0,1,1,2,3], and reversing
        // gives [3,2,1,1,0,3], so each output triangle is clockwise.
        indices.Reverse();
        return indices.ToArray();
    }
	
	
    float Area()
    {
        int n = m_points.Count;

        float A = 0.0f;

        for (int p = n - 1, q = 0; q < n ; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
	        A += pval.x * qval.y - qval.x * pval.y;
        }
        return(A * 0.5f);
    }
	
    bool Snip(int u, int v, int w, int n, int[] V)
    {
        int q;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
		
        // The cross product must exceed Mathf.Epsilon; a reflex or collinear corner at B is not an
        // ear.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
        {
            return false;
        }
        for (q = 0; q < n ; q++)
        {
            if ((q == u) || (q == v) || (q == w))
                continue;
            Vector2 P = m_points[V[q]];

			
			
            if (InsideTriangle(A, B, C, P))
            {
				return false;
            }
        }
		
        return true;
    }
	
    bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
		#region local variables
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;
		#endregion
		
		#region assigning variables
        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;
		#endregion
		
        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;
		
        // All three cross products being non-negative means P lies inside or on an edge, so a
        // vertex touching the border also blocks the ear.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
};
