using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A node of the data tree: a page, an item, a place. Its Url is its parent's Url, "/", its id; the
/// root's Url is "/".
/// </summary>
public class DataNode
{
    private Behaviour mBehaviour;

    public DataNode(JSONNode pJson, DataNode pParent)
    {
        JSONNode = pJson;
        Id = pJson["id"].Value;
        Name = pJson["name"].Value;
        Url = pParent == null ? "/" : pParent.Url.TrimEnd('/') + "/" + Id;
        Children = new List<DataNode>();
        for (int i = 0; i < pJson["children"].Count; i++)
        {
            Children.Add(new DataNode(pJson["children"][i], this));
        }
    }

    public string Id { get; private set; }
    public string Url { get; private set; }
    public string Name { get; private set; }
    public List<DataNode> Children { get; private set; }

    /// <summary>
    /// The whole JSON of the node ("origin", "geometry", ...).
    /// </summary>
    public JSONNode JSONNode { get; private set; }

    /// <summary>
    /// The fields the fiches and items read.
    /// </summary>
    public JSONNode ContentNode
    {
        get { return JSONNode["content"]; }
    }

    /// <summary>
    /// The functions of the node (simulation, qrcode, mail, open_close).
    /// </summary>
    public JSONNode FunctionNode
    {
        get { return JSONNode["functions"]; }
    }

    public MapObject MapObject { get; set; }

    /// <summary>
    /// Built on first use, since its styles are registered under this node's id.
    /// </summary>
    public Behaviour Behaviour
    {
        get
        {
            if (mBehaviour == null)
            {
                mBehaviour = new Behaviour(this);
            }
            return mBehaviour;
        }
    }
}
