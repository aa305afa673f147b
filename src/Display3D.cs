using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the map objects of data nodes. A map object registered in a group (AddGroup)
/// is shown or hidden only by calls naming that group; calls with a null group touch only the
/// objects in no group. ShowAll, HideAll and Show(node) touch any object.
/// </summary>
public class Display3D
{
    #region Variable

    /// <summary>
    /// The group of each grouped map object (objects in no group are absent).
    /// </summary>
    private Dictionary<MapObject, string> mGroups = new Dictionary<MapObject, string>();
    #endregion

    #region publicFunction

    public void ShowAll()
    {
        foreach (MapObject lObject in MapObject.GetAll())
        {
            lObject.Show();
        }
    }

    public void HideAll()
    {
        foreach (MapObject lObject in MapObject.GetAll())
        {
            lObject.Hide();
        }
    }

    /// <summary>
    /// Shows the node's map object, whatever its group.
    /// </summary>
    public void Show(DataNode pNode)
    {
        if (pNode != null && pNode.MapObject != null)
        {
            pNode.MapObject.Show();
        }
    }

    /// <summary>
    /// The node (when it has a map object) and, when pRecursive, its descendants that have one.
    /// </summary>
    public List<DataNode> GetShowData(DataNode pNode, bool pRecursive)
    {
        List<DataNode> lResult = new List<DataNode>();
        CollectShowData(pNode, pRecursive, lResult);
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
                lObject.Show();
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
                lObject.Hide();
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
                lObject.Hide();
            }
        }
    }

    /// <summary>
    /// Puts the nodes' map objects in the group; only calls naming it show or hide them now.
    /// </summary>
    public void AddGroup(string pGroup, List<DataNode> pNodes)
    {
        if (pGroup == null)
        {
            return;
        }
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
        return pObject != null && mGroups.TryGetValue(pObject, out lGroup) ? lGroup : null;
    }

    public bool IsShown(MapObject pObject)
    {
        return pObject != null && pObject.IsVisible;
    }

    /// <summary>
    /// The map objects shown now.
    /// </summary>
    public List<MapObject> GetShownObjects()
    {
        List<MapObject> lResult = new List<MapObject>();
        foreach (MapObject lObject in MapObject.GetAll())
        {
            if (lObject.IsVisible)
            {
                lResult.Add(lObject);
            }
        }
        return lResult;
    }
    #endregion

    #region privateFunction

    private void CollectShowData(DataNode pNode, bool pRecursive, List<DataNode> pResult)
    {
        if (pNode == null)
        {
            return;
        }
        if (pNode.MapObject != null)
        {
            pResult.Add(pNode);
        }
        if (pRecursive && pNode.Children != null)
        {
            for (int i = 0; i < pNode.Children.Count; i++)
            {
                CollectShowData(pNode.Children[i], true, pResult);
            }
        }
    }

    /// <summary>
    /// The distinct map objects of the nodes.
    /// </summary>
    private static HashSet<MapObject> ObjectsOf(List<DataNode> pNodes)
    {
        HashSet<MapObject> lObjects = new HashSet<MapObject>();
        if (pNodes == null)
        {
            return lObjects;
        }
        for (int i = 0; i < pNodes.Count; i++)
        {
            if (pNodes[i] != null && pNodes[i].MapObject != null)
            {
                lObjects.Add(pNodes[i].MapObject);
            }
        }
        return lObjects;
    }
    #endregion
}
