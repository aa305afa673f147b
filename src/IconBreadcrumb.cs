/*
 * A breadcrumb that, after the base setup, puts the node style's "icon" sprite on its child named
 * Icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconBreadcrumb : SimpleBreadcrumb, IMenu
{
    private Image mIcon;

    public override void Init(DataNode pDesc, Transform pParent)
    {
        base.Init(pDesc, pParent);
        mIcon = transform.Find("Icon").GetComponent<Image>();
        mIcon.sprite = pDesc.Behaviour.BreadcrumbStyle.GetSprite("icon");
    }
}
