/*
 * Keeps a camera position for each page URL and camera yaw, drawn from two tables. One holds
 * defaults computed at setup for four yaws; the other holds overrides that a user saves by key
 * press, which persist to a text file. Setup must run first: it sets the manager references,
 * creates the file, loads the overrides and fills the defaults. Lookups pick a table by the
 * camera's current yaw rounded to whole degrees, prefer an override over a default, and fall back
 * to the caller's value. Every change to an override rewrites the whole file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class POVModule : MonoBehaviour, IModule
{
	private string filepath;
	/// <summary>
	/// Overrides keyed by yaw, then by URL; loaded from and saved to the file.
	/// </summary>
	private Dictionary<int, Dictionary<string, Vector3>> camPositionsOverides = new Dictionary<int, Dictionary<string, Vector3>>();
    /// <summary>
    /// Defaults keyed the same way; built in Setup and never written to disk.
    /// </summary>
    private Dictionary<int, Dictionary<string, Vector3>> camPositions = new Dictionary<int, Dictionary<string, Vector3>>();
    private CameraManager mCamMng;
    private MenuManager mMenuMng;

    public IEnumerator Setup(List<DataNode> pNode = null)
	{
        //Get Managers
        mCamMng = BaseApplication.GetInstance().CameraMgr;
        mMenuMng = BaseApplication.GetInstance().MenuMgr;

        //Create pov folder if it doesn't exists
        DirectoryInfo projectRoot = Directory.GetParent(Directory.GetCurrentDirectory());
        // The folder is placed in the parent of the working directory. For example, a working
        // directory of /app/run gives /app/pov/pov.txt.
        filepath = Path.Combine(projectRoot.FullName, "pov");
        Directory.CreateDirectory(filepath);
        //Create pov.txt if it doesn't exists 
        filepath = Path.Combine(filepath, "pov.txt");
        if (!File.Exists(filepath))
        {
            // Dispose closes the stream that File.Create returns, so ReadOverrides can then open
            // the new empty file.
            File.Create(filepath).Dispose();
        }
        camPositions = new Dictionary<int, Dictionary<string, Vector3>>();
        //Retrieve all custom camera positions ( Overrided in POV Mode )
        ReadOverrides();

        //Save last camera angle value
        int lastCamAngle = GetCamRotation();

        //Init all pos with %90 angles incrementation
        int[] arrayofangles = {0,90,-180,-90};
        for (int i = 0; i < arrayofangles.Length; i++)
        {
            // The camera is turned to each yaw before positions are computed.
            // GetCamPositionToViewObject therefore runs under that rotation, and InitPosForURL
            // files its result under the yaw read back from the camera.
            mCamMng.transform.eulerAngles = new Vector3(mCamMng.transform.eulerAngles.x, arrayofangles[i], mCamMng.transform.eulerAngles.z);
            for (int k = 0; k < pNode.Count; k++)
            {
                if(pNode[k].MapObject != null) //Only if the node is a 3D Object
                    InitPosForURL(pNode[k].Url, pNode[k].MapObject.GetCamPositionToViewObject());
            }
        }
        //Re instance last camera angle value
        mCamMng.transform.eulerAngles = new Vector3(mCamMng.transform.eulerAngles.x, lastCamAngle, mCamMng.transform.eulerAngles.z);

        yield return null;
    }

    /// <summary>
    /// Mode 1 deactivates the GameObject, and Update only runs while it is active, so mode 1 also
    /// stops key handling. Any mode other than 0 or 1 changes nothing and returns false.
    /// </summary>
    public bool SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
                Activate();
                return true;
            case 1:
                Deactivate();
                return true;
            default:
                return false;
        }
    }

    public void UpdateModule()
    {
        // On key release, Space stores the camera's current position as the override for the
        // menu's current URL at the current yaw, and Delete removes that override.
        if (Input.GetKeyUp(KeyCode.Space))
        {
            OverrideAndSavePosForURL(((JalrobexMenuManager)mMenuMng).CurrentUrl, mCamMng.GetPos());
        }
        else if (Input.GetKeyUp(KeyCode.Delete))
        {
            EraseOverridePosForURL(((JalrobexMenuManager)mMenuMng).CurrentUrl);
        }
    }

    void Update()
    {
        UpdateModule();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    int GetCamRotation()
    {
        if (mCamMng != null)
        {
            // The yaw is rounded to the nearest degree, so 89.9 gives the 90 key and 359.9 the 0 key.
            return Mathf.RoundToInt(mCamMng.transform.eulerAngles.y) % 360;
        }
        return 0;
    }

    public void InitPosForURL(string url, Vector3 newCamPos)
    {
        // An existing entry is replaced, so a URL seen twice at the same yaw keeps the last
        // position.
        int camrotation = GetCamRotation();
        if (!camPositions.ContainsKey(camrotation))
        {
            camPositions.Add(camrotation, new Dictionary<string, Vector3> { { url, newCamPos } });
        }
        else
        {
            if (camPositions[camrotation].ContainsKey(url))
            {
                camPositions[camrotation][url] = newCamPos;
            }
            else
            {
                camPositions[camrotation].Add(url, newCamPos);
            }
        }
    }

    public void OverrideAndSavePosForURL(string url, Vector3 newCamPos)
    {
        if (string.IsNullOrEmpty(url))
        {
            // A null or empty URL is stored as "/", so the line written for it still has a
            // non-empty first field.
            url = "/";
        }

        int camrotation = GetCamRotation();
        if (!camPositionsOverides.ContainsKey(camrotation))
        {
            camPositionsOverides.Add(camrotation, new Dictionary<string, Vector3> { { url, newCamPos } });
        }
        else
        {
            if (camPositionsOverides[camrotation].ContainsKey(url))
            {
                camPositionsOverides[camrotation][url] = newCamPos;
            }
            else
            {
                camPositionsOverides[camrotation].Add(url, newCamPos);
            }
        }

        WriteCamPosOverrides();
    }

    public void EraseOverridePosForURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            url = "/";
        }
        int camrotation = GetCamRotation();
        if (camPositionsOverides.ContainsKey(camrotation))
        {
            if (camPositionsOverides[camrotation].ContainsKey(url))
            {
                camPositionsOverides[camrotation].Remove(url);
            }
        }

        WriteCamPosOverrides();
    }

    public Vector3 GetPosForURL(string url, Vector3 defaultValue)
    {
        int camrotation = GetCamRotation();
        // An override wins over a default for the same yaw and URL. A URL known only at other yaws
        // returns defaultValue.
        if (camPositionsOverides.ContainsKey(camrotation) && camPositionsOverides[camrotation].ContainsKey(url))
        {
            return camPositionsOverides[camrotation][url];
        }
        else if (camPositions.ContainsKey(camrotation) && camPositions[camrotation].ContainsKey(url))
        {
            return camPositions[camrotation][url];
        }
        else
        {
            return defaultValue;
        }
    }

    public bool GetPosForURL(string url, out Vector3 CamPos)
    {
        int camrotation = GetCamRotation();

        // Returns false, with CamPos left at Vector3.zero, when neither table has the URL at the
        // current yaw.
        CamPos = Vector3.zero;

        if (camPositionsOverides.ContainsKey(camrotation) && camPositionsOverides[camrotation].ContainsKey(url))
        {
            CamPos = camPositionsOverides[camrotation][url];
        }
        else if (camPositions.ContainsKey(camrotation) && camPositions[camrotation].ContainsKey(url))
        {
            CamPos = camPositions[camrotation][url];
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Parses one "url x y z yaw" entry per non-blank line, splitting on whitespace.
    /// </summary>
    void ReadOverrides()
    {
        Dictionary<int, Dictionary<string, Vector3>> overrideList = new Dictionary<int, Dictionary<string, Vector3>>();
        try
        {
            using (StreamReader lReader = new StreamReader(filepath))
            {
                while (lReader.Peek() >= 0)
                {
                    string[] lFields;
                    string lUrl;
                    Vector3 newpos;
                    string lLine;
                    int lCamRotation;
                    lLine = lReader.ReadLine().Trim();
                    if (lLine.Length > 0)
                    {
                        lCamRotation = 0;
                        // A line with exactly five fields takes its fifth as the yaw. Any other
                        // count keeps yaw 0 and reads only the first four fields.
                        if(lLine.Split(null).Length == 5)
                        {
                            lCamRotation = int.Parse(lLine.Split(null)[4]);
                        }

                        lFields = lLine.Split(null);
                        lUrl = lFields[0].Trim();
                        newpos = new Vector3(float.Parse( lFields[1].Trim() ), float.Parse(lFields[2].Trim()), float.Parse(lFields[3].Trim()));
                        
                        if (!overrideList.ContainsKey(lCamRotation))
                        {
                            overrideList.Add(lCamRotation, new Dictionary<string, Vector3>());
                        }

                        // A repeated URL at the same yaw makes Add throw, as do lines with fewer
                        // than four fields or with numbers that fail to parse. The catch logs the
                        // error and reading stops, keeping the lines read before it.
                        overrideList[lCamRotation].Add(lUrl, newpos);
                    }

                }
            }
        }
        catch (Exception lException)
        {
            Debug.LogError(lException.Message);
        }
        if (!camPositionsOverides.ContainsKey(0))
        {
            camPositionsOverides.Add(0, null);
        }
        // The override table is replaced by what was read, so after an error only the lines parsed
        // before it remain.
        camPositionsOverides = new Dictionary<int, Dictionary<string, Vector3>>(overrideList); //clone it in the camposoverride
    }

    /// <summary>
    /// The overrides of every yaw are written; the file is truncated first.
    /// </summary>
    public void WriteCamPosOverrides()
    {
        List<string> lData = new List<string>();
        foreach (int camrotation in camPositionsOverides.Keys)
        foreach (string lURL in camPositionsOverides[camrotation].Keys)
        {
            // Each override becomes one line in the same "url x y z yaw" order that ReadOverrides
            // parses, e.g. "/ 1.5 20 -3 90".
            lData.Add(lURL + " " + camPositionsOverides[camrotation][lURL].x.ToString() + " " + camPositionsOverides[camrotation][lURL].y.ToString() + " " + camPositionsOverides[camrotation][lURL].z.ToString() + " " + camrotation);
        }

        string lTotalInfo = string.Join("\n", lData.ToArray());

        try
        {
            using (StreamWriter lWriter = new StreamWriter(filepath))
            {
                lWriter.Write(lTotalInfo);
            }
        }
        catch (Exception lException)
        {
            Debug.Log(lException.Message);
        }
    }

    public void UpdateLanguage()
    {
    }
}
