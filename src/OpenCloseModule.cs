using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Knows which places are open or closed, from the file under the streaming assets named by the
/// "openClose" key of config.json: one JSON object of content ids to true (open) or false
/// (closed). An id not in the file has no known state.
/// </summary>
public class OpenCloseModule : MonoBehaviour, IModule
{
    private Dictionary<string, bool> mStates = new Dictionary<string, bool>();

    #region implementation of IModule
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        Activate();
        yield break;
    }

    public void UpdateModule()
    {
    }

    /// <summary>
    /// Reads the states again, so that a list opened afterwards shows the file as it is now.
    /// </summary>
    public void Activate()
    {
        JSONNode lRoot = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, ConfigurationManager.GetValue("openClose").Value)));
        mStates.Clear();
        foreach (string lId in lRoot.Keys)
        {
            mStates[lId] = lRoot[lId].AsBool;
        }
    }

    public void Deactivate()
    {
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateLanguage()
    {
    }
    #endregion

    #region public methods
    /// <summary>
    /// True when pId has a known state, given in pOpen.
    /// </summary>
    public bool GetInfoIfExists(string pId, out bool pOpen)
    {
        pOpen = false;
        return pId != null && mStates.TryGetValue(pId, out pOpen);
    }
    #endregion
}
