using System.Collections;
using UnityEngine;

/// <summary>
/// Every menu, item, breadcrumb, fiche and popup: it shows a data node, opens and closes as a
/// coroutine, and can be selected for a node.
/// </summary>
public interface IMenu
{
    DataNode CurrentData { get; }
    RectTransform RectTr { get; }
    bool IsPopup { get; }
    bool IsSelected { get; set; }

    void Init(DataNode pData, Transform pParent);
    IEnumerator OnOpen();
    IEnumerator OnClose();
    void Select(DataNode pNode);
    void Deselect(DataNode pNode);
}
