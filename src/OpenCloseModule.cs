using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Knows which places are open or closed, from a file under the streaming assets named by the
/// "openClose" key of config.json (e.g. "data/open_close.json"). The file is one JSON object whose
/// keys are content ids (a node's content "id") and whose values are true (open) or false
/// (closed): {"lift-12": true, "lift-13": false}. An id that is not in the file has no known
/// state. The file is read at Setup and again at each Activate, so a changed file is seen.
/// </summary>
public class OpenCloseModule : MonoBehaviour, IModule
{
    #region Attributes/Parameters
    const string cConfigKey = "openClose";
    #endregion

    private Dictionary<string, bool> mStates = new Dictionary<string, bool>();

    #region implementation of IModule
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        ReadStates();
        yield break;
    }

    /// <summary>
    /// Reads the file again.
    /// </summary>
    public void UpdateModule()
    {
        ReadStates();
    }

    /// <summary>
    /// Reads the file again, so the states are current (OpenCloseListMenu calls it before it
    /// builds its items).
    /// </summary>
    public void Activate()
    {
        ReadStates();
    }

    /// <summary>
    /// Forgets the states until the next Activate: no id has a known state meanwhile.
    /// </summary>
    public void Deactivate()
    {
        mStates.Clear();
    }

    public bool SetMode(int pMode)
    {
        // The module has no modes: any mode is accepted.
        return true;
    }

    public void UpdateLanguage()
    {
        // Open and closed states do not depend on the language.
    }
    #endregion

    #region public methods
    /// <summary>
    /// True when pId has a known state, given in pOpen (false when unknown).
    /// </summary>
    public bool GetInfoIfExists(string pId, out bool pOpen)
    {
        pOpen = false;
        if (string.IsNullOrEmpty(pId))
        {
            return false;
        }
        return mStates.TryGetValue(pId, out pOpen);
    }
    #endregion

    #region private methods
    /// <summary>
    /// Replaces the states with the file's; a missing or unreadable file leaves none (logged).
    /// </summary>
    private void ReadStates()
    {
        mStates.Clear();
        JSONNode lFileName = ConfigurationManager.GetValue(cConfigKey);
        if (lFileName == null || string.IsNullOrEmpty(lFileName.Value))
        {
            Debug.LogWarning("OpenCloseModule : no \"" + cConfigKey + "\" file in config.json");
            return;
        }
        string lPath = Path.Combine(Application.streamingAssetsPath, lFileName.Value);
        if (!File.Exists(lPath))
        {
            Debug.LogWarning("OpenCloseModule : file not found : " + lPath);
            return;
        }
        try
        {
            JSONNode lRoot = JSON.Parse(File.ReadAllText(lPath));
            foreach (string lId in lRoot.Keys)
            {
                mStates[lId] = lRoot[lId].AsBool;
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("OpenCloseModule : unable to read " + lPath + " : " + ex.Message);
        }
    }
    #endregion
}
