// Stand-in for the Unity engine: rigid bodies, box colliders, collisions, raycasts and the camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public float mass { get; set; } = 1f;

        /// <summary>Only recorded.</summary>
        public void SetDensity(float density) { this.density = density; }

        internal float density = 1f;
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        public Vector3 center { get; set; } = Vector3.zero;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }

        public GameObject gameObject { get { return collider.gameObject; } }

        public Transform transform { get { return collider.transform; } }

        public Rigidbody rigidbody { get { return collider.GetComponent<Rigidbody>(); } }

        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public Vector3 point { get; internal set; }

        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        /// <summary>Hits the nearest active box collider on the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box == null) continue;
                if (Slab(ray, box, out float d) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = box, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hit.collider != null;
        }

        internal static Vector3 HalfSize(BoxCollider box)
        {
            Vector3 s = box.transform.localScale;
            return new Vector3(box.size.x * s.x / 2, box.size.y * s.y / 2, box.size.z * s.z / 2);
        }

        static bool Slab(Ray ray, BoxCollider box, out float distance)
        {
            Vector3 c = box.transform.position + box.center, h = HalfSize(box);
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

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit, Height - s.z, (s.y - OriginY) / PixelsPerUnit);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 ground = ScreenToWorldPoint(new Vector3(s.x, s.y, Height));
            return new Ray(new Vector3(ground.x, Height, ground.z), Vector3.down);
        }
    }
}
