using System;
using UnityEngine;

/// <summary>
/// Marks a collider's object as a part of a map object that a tap can select. When
/// OnSelectableClicked is set, a tap calls it with mapObj instead of opening the object's page.
/// </summary>
public class PritetroSelectable : MonoBehaviour
{
    /// <summary>
    /// The map object the tap selects.
    /// </summary>
    public MapObject mapObj;

    /// <summary>
    /// Called with mapObj when tapped; null to let the tap open mapObj's page.
    /// </summary>
    public Action<MapObject> OnSelectableClicked;

    /// <summary>
    /// A clickable point wins over the tracks hit by the same tap.
    /// </summary>
    public bool isClickable = true;
}
