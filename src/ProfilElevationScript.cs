/*
 * Draws a track's elevation profile on a shader-drawn chart. Setup builds the chart once and hides
 * the panel. SetProfile then samples terrain altitudes under the track, converts the track to GPS
 * coordinates, and plots altitude against cumulative distance, spreading the work over several
 * frames. The altitude axis is padded and snapped to multiples of 50, and GetAltitude reads the
 * altitudes kept from the last profile.
 */
using UnityEngine; 
using UnityEngine.UI;
using System.Collections;

public class ProfilElevationScript : MonoBehaviour
{
	// Number of horizontal divisions of background
	public int m_Max_X_Divisions = 6;
	// Number of vertical divisions of background
	public int m_Max_Y_Divisions = 4;

    private Kalkin.ShaderChart m_Chart;
	public Material m_CurveMaterial;
    private Image m_Image;
    public SliderScript sliderScript;

    public SimuButtonScript simuButtons;

    public Button SpeedButton;


    private float[] mAltitudes;

	public float GetAltitude(int pIndex)
	{
		// An out-of-range index is clamped to the first or last sample; for example, -3 returns
		// the first altitude.
		pIndex = Mathf.Clamp(pIndex, 0, mAltitudes.Length - 1);
		return mAltitudes[pIndex];
	}
    public void Hide() 
	{
		gameObject.SetActive(false);
	}
	public void Show() 
	{
		gameObject.SetActive(true);
	}

	public void SetProfile(Vector3[] track)
	{
		if(track == null || track.Length < 2)
		{
			return;
		}
		// The coroutine runs on CoroutineObject's instance rather than on this component, so it
		// does not depend on this panel's GameObject, which Setup leaves inactive.
		CoroutineObject.GetInstance().StartCoroutine(SettingProfile(track));
	}
	IEnumerator SettingProfile(Vector3[] track)
	{
		mAltitudes = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(track);

		yield return null;

		GPSCoords[] lGPSCoord = BaseApplication.GetInstance().CoordSystem.WorldToGPS(track);
       
		yield return null;

        float lDist = 0f;

		// mAltitudes and lGPSCoord are read with the same index, one entry per track point.
		float lMin = mAltitudes[0];
		float lMax = mAltitudes[0];

		for (int i = 1; i < lGPSCoord.Length; i++)
		{
			// lDist is the sum of straight-line distances between consecutive points, divided by
			// 1000, and becomes the length of the x axis.
			lDist += Vector3.Distance(lGPSCoord[i - 1].ToVector3(), lGPSCoord[i].ToVector3()) / 1000f;
			if(mAltitudes[i] > lMax)
			{
				lMax = mAltitudes[i];
			}
			if(mAltitudes[i] < lMin)
			{
				lMin = mAltitudes[i];
			}
		}//Calcul Distance and min and max of profile

		yield return null;

		//Ajout d'un espace vide de 20% autour du profil
		float lDelta = (lMax - lMin) * 0.2f;
		float lMinValSup = Mathf.Max(0f, lMin - lDelta);
		float lMaxValSup = lMax + lDelta;
		//Minimum value (==0, multiple de 10, multiple de 50, and not==min), Maximum value (multiple de 10, multiple de 50, and != max)
		lMinValSup = Mathf.Max(0f, Mathf.Floor(lMinValSup / 10f));
		lMinValSup = Mathf.Max(0f, Mathf.Floor(lMinValSup / 5f)) * 5f;
		lMinValSup = lMinValSup * 10f;
		if(lMinValSup > lMin)
		{
			lMinValSup = Mathf.Max(0f, lMinValSup - 50f);
		}

		// The maximum is rounded up to a multiple of 10, then down to a multiple of 50, and gains
		// 50 if the result falls below the highest altitude.
		lMaxValSup = Mathf.Ceil(lMaxValSup / 10f);
		lMaxValSup = Mathf.Floor(lMaxValSup / 5f) * 5f;
		lMaxValSup = lMaxValSup * 10f;
		if(lMaxValSup < lMax)
		{
			lMaxValSup = lMaxValSup + 50f;
		}

		// A flat route would give a zero span and divide by zero, so it falls back to 50 m on
		// either side.
		if(lMaxValSup - lMinValSup <= 0)
		{
			lMinValSup = Mathf.Max(0f, lMin - 50f);
			lMaxValSup = lMax + 50f;
		}
		else if(((lMaxValSup - lMinValSup) / 2f) % 10f != 0)
		{
			// When half the span is not a multiple of 10, 50 is taken from whichever end has room
			// below the lowest altitude or above the highest; otherwise 50 is added at the top.
			if(lMinValSup + 50f < lMin)
			{
				lMinValSup -= 50f;
			}
			else if(lMaxValSup - 50f > lMax)
			{
				lMaxValSup -= 50f;
			}
			else
			{
				lMaxValSup += 50f;
			}
		}//Traitement des valeurs des chiffres à afficher sur les axes

		if (m_Chart)
		{
			if(m_Image.material != m_Chart.m_Material)
			{
				m_Image.material = m_Chart.m_Material;
			}
			
			m_Chart.m_Positions.Clear();
			float acc = 0f;

			float lDeltaVal = lMaxValSup - lMinValSup;

			// Each point has x as the fraction of total distance travelled and y as the altitude's
			// place between the axis bounds, both running from 0 to 1. The first point sits at x =
			// 0.
			m_Chart.m_Positions.Add(new Vector2(0f, (mAltitudes[0] - lMinValSup) / lDeltaVal));

            for (int i = 1; i < lGPSCoord.Length; i++)
			{
				acc += (Vector3.Distance(lGPSCoord[i - 1].ToVector3(), lGPSCoord[i].ToVector3()) / 1000f) / lDist;
				m_Chart.m_Positions.Add(new Vector2(acc, (mAltitudes[i] - lMinValSup) / lDeltaVal));
            }

			// SetAmplitud receives the ranges in real units, which are used for the axis captions.
			m_Chart.SetAmplitud(0f, lDist, lMinValSup, lMaxValSup, m_Max_X_Divisions, m_Max_Y_Divisions);
			m_Chart.DrawCaptions();
		}

		yield return null;


		if(m_Chart)
		{
			// The texture is created one frame after the positions are set, and SetAllDirty makes
			// the Image redraw with it.
			m_Chart.CreateTexture();

			if(m_Image)
			{
				m_Image.SetAllDirty();
			}
		}
    }

