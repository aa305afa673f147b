using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kalkin
{
    /// <summary>
    /// A curve drawn by a shader: the points (m_Positions, x and y in 0..1) are handed to
    /// m_Material as a texture of one row whose red channel holds the curve's height at each
    /// column; the axis captions are Text objects in m_RenderingZone, placed around this
    /// object's rect (the plotting area).
    /// </summary>
    public class ShaderChart : MonoBehaviour
    {
        /// <summary>
        /// How the points are joined.
        /// </summary>
        public enum LineType
        {
            Segments
        }

        #region Attributes/Parameters
        /// <summary>
        /// Width of the curve texture at most, whatever m_XRes asks for.
        /// </summary>
        const int cMaxTextureWidth = 256;
        const int cCaptionFontSize = 14;
        const float cCaptionWidth = 80;
        const float cCaptionHeight = 20;
        const string cCaptionPrefix = "ChartCaption";
        #endregion

        #region public attributes
        /// <summary>
        /// The material that draws the curve; it receives _CurveTex, _CurvePointCount, _LineType
        /// and _UseTransparency.
        /// </summary>
        public Material m_Material;
        public LineType m_LineType = LineType.Segments;
        public bool m_UseTransparency;
        /// <summary>
        /// Columns asked for the curve texture (capped to cMaxTextureWidth).
        /// </summary>
        public int m_XRes = cMaxTextureWidth;
        /// <summary>
        /// Levels of height the curve texture keeps.
        /// </summary>
        public int m_YRes = cMaxTextureWidth;
        /// <summary>
        /// Gap between the altitude captions and the left of the plotting area, as a part of its
        /// height.
        /// </summary>
        public float m_TextDeltaX;
        /// <summary>
        /// Gap between the distance captions and the bottom of the plotting area, as a part of
        /// its height.
        /// </summary>
        public float m_TextDeltaY;
        /// <summary>
        /// Rotation of the distance captions, in degrees.
        /// </summary>
        public float m_RotX;
        /// <summary>
        /// Where the captions go.
        /// </summary>
        public RectTransform m_RenderingZone;
        /// <summary>
        /// The curve: x the part of the distance (0..1), y the part of the altitude range (0..1).
        /// </summary>
        public List<Vector2> m_Positions = new List<Vector2>();
        #endregion

        private float mXMin;
        private float mXMax = 1;
        private float mYMin;
        private float mYMax = 1;
        private int mXDivisions = 1;
        private int mYDivisions = 1;
        private List<GameObject> mCaptions = new List<GameObject>();
        private Texture2D mCurveTexture;

        #region public methods
        /// <summary>
        /// Sets the axes: distance from pXMin to pXMax (km) in pXDivisions steps, altitude from
        /// pYMin to pYMax (m) in pYDivisions steps.
        /// </summary>
        public void SetAmplitud(float pXMin, float pXMax, float pYMin, float pYMax, int pXDivisions, int pYDivisions)
        {
            mXMin = pXMin;
            mXMax = pXMax;
            mYMin = pYMin;
            mYMax = pYMax;
            mXDivisions = Mathf.Max(1, pXDivisions);
            mYDivisions = Mathf.Max(1, pYDivisions);
        }

        /// <summary>
        /// Writes the axis captions in m_RenderingZone, replacing the previous ones: one distance
        /// caption per x division mark ("2.5 km") under the plotting area and one altitude caption
        /// per y division mark ("850 m") on its left.
        /// </summary>
        public void DrawCaptions()
        {
            foreach (GameObject lOld in mCaptions)
            {
                if (lOld != null)
                {
                    Destroy(lOld);
                }
            }
            mCaptions.Clear();

            RectTransform lZone = m_RenderingZone != null ? m_RenderingZone : transform.parent as RectTransform;
            RectTransform lPlot = transform as RectTransform;
            if (lZone == null || lPlot == null)
            {
                Debug.LogWarning("ShaderChart : no zone for the captions");
                return;
            }

            // The plotting area's corners in the zone's space (origin at the zone's pivot).
            Vector3[] lCorners = new Vector3[4];
            lPlot.GetWorldCorners(lCorners);
            Vector3 lBottomLeft = lZone.InverseTransformPoint(lCorners[0]);
            Vector3 lTopRight = lZone.InverseTransformPoint(lCorners[2]);
            float lWidth = lTopRight.x - lBottomLeft.x;
            float lHeight = lTopRight.y - lBottomLeft.y;

            Font lFont = null;
            Color lColor = Color.black;
            Style lStyle = Style.GetStyle("ProfilElevation");
            if (lStyle.InfoExist("font"))
            {
                lFont = Resources.Load<Font>("Fonts/" + lStyle.GetString("font"));
            }
            if (lStyle.InfoExist("text-color"))
            {
                lColor = lStyle.GetColor("text-color");
            }

            for (int i = 0; i <= mXDivisions; i++)
            {
                float lPart = (float)i / mXDivisions;
                float lValue = Mathf.Lerp(mXMin, mXMax, lPart);
                Text lCaption = CreateCaption(lZone, lValue.ToString("0.#") + " km", new Vector2(0.5f, 1), TextAnchor.UpperCenter, lFont, lColor);
                lCaption.rectTransform.anchoredPosition = new Vector2(lBottomLeft.x + lWidth * lPart, lBottomLeft.y - m_TextDeltaY * lHeight);
                lCaption.rectTransform.localEulerAngles = new Vector3(0, 0, m_RotX);
            }
            for (int i = 0; i <= mYDivisions; i++)
            {
                float lPart = (float)i / mYDivisions;
                float lValue = Mathf.Lerp(mYMin, mYMax, lPart);
                Text lCaption = CreateCaption(lZone, Mathf.RoundToInt(lValue) + " m", new Vector2(1, 0.5f), TextAnchor.MiddleRight, lFont, lColor);
                lCaption.rectTransform.anchoredPosition = new Vector2(lBottomLeft.x - m_TextDeltaX * lHeight, lBottomLeft.y + lHeight * lPart);
            }
        }

        /// <summary>
        /// Makes the curve texture from m_Positions and gives it to m_Material: one row of
        /// min(m_XRes, 256) columns, the red channel of each the curve's y (0..1, in m_YRes
        /// levels) at that x, joined by segments between the points.
        /// </summary>
        public void CreateTexture()
        {
            int lWidth = Mathf.Clamp(m_XRes, 2, cMaxTextureWidth);
            List<Vector2> lPoints = new List<Vector2>(m_Positions);
            lPoints.Sort((a, b) => a.x.CompareTo(b.x));

            Texture2D lTexture = new Texture2D(lWidth, 1);
            lTexture.name = "ShaderChart_Curve";
            for (int i = 0; i < lWidth; i++)
            {
                float lY = Mathf.Clamp01(CurveAt(lPoints, (float)i / (lWidth - 1)));
                if (m_YRes > 1)
                {
                    // The height is kept to m_YRes levels, the vertical resolution asked for.
                    lY = Mathf.Round(lY * (m_YRes - 1)) / (m_YRes - 1);
                }
                lTexture.SetPixel(i, 0, new Color(lY, 0, 0, 1));
            }
            lTexture.Apply();
            mCurveTexture = lTexture;

            if (m_Material == null)
            {
                Debug.LogWarning("ShaderChart : no material for the curve");
                return;
            }
            m_Material.SetTexture("_CurveTex", mCurveTexture);
            m_Material.SetFloat("_CurvePointCount", lWidth);
            m_Material.SetFloat("_LineType", (float)m_LineType);
            m_Material.SetFloat("_UseTransparency", m_UseTransparency ? 1 : 0);
        }
        #endregion

        #region private methods
        /// <summary>
        /// The curve's y at pX, on the segment between the points around it (the first or last
        /// point's y beyond them; 0 without points).
        /// </summary>
        private static float CurveAt(List<Vector2> pPoints, float pX)
        {
            if (pPoints.Count == 0)
            {
                return 0;
            }
            if (pX <= pPoints[0].x)
            {
                return pPoints[0].y;
            }
            for (int i = 1; i < pPoints.Count; i++)
            {
                if (pX <= pPoints[i].x)
                {
                    float lSpan = pPoints[i].x - pPoints[i - 1].x;
                    float lT = lSpan > 0 ? (pX - pPoints[i - 1].x) / lSpan : 1;
                    return Mathf.Lerp(pPoints[i - 1].y, pPoints[i].y, lT);
                }
            }
            return pPoints[pPoints.Count - 1].y;
        }

        private Text CreateCaption(RectTransform pZone, string pValue, Vector2 pPivot, TextAnchor pAlignment, Font pFont, Color pColor)
        {
            GameObject lGo = new GameObject(cCaptionPrefix, typeof(RectTransform));
            lGo.layer = 5;
            RectTransform lRect = lGo.GetComponent<RectTransform>();
            lRect.SetParent(pZone, false);
            // Anchored at the zone's pivot, so anchoredPosition is a point of the zone's space.
            lRect.anchorMin = pZone.pivot;
            lRect.anchorMax = pZone.pivot;
            lRect.pivot = pPivot;
            lRect.sizeDelta = new Vector2(cCaptionWidth, cCaptionHeight);
            lRect.localScale = Vector3.one;

            Text lText = lGo.AddComponent<Text>();
            if (pFont != null)
            {
                lText.font = pFont;
            }
            lText.fontSize = cCaptionFontSize;
            lText.color = pColor;
            lText.alignment = pAlignment;
            lText.text = pValue;
            mCaptions.Add(lGo);
            return lText;
        }
        #endregion
    }
}
