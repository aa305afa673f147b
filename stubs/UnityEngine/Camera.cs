// Stand-in for the Unity engine, written for this project (not Unity's code): a perspective
// camera with a viewport rect, projecting between screen pixels and the world.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float mFieldOfView = 60f, mNear = 0.3f;
        Rect mRect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView { get { return mFieldOfView; } set { mFieldOfView = value; } }

        /// <summary>Normalized viewport on the screen.</summary>
        public Rect rect { get { return mRect; } set { mRect = value; } }

        /// <summary>The viewport in screen pixels, kept within the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float lX0 = Mathf.Clamp01(mRect.xMin), lX1 = Mathf.Clamp01(mRect.xMax);
                float lY0 = Mathf.Clamp01(mRect.yMin), lY1 = Mathf.Clamp01(mRect.yMax);
                return new Rect(lX0 * Screen.width, lY0 * Screen.height, (lX1 - lX0) * Screen.width, (lY1 - lY0) * Screen.height);
            }
        }
        public float aspect { get { Rect r = pixelRect; return r.height > 0 ? r.width / r.height : 1f; } }

        /// <summary>Half the view's tangent extents: x = tan(half horizontal fov), y = tan(half vertical fov).</summary>
        Vector2 HalfTangents()
        {
            float lTanY = Mathf.Tan(mFieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(lTanY * aspect, lTanY);
        }

        /// <summary>From the near plane through the pixel (relative to the screen, the viewport's lower-left
        /// corner at pixelRect.x, pixelRect.y).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect r = pixelRect;
            Vector2 t = HalfTangents();
            float u = r.width > 0 ? (pos.x - r.x) / r.width * 2f - 1f : 0f;
            float v = r.height > 0 ? (pos.y - r.y) / r.height * 2f - 1f : 0f;
            Vector3 lView = new Vector3(u * t.x, v * t.y, 1f); // camera space at depth 1
            Quaternion lRot = transform.rotation;
            return new Ray(transform.position + lRot * (lView * mNear), lRot * lView);
        }

        /// <summary>Screen pixels x, y (with the viewport offset); z is the depth along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector2 t = HalfTangents();
            Vector3 lView = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float u = lView.x / (lView.z * t.x), v = lView.y / (lView.z * t.y);
            return new Vector3(r.x + (u + 1f) * 0.5f * r.width, r.y + (v + 1f) * 0.5f * r.height, lView.z);
        }
    }
}
