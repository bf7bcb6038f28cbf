/*
 * Turns a 2D polyline into a triangle mesh of UIVertex data with one shared color and a half-width
 * of thickness. The constructors and Rebuild store the inputs, clear the vertex and index lists,
 * then call BuildMesh, which makes a single quad for two points or a strip of end caps and corner
 * pieces for longer paths. Triangle indices are absolute positions in verts counted from zero, so
 * the lists are cleared before every build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Malee.Hive.Util.Mesh
{
    public class UILineMesh : IEnumerable<UIVertex>
    {
        public Vector2[] path;
        public Color32  color;
        public float    thickness;

        /// <summary>
        /// Drops z, flattening a Vector3 path onto the XY plane.
        /// </summary>
        private static Converter<Vector3, Vector2> toVector2 = (Vector3 t) =>
        {
			return new Vector2(t.x, t.y);
        };

        public UILineMesh(Vector3[] path, Color32 color, float thickness) : this(System.Array.ConvertAll(path, toVector2), color, thickness) { }

        public UILineMesh(Vector2[] path, Color32 color, float thickness)
        {
            this.path = path;
            this.color = color;
            this.thickness = thickness;
            this.verts = new List<UIVertex>();
            this.indicies = new List<int>();

            if (path != null) BuildMesh();
        }

        IEnumerator IEnumerable.GetEnumerator() { return verts.GetEnumerator(); }

        public List<UIVertex> verts { get; private set; }

        /// <summary>
        /// Three entries per triangle; Length counts vertices, not these.
        /// </summary>
        public List<int> indicies { get; private set; }

        public int Length { get { return verts.Count; } }

        public UIVertex this[int index] { get { return verts[index]; } }

        public void Rebuild(Vector2[] path)
        {
            this.path = path;
            this.Rebuild();
        }

        public void Rebuild(Vector2[] path, Color32 color)
        {
            this.path = path;
            this.color = color;
            this.Rebuild();
        }

        public void Rebuild(Vector2[] path, Color32 color, float thickness)
        {
            this.path = path;
            this.color = color;
            this.thickness = thickness;
            this.Rebuild();
        }

        /// <summary>
        /// Fields assigned directly, such as path or color, only reach the lists after this call.
        /// </summary>
        public void Rebuild()
        {
            this.verts.Clear();
            this.indicies.Clear();

            if (path != null) BuildMesh();
        }

        void BuildMesh()
        {
            // Paths of length 0 or 1 match neither branch and leave the lists empty.
            int len = path.Length;

            // special case for a line - draw directly
            if (len == 2) this.BuildQuad(path[0], path[1], thickness);

            // build line as string of quads
            else if (len > 2) this.BuildPath(0, len, path, thickness);
        }

        /// <summary>
        /// Vertices 0 and 1 lie at p1 and vertices 2 and 3 at p2, with 1 and 2 on the left of
        /// travel, so the two triangles tile the quad, which is 2 × thickness wide.
        /// </summary>
        void BuildQuad(Vector2 p1, Vector2 p2, float thickness)
        {
            // points
            AddCap(p1, p2, 0f, 1f, thickness);
            AddCap(p2, p1, 1f, 0f, thickness);

            AddTriangle(0, 1, 2);
            AddTriangle(2, 3, 0);
        }

        void AddTriangle(int i1, int i2, int i3)
        {
            this.indicies.Add(i1);
            this.indicies.Add(i2);
            this.indicies.Add(i3);
        }

        /// <summary>
        /// Emits 2 + 4 × (len − 2) + 2 vertices, for example 8 vertices and 6 triangles for three
        /// points; p marks the first of the two vertices that end the previous piece.
        /// </summary>
        void BuildPath(int start, int len, Vector2[] path, float thickness)
        {
            // index and start vert counter
            int p = 0;
            // 1 when the pair at p is right-then-left, which is how the start cap lays it out, and
            // 0 when swapped.
            int lorr;

            // add start cap
            AddCap(path[start], path[start + 1], 0f, 1f, thickness);

            {
                int i1 = start + 1;
                int i2 = len - 1;

                // add inner points using v direction to consistenly fill pixels between points
                lorr = 1; // left or right?

                for (int i = i1; i < i2; i++)
                {
                    // v falls from 1 at the start cap to 0 at the end cap; with len 4, corners 1
                    // and 2 get 0.75 and 0.5.
                    int r = AddSegment
                    (
                        path[i - 1],    // prev
                        path[i],        // curr
                        path[i + 1],    // next
                        1f - Mathf.InverseLerp(0f, len, i),    // v
                        thickness
                    );

                    // add fan triangles between segments
                    AddTriangle(p, p + 1, p + 2);
                    AddTriangle(p + 2, p + 3, p + 4);
                    AddTriangle(p + 4, p + 2, p + 5);

                    // join back to the previous segment depending on which side it was on
                    AddTriangle(p + 2, p + 5, p+ (lorr != r ? 0 : 1));

                    // update winding
                    lorr = r;

                    // next pair
                    p += 4;
                }
            }

            // add end cap and hook into exiting tris
            AddCap(path[len - 1], path[len - 2], 1f, 0f, thickness);
            AddTriangle(p, p + 1, p + 2);
            // The end cap puts its left vertex at p+2 and its right at p+3, so 1 − lorr selects
            // the previous right-side vertex.
            AddTriangle(p + 2, p + 3, p + (1 - lorr));
        }

        int  AddSegment(Vector2 prev, Vector2 curr, Vector2 next, float v, float thickness)
        {
            // get lines
            var f = (curr - prev).normalized;
            var t = (next - curr).normalized;

            // get perps
            var f2 = GetPerp(f);
            var t2 = GetPerp(t);

            // inside vert is halfway between the perps
            var b0 = ((f2 + t2) / 2).normalized;

            // if line changes direction too abruptly, we need to fold the inside vert so we don't get overlap
            var diff = Vector2.Angle(f2, t);
            // Above 90 means the next direction turns right; a straight continuation gives exactly
            // 90 and takes the else branch.
            if (diff > 90)
            {
                // outside
                verts.Add(GetVert(curr + (f2 * thickness), 1f, v));
                verts.Add(GetVert(curr + (b0 * thickness), 1f, v));
                verts.Add(GetVert(curr + (t2 * thickness), 1f, v));

                // inside
                verts.Add(GetVert(curr - (b0 * thickness), 0f, v));

                // The fan sits on the left, the outer side of a right turn, and the last two
                // vertices form a left-then-right pair for the next piece.
                return 0;
            }
            else
            {
                // inside
                verts.Add(GetVert(curr - (f2 * thickness), 0f, v));
                verts.Add(GetVert(curr - (b0 * thickness), 0f, v));
                verts.Add(GetVert(curr - (t2 * thickness), 0f, v));

                // outside
                verts.Add(GetVert(curr + (b0 * thickness), 1f, v));
                // Here the fan is on the right, and the next pair is right-then-left like the
                // start cap.
                return 1;
            }
        }

        /// <summary>
        /// u is 0 right and 1 left of travel; the end cap passes reversed points with u 1, flipping
        /// both perpendicular and u so sides stay consistent.
        /// </summary>
        void AddCap(Vector2 prev, Vector2 curr, float u, float v, float thickness)
        {
            // line
            var f = (curr - prev).normalized;

            // perpendicular 
            var f2 = GetPerp(f);

            // verts
            this.verts.Add(GetVert(prev - f2 * thickness, u, v));
            this.verts.Add(GetVert(prev + f2 * thickness, 1f - u, v));
        }

        UIVertex GetVert(Vector2 position, float u, float v)
        {
			UIVertex vert = UIVertex.simpleVert;
			vert.position = position;
            vert.color = color;
            vert.uv0 = new Vector2(u, v);
            return vert;
        }

        static Vector2 GetPerp(Vector2 dir)
        {
            // Rotates 90 degrees counterclockwise, giving the left-hand perpendicular at the same
            // length.
            return new Vector2(-dir.y, dir.x);
        }

        public IEnumerator<UIVertex> GetEnumerator() { return verts.GetEnumerator(); }
    }
}
