using System;
using System.Collections.Generic;
using System.Globalization;
using QRCoder;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Conversions and object creation shared by the menus and modules.
/// </summary>
public static class Utils
{
    /// <summary>
    /// "(r, g, b[, a])" in 0..1; the alpha defaults to 1.
    /// </summary>
    public static Color Str2Color(string pValue)
    {
        float[] lValues = ParseFloats(pValue);
        if (lValues == null || lValues.Length < 3)
        {
            Debug.LogWarning("Not a colour : " + pValue);
            return Color.white;
        }
        return new Color(lValues[0], lValues[1], lValues[2], lValues.Length > 3 ? lValues[3] : 1f);
    }

    /// <summary>
    /// [x, y, z] or "(x, y, z)".
    /// </summary>
    public static Vector3 Str2Vec3(JSONNode pNode)
    {
        if (pNode.Count >= 3)
        {
            return new Vector3(pNode[0].AsFloat, pNode[1].AsFloat, pNode[2].AsFloat);
        }
        float[] lValues = ParseFloats(pNode.Value);
        if (lValues == null || lValues.Length < 3)
        {
            Debug.LogWarning("Not a vector : " + pNode.Value);
            return Vector3.zero;
        }
        return new Vector3(lValues[0], lValues[1], lValues[2]);
    }

    private static float[] ParseFloats(string pValue)
    {
        if (string.IsNullOrEmpty(pValue))
        {
            return null;
        }
        string[] lParts = pValue.Trim().TrimStart('(').TrimEnd(')').Split(',');
        float[] lValues = new float[lParts.Length];
        for (int i = 0; i < lParts.Length; i++)
        {
            if (!float.TryParse(lParts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lValues[i]))
            {
                return null;
            }
        }
        return lValues;
    }

    /// <summary>
    /// Instantiates the view and returns its component of that type (an interface too); null, with
    /// no object left, when the view or the component is missing.
    /// </summary>
    public static Component CreateObjectWithInterface(string pTemplate, Type pType, out GameObject pObject)
    {
        pObject = null;
        GameObject lPrefab = string.IsNullOrEmpty(pTemplate) ? null : Resources.Load<GameObject>(pTemplate);
        if (lPrefab == null || lPrefab.GetComponent(pType) == null)
        {
            return null;
        }
        pObject = UnityEngine.Object.Instantiate(lPrefab);
        return pObject.GetComponent(pType);
    }

    public static T CreateObjectWithComponent<T>(string pTemplate) where T : Component
    {
        GameObject lObject;
        return CreateObjectWithInterface(pTemplate, typeof(T), out lObject) as T;
    }

    /// <summary>
    /// Whether the mouse is over a UI graphic.
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData lEventData = new PointerEventData(EventSystem.current);
        lEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> lResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(lEventData, lResults);
        return lResults.Count > 0;
    }

    /// <summary>
    /// The values of a JSON array as strings; an empty list for a missing node.
    /// </summary>
    public static List<string> CreateListFromJSONTable(JSONNode pNode)
    {
        List<string> lList = new List<string>();
        if (pNode != null)
        {
            for (int i = 0; i < pNode.Count; i++)
            {
                lList.Add(pNode[i].Value);
            }
        }
        return lList;
    }

    /// <summary>
    /// The QR code of the text as a sprite of pSize pixels: dark modules in pDark on pLight.
    /// </summary>
    public static Sprite StringToQRCode(string pText, Color pLight, Color pDark, int pSize)
    {
        QRCodeData lData = new QRCodeGenerator().CreateQrCode(pText ?? "", QRCodeGenerator.ECCLevel.Q);
        int lModules = lData.ModuleMatrix.Count;
        Texture2D lTexture = new Texture2D(pSize, pSize);
        for (int y = 0; y < pSize; y++)
        {
            for (int x = 0; x < pSize; x++)
            {
                // Texture rows go upward while the matrix rows go downward.
                bool lDark = lData.ModuleMatrix[lModules - 1 - y * lModules / pSize][x * lModules / pSize];
                lTexture.SetPixel(x, y, lDark ? pDark : pLight);
            }
        }
        lTexture.Apply();
        Sprite lSprite = Sprite.Create(lTexture, new Rect(0, 0, pSize, pSize), new Vector2(0.5f, 0.5f));
        // Named after its text, so that a screen listing tells which code is shown.
        lSprite.name = "QR " + pText;
        return lSprite;
    }
}
