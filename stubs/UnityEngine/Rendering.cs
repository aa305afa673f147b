// Stand-in for the Unity engine, written for this project (not Unity's code): renderers, mesh
// filters, Animator, box colliders and Physics raycasts against them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool mEnabled = true;
        Material mSharedMaterial;
        /// <summary>The copy this renderer made for `material`; a clone does not own it.</summary>
        [NonSerialized] Material mInstance;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

        /// <summary>The first read makes and keeps this renderer's own copy of sharedMaterial.</summary>
        public Material material
        {
            get
            {
                if (mSharedMaterial != null && mSharedMaterial == mInstance) return mInstance;
                Material lSource = mSharedMaterial != null ? mSharedMaterial : new Material(Shader.Find("Standard")) { name = "Default-Material" };
                mInstance = new Material(lSource) { name = lSource.name + " (Instance)" };
                mSharedMaterial = mInstance;
                return mInstance;
            }
            set { mSharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh mSharedMesh;
        [NonSerialized] Mesh mInstance;

        public Mesh sharedMesh { get { return mSharedMesh; } set { mSharedMesh = value; } }

        /// <summary>Creates a mesh when there is none; a shared mesh is copied on the first read.</summary>
        public Mesh mesh
        {
            get
            {
                if (mSharedMesh != null && mSharedMesh == mInstance) return mInstance;
                mInstance = mSharedMesh != null ? (Mesh)Instantiate(mSharedMesh) : new Mesh();
                if (mSharedMesh != null) mInstance.name = mSharedMesh.name + " Instance";
                mSharedMesh = mInstance;
                return mInstance;
            }
            set { mSharedMesh = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] mPositions = { Vector3.zero, Vector3.forward };
        float mWidthMultiplier = 1f;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { Array.Resize(ref mPositions, Math.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= mPositions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            mPositions[index] = position;
        }
        public float widthMultiplier { get { return mWidthMultiplier; } set { mWidthMultiplier = value; } }
    }

    /// <summary>Keeps its settings; it records no points (positionCount stays 0).</summary>
    public class TrailRenderer : Renderer
    {
        float mTime = 5f, mWidthMultiplier = 1f;
        AnimationCurve mWidthCurve = DefaultCurve();

        static AnimationCurve DefaultCurve()
        {
            var c = new AnimationCurve();
            c.AddKey(0f, 1f);
            return c;
        }

        public float time { get { return mTime; } set { mTime = value; } }
        public float widthMultiplier { get { return mWidthMultiplier; } set { mWidthMultiplier = value; } }
        /// <summary>Copied in and out, as in Unity.</summary>
        public AnimationCurve widthCurve { get { return mWidthCurve.Copy(); } set { mWidthCurve = value == null ? DefaultCurve() : value.Copy(); } }
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        float mSpeed = 1f;
        public float speed { get { return mSpeed; } set { mSpeed = value; } }
    }

    public class Collider : Component
    {
        bool mEnabled = true;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
    }

    public class BoxCollider : Collider
    {
        Vector3 mCenter, mSize = Vector3.one;

        /// <summary>Local space of the transform.</summary>
        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 size { get { return mSize; } set { mSize = value; } }

        /// <summary>The box in local space; a negative size counts as its absolute value.</summary>
        internal Bounds LocalBox { get { return new Bounds(mCenter, new Vector3(Math.Abs(mSize.x), Math.Abs(mSize.y), Math.Abs(mSize.z))); } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>Objects on this layer are left out, as by Unity's default raycast layers.</summary>
        const int IgnoreRaycastLayer = 2;

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity); }

        /// <summary>Every enabled box collider of an active object that the ray meets within maxDistance,
        /// nearest first. A ray that starts inside a box hits it at distance 0.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var lHits = new List<RaycastHit>();
            foreach (var lBox in EngineLoop.LiveComponents<BoxCollider>())
            {
                if (!lBox.enabled || lBox.mDestroyed || !lBox.gameObject.activeInHierarchy || lBox.gameObject.layer == IgnoreRaycastLayer) continue;
                if (Intersect(lBox, ray, out RaycastHit lHit) && lHit.distance <= maxDistance) lHits.Add(lHit);
            }
            return lHits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Intersects in the box's local space (so rotation and scale are accounted for) and
        /// measures the distance back in world space.</summary>
        static bool Intersect(BoxCollider pBox, Ray pRay, out RaycastHit pHit)
        {
            pHit = default;
            Transform lTr = pBox.transform;
            Vector3 lOrigin = lTr.InverseTransformPoint(pRay.origin);
            Vector3 lDir = InverseVector(lTr, pRay.direction);
            float lLength = lDir.magnitude;
            if (lLength == 0f) return false;
            var lLocalRay = new Ray(lOrigin, lDir / lLength);
            Bounds lBox = pBox.LocalBox;
            if (!lBox.IntersectRay(lLocalRay, out float lLocalDistance)) return false;

            Vector3 lLocalPoint = lLocalRay.GetPoint(lLocalDistance);
            Vector3 lPoint = lLocalDistance == 0f ? pRay.origin : lTr.TransformPoint(lLocalPoint);
            pHit = new RaycastHit
            {
                collider = pBox,
                point = lPoint,
                distance = lLocalDistance == 0f ? 0f : (lPoint - pRay.origin).magnitude,
                normal = lLocalDistance == 0f ? -pRay.direction : WorldNormal(lTr, lBox, lLocalPoint),
            };
            return true;
        }

        /// <summary>The linear part of InverseTransformPoint (rotation and scale, no translation), taken
        /// level by level so far-off origins cost no precision.</summary>
        static Vector3 InverseVector(Transform pTr, Vector3 pWorld)
        {
            Vector3 v = Quaternion.Inverse(pTr.localRotation) * (pTr.parent == null ? pWorld : InverseVector(pTr.parent, pWorld));
            Vector3 s = pTr.localScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        /// <summary>The normal of the face the local point lies on, carried to world space through two
        /// of the face's edge directions (right for non-uniform scale).</summary>
        static Vector3 WorldNormal(Transform pTr, Bounds pBox, Vector3 pLocal)
        {
            Vector3 lRel = pLocal - pBox.center, lExt = pBox.extents;
            float[] lRatio = { Ratio(lRel.x, lExt.x), Ratio(lRel.y, lExt.y), Ratio(lRel.z, lExt.z) };
            int lAxis = lRatio[0] >= lRatio[1] && lRatio[0] >= lRatio[2] ? 0 : lRatio[1] >= lRatio[2] ? 1 : 2;
            Vector3[] lAxes = { Vector3.right, Vector3.up, Vector3.forward };
            float lSign = (lAxis == 0 ? lRel.x : lAxis == 1 ? lRel.y : lRel.z) < 0 ? -1f : 1f;
            Vector3 lOrigin = pTr.TransformPoint(pLocal);
            Vector3 lEdgeA = pTr.TransformPoint(pLocal + lAxes[(lAxis + 1) % 3]) - lOrigin;
            Vector3 lEdgeB = pTr.TransformPoint(pLocal + lAxes[(lAxis + 2) % 3]) - lOrigin;
            Vector3 lNormal = Vector3.Cross(lEdgeA, lEdgeB).normalized;
            Vector3 lOutward = pTr.TransformPoint(pLocal + lAxes[lAxis] * lSign) - lOrigin;
            return Vector3.Dot(lNormal, lOutward) < 0 ? -lNormal : lNormal;
        }

        static float Ratio(float pRel, float pExtent) { return pExtent > 0 ? Math.Abs(pRel) / pExtent : float.PositiveInfinity; }
    }
}
