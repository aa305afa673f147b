// Stand-in for the Unity engine (not Unity's code): Transform and RectTransform with real local and
// world position, rotation and scale, parenting, and rects computed from the parent's rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public virtual Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 lLocal = localPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return mParent == null ? lLocal : mParent.TransformPoint(lLocal);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 lLocal = (mParent == null ? p : mParent.InverseTransformPoint(p)) - localPosition;
            lLocal = Quaternion.Inverse(mLocalRotation) * lLocal;
            return new Vector3(Div(lLocal.x, mLocalScale.x), Div(lLocal.y, mLocalScale.y), Div(lLocal.z, mLocalScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 lDir = worldPosition - position;
            if (lDir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(lDir, worldUp);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>Keeps the world position, rotation and scale unless told not to.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 lPos = position, lScale = lossyScale;
            Quaternion lRot = rotation;
            bool lWasActive = gameObject.activeInHierarchy;
            if (lWasActive && p != null && !p.gameObject.activeInHierarchy) EngineLoop.OnHierarchyDeactivating(gameObject);
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = lPos;
                rotation = lRot;
                Vector3 lParentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(lScale.x, lParentScale.x), Div(lScale.y, lParentScale.y), Div(lScale.z, lParentScale.z));
            }
            if (p != null && p.gameObject.mLive && !gameObject.mLive) gameObject.MakeLive();
            else if (!lWasActive && gameObject.activeInHierarchy) EngineLoop.OnHierarchyActivated(gameObject);
        }
        /// <summary>A RectTransform keeps its anchoredPosition, as in Unity.</summary>
        internal void SetParentRaw(Transform p)
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = p;
            if (p != null) p.mChildren.Add(this);
        }

        public void DetachChildren() { foreach (Transform c in mChildren.ToArray()) c.SetParent(null); }
        public void SetAsFirstSibling() { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Insert(0, this); } }
        public void SetAsLastSibling() { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Add(this); } }

        /// <summary>Finds a child by name or path of names; inactive children are found too.</summary>
        public Transform Find(string n)
        {
            Transform lCurrent = this;
            foreach (string lPart in n.Split('/'))
            {
                Transform lNext = null;
                foreach (var c in lCurrent.mChildren)
                    if (c.name == lPart) { lNext = c; break; }
                if (lNext == null) return null;
                lCurrent = lNext;
            }
            return lCurrent;
        }
    }

    /// <summary>
    /// anchoredPosition and sizeDelta are kept; localPosition and rect follow from the parent's rect,
    /// so children follow their parent's size. A root overlay canvas is the screen.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f), mAnchorMax = new Vector2(0.5f, 0.5f), mPivot = new Vector2(0.5f, 0.5f);
        internal Vector2 mAnchoredPosition, mSizeDelta = new Vector2(100, 100);

        bool IsScreen
        {
            get
            {
                if (mParent != null || mGameObject == null) return false;
                Canvas c = GetComponent<Canvas>();
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay;
            }
        }
        Rect ParentRect
        {
            get { return mParent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); }
        }
        Vector2 AnchorReference
        {
            get
            {
                Rect r = ParentRect;
                return new Vector2(r.xMin + r.width * Mathf.LerpUnclamped(mAnchorMin.x, mAnchorMax.x, mPivot.x),
                                   r.yMin + r.height * Mathf.LerpUnclamped(mAnchorMin.y, mAnchorMax.y, mPivot.y));
            }
        }

        public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
        public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
        public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
        public Vector2 anchoredPosition { get { return mAnchoredPosition; } set { mAnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(mAnchoredPosition.x, mAnchoredPosition.y, mLocalPosition.z); }
            set { mAnchoredPosition = value; mLocalPosition.z = value.z; }
        }
        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }

        public override Vector3 localPosition
        {
            get
            {
                if (IsScreen) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
                Vector2 p = AnchorReference + mAnchoredPosition;
                return new Vector3(p.x, p.y, mLocalPosition.z);
            }
            set
            {
                mAnchoredPosition = (Vector2)value - AnchorReference;
                mLocalPosition.z = value.z;
            }
        }

        public Rect rect
        {
            get
            {
                if (IsScreen) return new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
                Rect p = ParentRect;
                Vector2 lSize = new Vector2(p.width * (mAnchorMax.x - mAnchorMin.x), p.height * (mAnchorMax.y - mAnchorMin.y)) + mSizeDelta;
                return new Rect(-mPivot.x * lSize.x, -mPivot.y * lSize.y, lSize.x, lSize.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return mAnchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
            set
            {
                Vector2 lOffset = value - offsetMin;
                mSizeDelta -= lOffset;
                mAnchoredPosition += Vector2.Scale(lOffset, Vector2.one - mPivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return mAnchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
            set
            {
                Vector2 lOffset = value - offsetMax;
                mSizeDelta += lOffset;
                mAnchoredPosition += Vector2.Scale(lOffset, mPivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            if (axis == Axis.Horizontal) mSizeDelta.x = size - p.width * (mAnchorMax.x - mAnchorMin.x);
            else mSizeDelta.y = size - p.height * (mAnchorMax.y - mAnchorMin.y);
        }

        /// <summary>The rect's corners in world space (screen pixels under an overlay canvas).</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        /// <summary>The rect on screen (world x and y of the corners).</summary>
        internal Rect ScreenRect
        {
            get
            {
                var c = new Vector3[4];
                GetWorldCorners(c);
                float lMinX = Mathf.Min(c[0].x, c[2].x), lMinY = Mathf.Min(c[0].y, c[2].y);
                return new Rect(lMinX, lMinY, Mathf.Abs(c[2].x - c[0].x), Mathf.Abs(c[2].y - c[0].y));
            }
        }
    }
}
