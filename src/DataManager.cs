using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The data trees, one root per configured language, read from the file named by config "data"
/// ("{language}" is replaced by the language code).
/// </summary>
public class DataManager
{
    private static DataManager mInstance;

    private Dictionary<string, DataNode> mRoots = new Dictionary<string, DataNode>();

    public static DataManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new DataManager();
        }
        return mInstance;
    }

    private DataManager()
    {
        string lPattern = ConfigurationManager.GetValue("data").Value;
        foreach (string lLanguage in ConfigurationManager.GetLanguages())
        {
            string lPath = Path.Combine(Application.streamingAssetsPath, lPattern.Replace("{language}", lLanguage));
            if (File.Exists(lPath))
            {
                mRoots[lLanguage] = new DataNode(JSON.Parse(File.ReadAllText(lPath)), null);
            }
            else
            {
                Debug.LogError("No data for " + lLanguage + " : " + lPath);
            }
        }
    }

    /// <summary>
    /// Every node of every language.
    /// </summary>
    public List<DataNode> GetAllNodes()
    {
        List<DataNode> lNodes = new List<DataNode>();
        foreach (DataNode lRoot in mRoots.Values)
        {
            AddWithDescendants(lRoot, lNodes);
        }
        return lNodes;
    }

    /// <summary>
    /// The node of that url in the current language, or, for a name without "/", the first node
    /// with that id; null when not found.
    /// </summary>
    public DataNode GetNode(string pUrl)
    {
        if (pUrl == null || !pUrl.StartsWith("/"))
        {
            return GetNode(pUrl, LanguageManager.CurrentLanguage);
        }
        DataNode lRoot;
        if (!mRoots.TryGetValue(LanguageManager.CurrentLanguage, out lRoot))
        {
            return null;
        }
        return Find(lRoot, lNode => lNode.Url == pUrl);
    }

    /// <summary>
    /// The first node with that id in that language's tree; null when not found.
    /// </summary>
    public DataNode GetNode(string pId, string pLanguage)
    {
        DataNode lRoot;
        if (pId == null || !mRoots.TryGetValue(pLanguage, out lRoot))
        {
            return null;
        }
        return Find(lRoot, lNode => lNode.Id == pId);
    }

    private static DataNode Find(DataNode pNode, System.Predicate<DataNode> pMatch)
    {
        if (pMatch(pNode))
        {
            return pNode;
        }
        foreach (DataNode lChild in pNode.Children)
        {
            DataNode lFound = Find(lChild, pMatch);
            if (lFound != null)
            {
                return lFound;
            }
        }
        return null;
    }

    private static void AddWithDescendants(DataNode pNode, List<DataNode> pList)
    {
        pList.Add(pNode);
        foreach (DataNode lChild in pNode.Children)
        {
            AddWithDescendants(lChild, pList);
        }
    }
}
