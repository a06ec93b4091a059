// Stand-in for the Unity engine's physics and camera: rigid bodies, box colliders, a plain physics
// step (gravity to the board, friction, box contacts with OnCollisionEnter), raycasts and a fixed
// top-down camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        /// <summary>Only recorded.</summary>
        public void SetDensity(float density) { this.density = density; }

        internal float density = 1f;

        /// <summary>Resting on the board or on another box at the last step: friction applies.</summary>
        internal bool grounded;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }

        public GameObject gameObject { get { return collider.gameObject; } }

        public Transform transform { get { return collider.transform; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>BoardTop: the board is a plane at this height, not a collider.</summary>
        const float BoardTop = 0.67f, Gravity = 9.81f, Friction = 0.6f, Slop = 0.01f, Enter = 1e-4f;

        /// <summary>Pairs of boxes (instance ids) in contact at the last step.</summary>
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        /// <summary>Hits the nearest box collider on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (BoxCollider box in Boxes())
            {
                if (Slab(ray, box, out float d) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = box };
                }
            }
            return hit.collider != null;
        }

        /// <summary>
        /// One step: friction, gravity and velocity move the bodies that have a box collider; the
        /// board stops them; boxes that begin to touch get OnCollisionEnter on both objects, then
        /// are pushed apart on the shallowest axis and stop on it. Engine.Step runs it once a frame.
        /// </summary>
        internal static void Step(float dt)
        {
            List<BoxCollider> boxes = Boxes();
            foreach (BoxCollider box in boxes) Move(box, dt);
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (!InPlay(a.gameObject) || !InPlay(b.gameObject)) continue;
                    Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
                    if (ra == null && rb == null) continue;
                    Vector3 overlap = Overlap(a, b);
                    int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
                    (int, int) key = (a.GetInstanceID(), b.GetInstanceID());
                    bool was = touching.Contains(key);
                    if (overlap[axis] <= (was ? -Slop : Enter)) continue;
                    now.Add(key);
                    if (!was)
                    {
                        Send(a.gameObject, b);
                        Send(b.gameObject, a);
                        if (!InPlay(a.gameObject) || !InPlay(b.gameObject)) continue;
                    }
                    if (overlap[axis] > 0) Separate(a, ra, b, rb, axis, overlap[axis]);
                }
            }
            touching = now;
        }

        static List<BoxCollider> Boxes()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box != null && InPlay(go)) boxes.Add(box);
            }
            return boxes;
        }

        /// <summary>Destroyed objects, those due to go at the end of this frame, and inactive ones take no part.</summary>
        static bool InPlay(GameObject go) { return Object.Alive(go) && go.activeInHierarchy && !Engine.Doomed(go); }

        static void Move(BoxCollider box, float dt)
        {
            Rigidbody body = box.GetComponent<Rigidbody>();
            if (body == null) return;
            Vector3 v = body.velocity;
            float speed = Mathf.Sqrt(v.x * v.x + v.z * v.z);
            if (body.grounded && speed > 0)
            {
                float slowed = Mathf.Max(speed - Friction * Gravity * dt, 0) / speed;
                v.x *= slowed;
                v.z *= slowed;
            }
            v.y -= Gravity * dt;
            Vector3 p = box.transform.position + v * dt;
            float half = HalfSize(box).y;
            body.grounded = p.y - half <= BoardTop;
            if (body.grounded)
            {
                p.y = BoardTop + half;
                if (v.y < 0) v.y = 0;
            }
            body.velocity = v;
            box.transform.position = p;
        }

        /// <summary>Per axis, how far the two boxes overlap (negative: the gap between them).</summary>
        static Vector3 Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position - b.transform.position, ha = HalfSize(a), hb = HalfSize(b);
            return new Vector3(ha.x + hb.x - Math.Abs(d.x), ha.y + hb.y - Math.Abs(d.y), ha.z + hb.z - Math.Abs(d.z));
        }

        /// <summary>Sends OnCollisionEnter to every script of the object, found by name, public or private.</summary>
        static void Send(GameObject go, BoxCollider other)
        {
            Collision collision = new Collision { collider = other };
            foreach (Component c in new List<Component>(go.components))
            {
                if (c is MonoBehaviour mb && Object.Alive(mb)) Engine.Call(mb, "OnCollisionEnter", new object[] { collision });
            }
        }

        /// <summary>
        /// Pushes the two apart on the axis and stops both on it. A box without a Rigidbody (a wall)
        /// stays; on the vertical axis the upper box moves and rests on the lower one.
        /// </summary>
        static void Separate(BoxCollider a, Rigidbody ra, BoxCollider b, Rigidbody rb, int axis, float depth)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            float sign = pa[axis] < pb[axis] ? -1 : 1;
            float shareA = rb == null ? 1 : ra == null ? 0 : axis == 1 ? (sign > 0 ? 1 : 0) : 0.5f;
            pa[axis] += sign * depth * shareA;
            pb[axis] -= sign * depth * (1 - shareA);
            a.transform.position = pa;
            b.transform.position = pb;
            foreach (Rigidbody body in new[] { ra, rb })
            {
                if (body == null) continue;
                Vector3 v = body.velocity;
                v[axis] = 0;
                body.velocity = v;
            }
            if (axis == 1 && ra != null && sign > 0) ra.grounded = true;
            if (axis == 1 && rb != null && sign < 0) rb.grounded = true;
        }

        static Vector3 HalfSize(BoxCollider box)
        {
            Vector3 s = box.transform.localScale;
            return new Vector3(box.size.x * s.x / 2, box.size.y * s.y / 2, box.size.z * s.z / 2);
        }

        static bool Slab(Ray ray, BoxCollider box, out float distance)
        {
            Vector3 c = box.transform.position, h = HalfSize(box);
            double tmin = 0, tmax = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                double o = ray.origin[i], d = ray.direction[i], lo = c[i] - h[i], hi = c[i] + h[i];
                if (Math.Abs(d) < 1e-9)
                {
                    if (o < lo || o > hi) { distance = 0; return false; }
                    continue;
                }
                double t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = (float)tmin;
            return tmin <= tmax;
        }
    }

    /// <summary>
    /// A fixed top-down camera: board x maps to screen x and board z to screen y (y up), 150 pixels
    /// to a unit, with the board's centre line at x 540 and z 0 at y 1000.
    /// </summary>
    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 150f;
        public const float OriginY = 1000f;
        public const float Height = 20f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null) return c;
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            return new Vector3(Screen.width / 2f + p.x * PixelsPerUnit, OriginY + p.z * PixelsPerUnit, Height - p.y);
        }

        /// <summary>Straight down from the camera's height onto the board point under the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 s)
        {
            return new Ray(new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit, Height, (s.y - OriginY) / PixelsPerUnit), Vector3.down);
        }
    }
}
