// Stand-in for UnityEngine's Physics2D (engine, not rebuilt): overlap queries on collider shapes and trigger messages each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private const float Eps = 1e-4f;

        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
        private static Physics2DRunner _runner;

        internal readonly struct Part
        {
            public readonly Vector2[] P;
            public readonly Vector2 Min, Max;

            public Part(Vector2[] p)
            {
                P = p;
                Min = Max = p.Length > 0 ? p[0] : Vector2.zero;
                foreach (var v in p)
                {
                    Min = new Vector2(Math.Min(Min.x, v.x), Math.Min(Min.y, v.y));
                    Max = new Vector2(Math.Max(Max.x, v.x), Math.Max(Max.y, v.y));
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which pushes pending Transform changes into the
        /// physics engine.
        /// </summary>
        public static void SyncTransforms() { }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            foreach (var c in Candidates(contactFilter))
            {
                if (c != collider && Touch(collider, c))
                {
                    results.Add(c);
                }
            }
            return results.Count;
        }

        public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, Collider2D[] results)
        {
            var rad = angle * Math.PI / 180;
            Vector2 ax = new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * (size.x / 2);
            Vector2 ay = new Vector2(-(float)Math.Sin(rad), (float)Math.Cos(rad)) * (size.y / 2);
            var box = new Part(new[] { point - ax - ay, point + ax - ay, point + ax + ay, point - ax + ay });
            return Fill(contactFilter, results, c => Hits(box, c));
        }

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            var r = new Vector2(radius, radius);
            return Fill(contactFilter, results, c =>
            {
                var parts = c.WorldParts();
                if (!Boxes(point - r, point + r, c.Min, c.Max)) return false;
                foreach (var p in parts)
                {
                    if (Boxes(point - r, point + r, p.Min, p.Max) && CircleHits(point, radius, p.P)) return true;
                }
                return false;
            });
        }

        private static int Fill(ContactFilter2D filter, Collider2D[] results, Func<Collider2D, bool> hit)
        {
            var count = 0;
            foreach (var c in Candidates(filter))
            {
                if (count == results.Length) break;
                if (hit(c)) results[count++] = c;
            }
            return count;
        }

        private static List<Collider2D> Candidates(ContactFilter2D filter)
        {
            Collider2D.Live.RemoveAll(c => c == null);
            return Collider2D.Live.FindAll(c => c.InWorld && filter.Accepts(c));
        }

        internal static void EnsureRunner()
        {
            if (_runner != null) return;
            var go = new GameObject("Physics2D");
            _runner = go.AddComponent<Physics2DRunner>();
            Object.DontDestroyOnLoad(go);
        }

        /// <summary>
        /// Trigger pass: pairs with a trigger on one side and a simulated Rigidbody2D on at least one side.
        /// Messages go to both GameObjects; pairs that stopped touching (or whose collider left the world) exit.
        /// </summary>
        internal static void StepTriggers()
        {
            Collider2D.Live.RemoveAll(c => c == null);
            var live = Collider2D.Live.FindAll(c => c.InWorld);
            var bodies = live.ConvertAll(c => c.attachedRigidbody);
            var next = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (i == j || (bodies[j] != null && j < i) || bodies[i] == bodies[j] || a.gameObject == b.gameObject) continue;
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (Touch(a, b)) next.Add(a.Serial < b.Serial ? (a, b) : (b, a));
                }
            }

            var previous = _contacts;
            _contacts = next;
            // Only enter and exit messages are sent here; Unity also sends OnTriggerStay2D for
            // pairs that are still touching.
            foreach (var pair in next)
            {
                if (!previous.Contains(pair)) Send(pair, "OnTriggerEnter2D");
            }
            foreach (var pair in previous)
            {
                if (!next.Contains(pair)) Send(pair, "OnTriggerExit2D");
            }
        }

        private static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            if (pair.a != null && pair.a.gameObject.activeInHierarchy)
            {
                pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            }
            if (pair.b != null && pair.b.gameObject.activeInHierarchy)
            {
                pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static bool Touch(Collider2D a, Collider2D b)
        {
            var pa = a.WorldParts();
            var pb = b.WorldParts();
            if (pa.Count == 0 || pb.Count == 0 || !Boxes(a.Min, a.Max, b.Min, b.Max)) return false;
            if (pa.Count > pb.Count)
            {
                (a, b, pa) = (b, a, pb);
            }
            foreach (var q in pa)
            {
                if (Hits(q, b)) return true;
            }
            return false;
        }

        private static bool Hits(Part q, Collider2D c)
        {
            var parts = c.WorldParts();
            if (parts.Count == 0 || !Boxes(q.Min, q.Max, c.Min, c.Max)) return false;
            foreach (var p in parts)
            {
                if (Boxes(q.Min, q.Max, p.Min, p.Max) && !Separated(q.P, p.P) && !Separated(p.P, q.P)) return true;
            }
            return false;
        }

        private static bool Boxes(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
        {
            return minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y;
        }

        /// <summary>
        /// Separating axis test on convex polygons: true when an edge normal of a leaves less than Eps of overlap.
        /// Shapes that only touch do not overlap.
        /// </summary>
        private static bool Separated(Vector2[] a, Vector2[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                var e = a[(i + 1) % a.Length] - a[i];
                var len = (float)Math.Sqrt(e.x * e.x + e.y * e.y);
                if (len < 1e-7f) continue;
                float nx = -e.y / len, ny = e.x / len;
                Project(a, nx, ny, out var minA, out var maxA);
                Project(b, nx, ny, out var minB, out var maxB);
                if (maxA <= minB + Eps || maxB <= minA + Eps) return true;
            }
            return a.Length < 3;
        }

        private static void Project(Vector2[] poly, float nx, float ny, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (var v in poly)
            {
                var d = v.x * nx + v.y * ny;
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        private static bool CircleHits(Vector2 c, float r, Vector2[] poly)
        {
            bool pos = false, neg = false;
            var best = float.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                var a = poly[i];
                var e = poly[(i + 1) % poly.Length] - a;
                var cross = e.x * (c.y - a.y) - e.y * (c.x - a.x);
                pos |= cross > 0;
                neg |= cross < 0;
                var lenSq = e.x * e.x + e.y * e.y;
                var t = lenSq > 0 ? Math.Clamp(((c.x - a.x) * e.x + (c.y - a.y) * e.y) / lenSq, 0, 1) : 0;
                float dx = a.x + e.x * t - c.x, dy = a.y + e.y * t - c.y;
                best = Math.Min(best, (float)Math.Sqrt(dx * dx + dy * dy));
            }
            return (pos != neg && best > Eps) || best < r - Eps;
        }

        internal static void Bound(List<Part> parts, out Vector2 min, out Vector2 max)
        {
            min = max = Vector2.zero;
            for (int i = 0; i < parts.Count; i++)
            {
                min = i == 0 ? parts[i].Min : new Vector2(Math.Min(min.x, parts[i].Min.x), Math.Min(min.y, parts[i].Min.y));
                max = i == 0 ? parts[i].Max : new Vector2(Math.Max(max.x, parts[i].Max.x), Math.Max(max.y, parts[i].Max.y));
            }
        }

        /// <summary>
        /// Splits a simple polygon (either winding) into convex parts: the polygon itself when convex, else
        /// triangles by ear clipping. Collinear and repeated points are dropped first; a self-crossing
        /// outline is cut as well as it goes.
        /// </summary>
        internal static void Triangulate(Vector2[] pts, List<Vector2[]> parts)
        {
            var idx = new List<int>();
            for (int i = 0; i < pts.Length; i++) idx.Add(i);
            for (var changed = true; changed && idx.Count > 2;)
            {
                changed = false;
                for (int at = 0; at < idx.Count && idx.Count > 2;)
                {
                    if (Turn(pts, idx, at) == 0)
                    {
                        idx.RemoveAt(at);
                        changed = true;
                    }
                    else at++;
                }
            }
            if (idx.Count < 3) return;

            float area = 0;
            for (int i = 0; i < idx.Count; i++)
            {
                var a = pts[idx[i]];
                var b = pts[idx[(i + 1) % idx.Count]];
                area += a.x * b.y - b.x * a.y;
            }
            var sign = Math.Sign(area);
            var convex = sign != 0;
            for (int at = 0; at < idx.Count && convex; at++) convex = Turn(pts, idx, at) == sign;
            if (convex)
            {
                parts.Add(idx.ConvertAll(i => pts[i]).ToArray());
                return;
            }

            var k = 0;
            while (idx.Count > 3)
            {
                var cut = -1;
                for (int s = 0; s < idx.Count && cut < 0; s++)
                {
                    var at = (k + s) % idx.Count;
                    if (Turn(pts, idx, at) == sign && IsEar(pts, idx, at)) cut = at;
                }
                for (int at = 0; at < idx.Count && cut < 0; at++)
                {
                    if (Turn(pts, idx, at) == 0) cut = at;
                }
                for (int at = 0; at < idx.Count && cut < 0; at++)
                {
                    if (Turn(pts, idx, at) == sign) cut = at;
                }
                if (cut < 0) cut = 0;
                var c = idx.Count;
                if (Turn(pts, idx, cut) != 0)
                {
                    parts.Add(new[] { pts[idx[(cut + c - 1) % c]], pts[idx[cut]], pts[idx[(cut + 1) % c]] });
                }
                idx.RemoveAt(cut);
                k = cut % idx.Count;
            }
            if (Turn(pts, idx, 0) != 0)
            {
                parts.Add(new[] { pts[idx[0]], pts[idx[1]], pts[idx[2]] });
            }
        }

        private static int Turn(Vector2[] pts, List<int> idx, int at)
        {
            var c = idx.Count;
            var a = pts[idx[(at + c - 1) % c]];
            var b = pts[idx[at]];
            var d = pts[idx[(at + 1) % c]];
            return Math.Sign((b.x - a.x) * (d.y - b.y) - (b.y - a.y) * (d.x - b.x));
        }

        private static bool IsEar(Vector2[] pts, List<int> idx, int at)
        {
            var c = idx.Count;
            var a = pts[idx[(at + c - 1) % c]];
            var b = pts[idx[at]];
            var d = pts[idx[(at + 1) % c]];
            foreach (var i in idx)
            {
                var p = pts[i];
                if (p.Equals(a) || p.Equals(b) || p.Equals(d)) continue;
                float c1 = Cross(a, b, p), c2 = Cross(b, d, p), c3 = Cross(d, a, p);
                if ((c1 >= 0 && c2 >= 0 && c3 >= 0) || (c1 <= 0 && c2 <= 0 && c3 <= 0)) return false;
            }
            return true;
        }

        private static float Cross(Vector2 a, Vector2 b, Vector2 p)
        {
            return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
        }
    }

    internal sealed class Physics2DRunner : MonoBehaviour
    {
        private void Update()
        {
            // Triggers are stepped once per rendered frame in this stub, unlike Unity, which finds
            // them during its physics step on the fixed timestep.
            Physics2D.StepTriggers();
        }
    }
}