	public void Setup()
	{
		// The chart scales with the screen width, 1 at 1920 pixels.
		float lFactor = Screen.width / 1920f;

		Transform lFrame = transform.Find("BackgroundSmartChart");

		GameObject lGO = new GameObject("ShaderChart");
		RectTransform lRT = lGO.AddComponent<RectTransform>();
		lRT.SetParent(lFrame);
		lRT.anchorMin = Vector2.zero;
		lRT.anchorMax = Vector2.zero;
		lRT.pivot = Vector2.zero;
		// The chart area is 1240 by 123 units, anchored at the frame's bottom-left corner and
		// offset by 90 and 38, and is then scaled with the screen.
		lRT.anchoredPosition3D = new Vector3(90f, 38f, 0f);
		lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1240f);
		lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 123f);

		lRT.localScale = Vector3.one * lFactor;

		m_Chart = lGO.AddComponent<Kalkin.ShaderChart>();
		m_Chart.m_Material = m_CurveMaterial;
		m_Chart.m_LineType = Kalkin.ShaderChart.LineType.Segments;
		m_Chart.m_UseTransparency = true;
		m_Chart.m_XRes = 4096;
		m_Chart.m_YRes = 4096;
		m_Chart.m_TextDeltaX = 0.1f;
		m_Chart.m_TextDeltaY = 0.045f;
		m_Chart.m_RotX = 0f;
		m_Chart.m_RenderingZone = lFrame.GetComponent<RectTransform>();

		m_Image = lFrame.GetComponent<Image>(); 

        Style lStyle = Style.GetStyle("ProfilElevation");
        m_CurveMaterial.SetColor("_CurveColor", lStyle.GetColor("profil-line-color"));
		m_CurveMaterial.SetColor("_BottomColorA", lStyle.GetColor("bottomColorA"));
		m_CurveMaterial.SetColor("_BottomColorB", lStyle.GetColor("bottomColorB"));
        Rect lRect = m_Image.GetPixelAdjustedRect();
		// _ImageTexelSize holds the reciprocal of the frame image's pixel width and height,
		// followed by that width and height themselves.
		m_CurveMaterial.SetVector("_ImageTexelSize", new Vector4(1f / lRect.width, 1f / lRect.height, lRect.width, lRect.height));

        Hide();
	}

	public void UpdateLanguage()
	{
        // Each simulation button's label is reloaded from its LanguageManager key.
        Transform buttons = transform.Find("SimuMenu/Buttons");
        buttons.Find("Pause/Text").GetComponent<Text>().text = LanguageManager.GetValue("Profil_Pause");
        buttons.Find("Reprendre/Text").GetComponent<Text>().text = LanguageManager.GetValue("Profil_Restart");
        buttons.Find("Demarrer/Text").GetComponent<Text>().text = LanguageManager.GetValue("Profil_Start");
        buttons.Find("Arreter/Text").GetComponent<Text>().text = LanguageManager.GetValue("Profil_Stop");
    }
}
