// Stand-in for the Unity engine (not Unity's code), written for this project: the Canvas. A root
// overlay canvas is the screen (see RectTransform); adding one swaps the Transform for a RectTransform.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
    }
}
