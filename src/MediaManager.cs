/*
 * Loads textures, sprites, meshes, video paths and bundle views from the streaming assets through
 * one instance, made on the first GetInstance call. FullPath turns a relative path into a full
 * one, or into null when the path is empty or the file is missing, and the texture, sprite, mesh
 * and video loaders pass that null on. Textures and sprites are cached by the path as given, so a
 * repeated call returns the same object. GetSprite builds on GetTexture, so both caches fill
 * together. Meshes are read again on each call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the media the data and styles name, from the streaming assets; a missing file gives null.
/// </summary>
public class MediaManager
{
    private static readonly string[] cVideoExtensions = { ".mp4", ".webm", ".mov", ".avi", ".ogv" };

    private static MediaManager mInstance;

    private Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();
    private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

    public static MediaManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new MediaManager();
        }
        return mInstance;
    }

    private static string FullPath(string pPath)
    {
        if (string.IsNullOrEmpty(pPath))
        {
            return null;
        }
        string lPath = Path.Combine(Application.streamingAssetsPath, pPath);
        return File.Exists(lPath) ? lPath : null;
    }

    public Texture2D GetTexture(string pPath)
    {
        // The cache is checked before the disk, but a missing file is never cached, so each later
        // call for it checks the disk again.
        if (pPath != null && mTextures.ContainsKey(pPath))
        {
            return mTextures[pPath];
        }
        string lPath = FullPath(pPath);
        if (lPath == null)
        {
            return null;
        }
        // The 2×2 size is replaced by LoadImage with the size read from the image bytes.
        Texture2D lTexture = new Texture2D(2, 2);
        lTexture.LoadImage(File.ReadAllBytes(lPath));
        lTexture.name = pPath;
        mTextures[pPath] = lTexture;
        return lTexture;
    }

    public Sprite GetSprite(string pPath)
    {
        if (pPath != null && mSprites.ContainsKey(pPath))
        {
            return mSprites[pPath];
        }
        Texture2D lTexture = GetTexture(pPath);
        if (lTexture == null)
        {
            return null;
        }
        // The sprite covers the whole texture, with its pivot at the centre.
        Sprite lSprite = Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
        lSprite.name = pPath;
        mSprites[pPath] = lSprite;
        return lSprite;
    }

    /// <summary>
    /// The video file's path, for a VideoPlayer's url.
    /// </summary>
    public string GetVideo(string pPath)
    {
        return FullPath(pPath);
    }

    public bool IsVideo(string pPath)
    {
        // The extension is lowercased before the lookup, so "clip.MP4" gives ".mp4" and counts as
        // a video.
        return !string.IsNullOrEmpty(pPath) && System.Array.IndexOf(cVideoExtensions, Path.GetExtension(pPath).ToLowerInvariant()) >= 0;
    }

    /// <summary>
    /// A mesh from a small OBJ file (v and f lines).
    /// </summary>
    public Mesh GetMesh(string pPath)
    {
        string lPath = FullPath(pPath);
        if (lPath == null)
        {
            return null;
        }
        List<Vector3> lVertices = new List<Vector3>();
        List<int> lTriangles = new List<int>();
        foreach (string lLine in File.ReadAllLines(lPath))
        {
            // A null separator splits on any whitespace. Lines with fewer than four words, such as
            // blank lines or "vt u v", match neither branch and are skipped.
            string[] lParts = lLine.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            if (lParts.Length >= 4 && lParts[0] == "v")
            {
                lVertices.Add(new Vector3(ParseFloat(lParts[1]), ParseFloat(lParts[2]), ParseFloat(lParts[3])));
            }
            else if (lParts.Length >= 4 && lParts[0] == "f")
            {
                // A face of n corners is a fan of n - 2 triangles; "3/1/2" keeps the vertex index.
                for (int i = 2; i < lParts.Length - 1; i++)
                {
                    // OBJ indices start at 1. For "f 1 2 3 4" the fan gives triangles (0,1,2) and
                    // (0,2,3).
                    lTriangles.Add(int.Parse(lParts[1].Split('/')[0]) - 1);
                    lTriangles.Add(int.Parse(lParts[i].Split('/')[0]) - 1);
                    lTriangles.Add(int.Parse(lParts[i + 1].Split('/')[0]) - 1);
                }
            }
        }
        Mesh lMesh = new Mesh();
        lMesh.name = pPath;
        lMesh.vertices = lVertices.ToArray();
        lMesh.triangles = lTriangles.ToArray();
        // Normals are computed from the faces, since vn lines are not read.
        lMesh.RecalculateNormals();
        return lMesh;
    }

    /// <summary>
    /// A view from the streaming assets folder of that name.
    /// </summary>
    public GameObject GetGameObject(string pBundle, string pName)
    {
        string lFolder = Path.Combine(Application.streamingAssetsPath, pBundle);
        if (!Directory.Exists(lFolder))
        {
            return null;
        }
        return AssetBundle.LoadFromFile(lFolder).LoadAsset<GameObject>(pName);
    }

    private static float ParseFloat(string pValue)
    {
        // The invariant culture reads "1.5" the same under any system locale.
        return float.Parse(pValue, CultureInfo.InvariantCulture);
    }
}
