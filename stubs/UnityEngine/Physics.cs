// Stand-in for the Unity engine's physics (UnityEngine): vectors, layer masks and a sphere cast over
// plain sphere colliders. Not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float p_x, float p_y, float p_z)
        {
            x = p_x;
            y = p_y;
            z = p_z;
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => this * (1 / magnitude);

        public static float Dot(Vector3 p_a, Vector3 p_b) => p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z;
        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
        public static Vector3 operator *(Vector3 p_a, float p_d) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask p_mask) => p_mask.value;
        public static implicit operator LayerMask(int p_value) => new LayerMask { value = p_value };
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
        public float distance;
    }

    /// <summary>
    /// A sphere around its object's position that casts can hit.
    /// </summary>
    public class SphereCollider : Component
    {
        public float radius = 0.5f;

        public SphereCollider()
        {
            Physics.Colliders.Add(this);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Every collider of the loaded scene; the host clears it when it loads another scene.
        /// </summary>
        public static readonly List<SphereCollider> Colliders = new List<SphereCollider>();

        /// <summary>
        /// Sweeps a sphere along the direction and reports the nearest active collider on a layer in
        /// the mask within the distance; colliders the sphere already overlaps at the origin are
        /// not hit.
        /// </summary>
        public static bool SphereCast(Vector3 p_origin, float p_radius, Vector3 p_direction, out RaycastHit p_hitInfo, float p_maxDistance, int p_layerMask)
        {
            p_hitInfo = default;
            Vector3 direction = p_direction.normalized;
            float nearest = float.MaxValue;
            foreach (SphereCollider collider in Colliders)
            {
                if (!collider.gameObject.activeSelf || (p_layerMask & 1 << collider.gameObject.layer) == 0)
                {
                    continue;
                }

                Vector3 offset = p_origin - collider.transform.position;
                float reach = p_radius + collider.radius;
                float along = Vector3.Dot(offset, direction);
                float outside = Vector3.Dot(offset, offset) - reach * reach;
                float discriminant = along * along - outside;
                if (outside <= 0 || along > 0 || discriminant < 0)
                {
                    continue;
                }

                float distance = -along - MathF.Sqrt(discriminant);
                if (distance > p_maxDistance || distance >= nearest)
                {
                    continue;
                }

                nearest = distance;
                Vector3 center = p_origin + direction * distance;
                p_hitInfo = new RaycastHit
                {
                    transform = collider.transform,
                    point = center + (collider.transform.position - center) * (p_radius / reach),
                    distance = distance
                };
            }

            return p_hitInfo.transform != null;
        }
    }
}
