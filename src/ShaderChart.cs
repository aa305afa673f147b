using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kalkin
{
    /// <summary>
    /// A curve drawn by a shader: m_Positions go to m_Material as a one-row texture whose red
    /// channel is the curve's height at each column; the axis captions are Texts in
    /// m_RenderingZone around this object's rect (the plotting area).
    /// </summary>
    public class ShaderChart : MonoBehaviour
    {
        public enum LineType
        {
            Segments
        }

        #region Attributes/Parameters
        /// <summary>
        /// Width of the curve texture at most, whatever m_XRes asks for.
        /// </summary>
        const int cMaxTextureWidth = 256;
        #endregion

        #region public attributes
        /// <summary>
        /// Receives _CurveTex, _CurvePointCount, _LineType and _UseTransparency.
        /// </summary>
        public Material m_Material;
        public LineType m_LineType;
        public bool m_UseTransparency;
        /// <summary>
        /// Columns (capped) and height levels of the curve texture.
        /// </summary>
        public int m_XRes;
        public int m_YRes;
        /// <summary>
        /// Gaps of the altitude captions (left) and distance captions (below) from the plotting
        /// area, as parts of its height.
        /// </summary>
        public float m_TextDeltaX;
        public float m_TextDeltaY;
        /// <summary>
        /// Rotation of the distance captions, in degrees.
        /// </summary>
        public float m_RotX;
        public RectTransform m_RenderingZone;
        /// <summary>
        /// The curve, x ascending: x the part of the distance, y the part of the altitude range.
        /// </summary>
        public List<Vector2> m_Positions = new List<Vector2>();
        #endregion

        private float mXMin;
        private float mXMax;
        private float mYMin;
        private float mYMax;
        private int mXDivisions;
        private int mYDivisions;
        private List<GameObject> mCaptions = new List<GameObject>();

        #region public methods
        /// <summary>
        /// The axes: distance (km) and altitude (m) ranges, each in so many steps.
        /// </summary>
        public void SetAmplitud(float pXMin, float pXMax, float pYMin, float pYMax, int pXDivisions, int pYDivisions)
        {
            mXMin = pXMin;
            mXMax = pXMax;
            mYMin = pYMin;
            mYMax = pYMax;
            mXDivisions = pXDivisions;
            mYDivisions = pYDivisions;
        }

        /// <summary>
        /// Replaces the captions: one per distance mark ("2.5 km") under the plotting area, one
        /// per altitude mark ("850 m") on its left.
        /// </summary>
        public void DrawCaptions()
        {
            foreach (GameObject lOld in mCaptions)
            {
                Destroy(lOld);
            }
            mCaptions.Clear();

            // The plotting area's corners in the zone's space.
            Vector3[] lCorners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(lCorners);
            Vector3 lBottomLeft = m_RenderingZone.InverseTransformPoint(lCorners[0]);
            Vector3 lTopRight = m_RenderingZone.InverseTransformPoint(lCorners[2]);
            float lWidth = lTopRight.x - lBottomLeft.x;
            float lHeight = lTopRight.y - lBottomLeft.y;

            for (int i = 0; i <= mXDivisions; i++)
            {
                float lPart = (float)i / mXDivisions;
                Text lCaption = CreateCaption(Mathf.Lerp(mXMin, mXMax, lPart).ToString("0.#") + " km", new Vector2(0.5f, 1), TextAnchor.UpperCenter);
                lCaption.rectTransform.anchoredPosition = new Vector2(lBottomLeft.x + lWidth * lPart, lBottomLeft.y - m_TextDeltaY * lHeight);
                lCaption.rectTransform.localEulerAngles = new Vector3(0, 0, m_RotX);
            }
            for (int i = 0; i <= mYDivisions; i++)
            {
                float lPart = (float)i / mYDivisions;
                Text lCaption = CreateCaption(Mathf.RoundToInt(Mathf.Lerp(mYMin, mYMax, lPart)) + " m", new Vector2(1, 0.5f), TextAnchor.MiddleRight);
                lCaption.rectTransform.anchoredPosition = new Vector2(lBottomLeft.x - m_TextDeltaX * lHeight, lBottomLeft.y + lHeight * lPart);
            }
        }

        /// <summary>
        /// Gives m_Material the curve texture: min(m_XRes, 256) columns, the red of each the
        /// curve's y at that x in m_YRes levels, the points joined by segments.
        /// </summary>
        public void CreateTexture()
        {
            int lWidth = Mathf.Min(m_XRes, cMaxTextureWidth);
            Texture2D lTexture = new Texture2D(lWidth, 1);
            lTexture.name = "ShaderChart_Curve";
            for (int i = 0; i < lWidth; i++)
            {
                float lY = Mathf.Round(Mathf.Clamp01(CurveAt((float)i / (lWidth - 1))) * (m_YRes - 1)) / (m_YRes - 1);
                lTexture.SetPixel(i, 0, new Color(lY, 0, 0, 1));
            }
            lTexture.Apply();

            m_Material.SetTexture("_CurveTex", lTexture);
            m_Material.SetFloat("_CurvePointCount", lWidth);
            m_Material.SetFloat("_LineType", (float)m_LineType);
            m_Material.SetFloat("_UseTransparency", m_UseTransparency ? 1 : 0);
        }
        #endregion

        #region private methods
        /// <summary>
        /// The curve's y at pX: on the segment around it, or the first or last point's y beyond.
        /// </summary>
        private float CurveAt(float pX)
        {
            if (pX <= m_Positions[0].x)
            {
                return m_Positions[0].y;
            }
            for (int i = 1; i < m_Positions.Count; i++)
            {
                if (pX <= m_Positions[i].x)
                {
                    return Mathf.Lerp(m_Positions[i - 1].y, m_Positions[i].y, (pX - m_Positions[i - 1].x) / (m_Positions[i].x - m_Positions[i - 1].x));
                }
            }
            return m_Positions[m_Positions.Count - 1].y;
        }

        /// <summary>
        /// A caption anchored at the zone's pivot, so that its anchoredPosition is a point of the
        /// zone's space.
        /// </summary>
        private Text CreateCaption(string pValue, Vector2 pPivot, TextAnchor pAlignment)
        {
            GameObject lGo = new GameObject("ChartCaption", typeof(RectTransform));
            lGo.layer = 5;
            RectTransform lRect = lGo.GetComponent<RectTransform>();
            lRect.SetParent(m_RenderingZone, false);
            lRect.anchorMin = lRect.anchorMax = m_RenderingZone.pivot;
            lRect.pivot = pPivot;
            lRect.sizeDelta = new Vector2(80, 20);

            Style lStyle = Style.GetStyle("ProfilElevation");
            Text lText = lGo.AddComponent<Text>();
            lText.font = Resources.Load<Font>("Fonts/" + lStyle.GetString("font"));
            lText.fontSize = 14;
            lText.color = lStyle.GetColor("text-color");
            lText.alignment = pAlignment;
            lText.text = pValue;
            mCaptions.Add(lGo);
            return lText;
        }
        #endregion
    }
}
