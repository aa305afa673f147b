using System.Collections.Generic;

/// <summary>
/// Shows and hides the map objects of data nodes. A map object registered in a group (AddGroup)
/// is shown or hidden only by calls naming that group; calls with a null group touch only the
/// objects in no group. ShowAll, HideAll and Show(node) touch any object.
/// </summary>
public class Display3D
{
    #region Variable

    /// <summary>
    /// The group of each grouped map object.
    /// </summary>
    private Dictionary<MapObject, string> mGroups = new Dictionary<MapObject, string>();
    #endregion

    #region publicFunction

    public void ShowAll()
    {
        foreach (MapObject lObject in MapObject.GetAll())
        {
            lObject.gameObject.SetActive(true);
        }
    }

    public void HideAll()
    {
        foreach (MapObject lObject in MapObject.GetAll())
        {
            lObject.gameObject.SetActive(false);
        }
    }

    public void Show(DataNode pNode)
    {
        pNode.MapObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// The node (when it has a map object) and, when pRecursive, its descendants that have one.
    /// </summary>
    public List<DataNode> GetShowData(DataNode pNode, bool pRecursive)
    {
        List<DataNode> lResult = new List<DataNode>();
        if (pNode.MapObject != null)
        {
            lResult.Add(pNode);
        }
        if (pRecursive)
        {
            foreach (DataNode lChild in pNode.Children)
            {
                lResult.AddRange(GetShowData(lChild, true));
            }
        }
        return lResult;
    }

    /// <summary>
    /// Shows the map objects of the nodes that belong to pGroup (null: to no group).
    /// </summary>
    public void ShowData(List<DataNode> pNodes, string pGroup)
    {
        foreach (MapObject lObject in ObjectsOf(pNodes))
        {
            if (GetGroup(lObject) == pGroup)
            {
                lObject.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the map objects of the nodes that belong to pGroup (null: to no group).
    /// </summary>
    public void HideData(List<DataNode> pNodes, string pGroup)
    {
        foreach (MapObject lObject in ObjectsOf(pNodes))
        {
            if (GetGroup(lObject) == pGroup)
            {
                lObject.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every map object of pGroup (null: of no group) but those of the nodes given.
    /// </summary>
    public void HideAllExcept(List<DataNode> pNodes, string pGroup)
    {
        HashSet<MapObject> lKept = ObjectsOf(pNodes);
        foreach (MapObject lObject in MapObject.GetAll())
        {
            if (GetGroup(lObject) == pGroup && !lKept.Contains(lObject))
            {
                lObject.gameObject.SetActive(false);
            }
        }
    }

    public void AddGroup(string pGroup, List<DataNode> pNodes)
    {
        foreach (MapObject lObject in ObjectsOf(pNodes))
        {
            mGroups[lObject] = pGroup;
        }
    }

    /// <summary>
    /// Takes the nodes' map objects that are in the group back to no group (their visibility is
    /// kept).
    /// </summary>
    public void RemoveGroup(string pGroup, List<DataNode> pNodes)
    {
        foreach (MapObject lObject in ObjectsOf(pNodes))
        {
            if (GetGroup(lObject) == pGroup)
            {
                mGroups.Remove(lObject);
            }
        }
    }

    /// <summary>
    /// The group of a map object; null when it is in none.
    /// </summary>
    public string GetGroup(MapObject pObject)
    {
        string lGroup;
        mGroups.TryGetValue(pObject, out lGroup);
        return lGroup;
    }

    public List<MapObject> GetShownObjects()
    {
        return MapObject.GetAll().FindAll(lObject => lObject.gameObject.activeSelf);
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// The map objects of the nodes that have one.
    /// </summary>
    private static HashSet<MapObject> ObjectsOf(List<DataNode> pNodes)
    {
        HashSet<MapObject> lObjects = new HashSet<MapObject>();
        foreach (DataNode lNode in pNodes)
        {
            if (lNode.MapObject != null)
            {
                lObjects.Add(lNode.MapObject);
            }
        }
        return lObjects;
    }
    #endregion
}
