using SimpleJSON;

/// <summary>
/// How a node shows: the views of its menu, item and breadcrumb, and their styles, from the node's
/// "behaviour": {"main", "item", "breadcrumb", "mainStyle", "itemStyle", "breadcrumbStyle",
/// "worldStyle"}. A style is a style name, {"ref": name} or an inline style object.
/// </summary>
public class Behaviour
{
    private DataNode mNode;

    public Behaviour(DataNode pNode)
    {
        mNode = pNode;
        JSONNode lJson = pNode.JSONNode["behaviour"];
        MainTemplate = lJson["main"].Value;
        MenuItemTemplate = lJson["item"].Value;
        BreadcrumbTemplate = lJson["breadcrumb"].Value;
        MainStyle = Style.CreateStyle(lJson["mainStyle"], pNode, "main");
        MenuItemStyle = Style.CreateStyle(lJson["itemStyle"], pNode, "item");
        BreadcrumbStyle = Style.CreateStyle(lJson["breadcrumbStyle"], pNode, "breadcrumb");
        WorldStyle = Style.CreateStyle(lJson["worldStyle"], pNode, "world");
    }

    public string MainTemplate { get; private set; }
    public string MenuItemTemplate { get; private set; }
    public string BreadcrumbTemplate { get; private set; }

    public Style MainStyle { get; private set; }
    public Style MenuItemStyle { get; private set; }
    public Style BreadcrumbStyle { get; private set; }
    public Style WorldStyle { get; private set; }

    /// <summary>
    /// The node's functions: the same node as DataNode.FunctionNode.
    /// </summary>
    public JSONNode FunctionsNode
    {
        get { return mNode.FunctionNode; }
    }
}
