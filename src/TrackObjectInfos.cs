/*
 * Per-prefab values TrackBuilder reads: height and width offsets, a selectable flag, and speed.
 */
using UnityEngine;

public class TrackObjectInfos : MonoBehaviour
{
    public float overrideHeight;
    public float overrideWidth;
    public bool selectable;
    public float move;
}
