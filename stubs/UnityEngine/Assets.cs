// Stand-in for the Unity engine, written for this project (not Unity's code): the asset types
// (textures, sprites, fonts, shaders, materials, meshes) and AnimationCurve. Nothing is drawn;
// they keep the values the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        void Resize(int pWidth, int pHeight)
        {
            width = pWidth;
            height = pHeight;
            mPixels = new Color[Math.Max(0, pWidth) * Math.Max(0, pHeight)];
        }

        /// <summary>Reads only the size in a PNG (IHDR) or JPEG (SOF0/SOF2) header; pixels start clear.
        /// Other data returns false and leaves the texture as it was.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ReadPngSize(data, out int lW, out int lH) && !ReadJpegSize(data, out lW, out lH)) return false;
            Resize(lW, lH);
            return true;
        }

        static int BigEndian(byte[] d, int i, int count)
        {
            int v = 0;
            for (int k = 0; k < count; k++) v = (v << 8) | d[i + k];
            return v;
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] lSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d == null || d.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (d[i] != lSignature[i]) return false;
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i < d.Length)
            {
                if (d[i] != 0xFF) return false;
                while (i < d.Length && d[i] == 0xFF) i++; // fill bytes
                if (i >= d.Length) return false;
                int lMarker = d[i++];
                if (lMarker == 0x01 || (lMarker >= 0xD0 && lMarker <= 0xD7)) continue; // no length
                if (lMarker == 0xD9 || lMarker == 0xDA || i + 2 > d.Length) return false; // no frame before the scan
                int lLength = BigEndian(d, i, 2);
                if (lMarker == 0xC0 || lMarker == 0xC2)
                {
                    if (i + 7 > d.Length) return false;
                    h = BigEndian(d, i + 3, 2);
                    w = BigEndian(d, i + 5, 2);
                    return w > 0 && h > 0;
                }
                if (lLength < 2) return false;
                i += lLength;
            }
            return false;
        }

        // Coordinates outside the texture wrap around (the default Repeat wrap mode).
        int Index(int x, int y)
        {
            x %= width; if (x < 0) x += width;
            y %= height; if (y < 0) y += height;
            return y * width + x;
        }
        public void SetPixel(int x, int y, Color color) { if (mPixels.Length > 0) mPixels[Index(x, y)] = color; }
        /// <summary>
        /// The body is empty in this stub, whereas Unity's Apply uploads the pixels set since the
        /// last call to the GPU; here SetPixel already stores them and nothing else follows.
        /// </summary>
        public void Apply() { }

        internal override Object CloneAsset()
        {
            var lCopy = (Texture2D)base.CloneAsset();
            lCopy.mPixels = (Color[])mPixels.Clone();
            return lCopy;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot and pixelsPerUnit arguments are ignored in this stub, unlike Unity, which
            // keeps them on the sprite (pivot, pixelsPerUnit) and uses them to size and place it.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Font : Object
    {
    }

    /// <summary>No shader code: a named placeholder, the same object for the same name.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            // Any name gives a shader here, and repeated calls give the same object, unlike Unity,
            // whose Shader.Find returns null when no shader of that name is found.
            if (!sShaders.TryGetValue(name, out var lShader) || lShader == null)
                sShaders[name] = lShader = new Shader { name = name };
            return lShader;
        }
    }

    /// <summary>Properties live in dictionaries by name; color is "_Color" and mainTexture "_MainTex".</summary>
    public class Material : Object
    {
        Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            if (ReferenceEquals(shader, null)) throw new ArgumentNullException(nameof(shader));
            this.shader = shader;
            mColors["_Color"] = Color.white; // the usual shader default
        }
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException(nameof(source));
            name = source.name;
            source.CopyTo(this);
        }

        void CopyTo(Material pTarget)
        {
            pTarget.shader = shader;
            pTarget.mTextures = new Dictionary<string, Texture>(mTextures);
            pTarget.mColors = new Dictionary<string, Color>(mColors);
            pTarget.mVectors = new Dictionary<string, Vector4>(mVectors);
            pTarget.mFloats = new Dictionary<string, float>(mFloats);
        }

        internal override Object CloneAsset()
        {
            var lCopy = (Material)base.CloneAsset();
            CopyTo(lCopy);
            return lCopy;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { mTextures[name] = value; }
        public Texture GetTexture(string name) { return mTextures.TryGetValue(name, out var t) ? t : null; }
        public void SetColor(string name, Color value) { mColors[name] = value; }
        public Color GetColor(string name) { return mColors.TryGetValue(name, out var c) ? c : default; }
        public void SetVector(string name, Vector4 value) { mVectors[name] = value; }
        public void SetFloat(string name, float value) { mFloats[name] = value; }
    }

    /// <summary>As in Unity, the array getters return copies and the setters copy, so changing a
    /// returned array does nothing until it is assigned back.</summary>
    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
        Vector4[] mTangents = new Vector4[0];
        int[] mTriangles = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
        public Vector2[] uv { get { return Copy(mUv); } set { if (Fits(value, "uv")) mUv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(mUv2); } set { if (Fits(value, "uv2")) mUv2 = Copy(value); } }
        public Vector4[] tangents { get { return Copy(mTangents); } set { if (Fits(value, "tangents")) mTangents = Copy(value); } }

        /// <summary>Indices must exist among the vertices; assigning recalculates the bounds.</summary>
        public int[] triangles
        {
            get { return Copy(mTriangles); }
            set
            {
                int[] lTris = Copy(value);
                if (lTris.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in lTris)
                    if (i < 0 || i >= mVertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                mTriangles = lTris;
                RecalculateBounds();
            }
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        bool Fits(Array a, string pWhat)
        {
            if (a == null || a.Length == 0 || a.Length == mVertices.Length) return true;
            Debug.LogError("Mesh." + pWhat + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public void Clear()
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0];
            mUv = new Vector2[0]; mUv2 = new Vector2[0];
            mTangents = new Vector4[0]; mTriangles = new int[0];
            bounds = default;
        }

        /// <summary>Each vertex gets the normalized sum of its triangles' area-weighted normals
        /// (clockwise triangles face the viewer, as in Unity).</summary>
        public void RecalculateNormals()
        {
            var lNormals = new Vector3[mVertices.Length];
            for (int t = 0; t + 2 < mTriangles.Length; t += 3)
            {
                int a = mTriangles[t], b = mTriangles[t + 1], c = mTriangles[t + 2];
                Vector3 n = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                lNormals[a] += n; lNormals[b] += n; lNormals[c] += n;
            }
            for (int i = 0; i < lNormals.Length; i++) lNormals[i] = lNormals[i].normalized;
            mNormals = lNormals;
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = default; return; }
            var lBounds = new Bounds(mVertices[0], Vector3.zero);
            foreach (var v in mVertices) lBounds.Encapsulate(v);
            bounds = lBounds;
        }

        /// <summary>
        /// Nothing happens in this stub; in Unity the data goes to the GPU, and with
        /// markNoLongerReadable true the CPU copy is freed so the mesh's arrays can no longer be
        /// read from scripts.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    /// <summary>Keys sorted by time.</summary>
    public class AnimationCurve
    {
        readonly List<(float time, float value)> mKeys = new List<(float, float)>();

        /// <summary>Returns the new key's index, or -1 when a key already has that time.</summary>
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < mKeys.Count && mKeys[i].time < time) i++;
            if (i < mKeys.Count && mKeys[i].time == time) return -1;
            mKeys.Insert(i, (time, value));
            return i;
        }

        internal AnimationCurve Copy()
        {
            var lCopy = new AnimationCurve();
            lCopy.mKeys.AddRange(mKeys);
            return lCopy;
        }
    }
}
