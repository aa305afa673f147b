// Stand-in for Unity's event system (not its code), written for this project: finds the UI
// graphics under a screen point and turns the player's mouse into pointer down, up and click
// events, as Unity's StandaloneInputModule does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        /// <summary>index: place in the sorted list (0 topmost); depth: drawing order (higher on top).</summary>
        public int index, depth;
    }

    public class StandaloneInputModule : MonoBehaviour { }

    /// <summary>
    /// Simplified from Unity's EventTrigger (which holds a list of entries by event type): two
    /// events, invoked on pointer down and up. The views use them e.g. for SliderScript.TouchDown/TouchUp.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent pointerDown = new UnityEvent();
        public UnityEvent pointerUp = new UnityEvent();
        public virtual void OnPointerDown(PointerEventData eventData) { pointerDown.Invoke(); }
        public virtual void OnPointerUp(PointerEventData eventData) { pointerUp.Invoke(); }
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> sEnabled = new List<EventSystem>();
        [NonSerialized] GameObject mPressed, mClick;

        /// <summary>The last enabled event system still alive.</summary>
        public static EventSystem current
        {
            get
            {
                sEnabled.RemoveAll(e => e == null);
                return sEnabled.Count == 0 ? null : sEnabled[sEnabled.Count - 1];
            }
        }

        void OnEnable() { sEnabled.Remove(this); sEnabled.Add(this); }
        void OnDisable() { sEnabled.Remove(this); }

        /// <summary>
        /// The graphics under the point, topmost first: active and enabled, raycastTarget, under an
        /// enabled overlay canvas (whose world x and y are screen pixels), inside their rect and
        /// inside the rect of every enabled Mask above them. Transparent graphics are hit too, as
        /// in Unity. The later a graphic comes in depth-first order of the scene, the more on top.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int lDepth = 0;
            var lMasks = new List<RectTransform>();
            foreach (var lRoot in EngineLoop.Roots())
                Collect(lRoot.transform, 0, lMasks, eventData.position, raycastResults, ref lDepth);
            raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < raycastResults.Count; i++)
            {
                RaycastResult r = raycastResults[i];
                r.index = i;
                raycastResults[i] = r;
            }
        }

        // pCanvas: 0 no canvas above yet, 1 under an overlay canvas, 2 under another kind of canvas.
        static void Collect(Transform t, int pCanvas, List<RectTransform> pMasks, Vector2 pPoint, List<RaycastResult> pHits, ref int pDepth)
        {
            GameObject lGo = t.gameObject;
            if (!lGo.activeSelf) return;
            if (pCanvas == 0)
            {
                Canvas lCanvas = lGo.GetComponent<Canvas>();
                if (lCanvas != null && lCanvas.enabled) pCanvas = lCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 2;
            }
            Mask lMask = lGo.GetComponent<Mask>();
            bool lMasked = lMask != null && lMask.enabled && t is RectTransform;
            if (lMasked) pMasks.Add((RectTransform)t);
            foreach (Graphic g in lGo.GetComponents<Graphic>())
            {
                if (!g.enabled) continue;
                pDepth++;
                if (pCanvas != 1 || !g.raycastTarget || g.rectTransform == null) continue;
                if (!g.rectTransform.ScreenRect.Contains(pPoint)) continue;
                if (pMasks.Exists(m => !m.ScreenRect.Contains(pPoint))) continue;
                pHits.Add(new RaycastResult { gameObject = lGo, depth = pDepth });
            }
            foreach (Transform c in t) Collect(c, pCanvas, pMasks, pPoint, pHits, ref pDepth);
            if (lMasked) pMasks.RemoveAt(pMasks.Count - 1);
        }

        /// <summary>The components of go that take the event: not behaviours, or active and enabled ones.</summary>
        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            var lList = new List<T>();
            if (go == null) return lList;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) lList.Add(h);
            return lList;
        }

        /// <summary>The object, from go up its parents, that first has a handler of that type.</summary>
        static GameObject HandlerObject<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        /// <summary>As in Unity, every handler on the object gets the event.</summary>
        static void Send<T>(GameObject go, Action<T> pCall) where T : class, IEventSystemHandler
        {
            foreach (T h in Handlers<T>(go))
            {
                try { pCall(h); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        GameObject TopHit(PointerEventData pData)
        {
            var lHits = new List<RaycastResult>();
            RaycastAll(pData, lHits);
            return lHits.Count > 0 ? lHits[0].gameObject : null;
        }

        /// <summary>
        /// Down: the topmost hit's first object (itself or a parent) with a down handler gets
        /// OnPointerDown, and the first with a click handler is remembered. Up: the pressed object
        /// gets OnPointerUp, and the remembered one OnPointerClick if it is also the click handler
        /// of the topmost hit under the release point.
        /// </summary>
        void Update()
        {
            if (current != this) return;
            if (Input.GetMouseButtonDown(0))
            {
                var lData = new PointerEventData(this) { position = Input.mousePosition };
                GameObject lHit = TopHit(lData);
                mPressed = HandlerObject<IPointerDownHandler>(lHit);
                mClick = HandlerObject<IPointerClickHandler>(lHit);
                if (mPressed != null) Send<IPointerDownHandler>(mPressed, h => h.OnPointerDown(lData));
                else mPressed = mClick;
            }
            if (Input.GetMouseButtonUp(0))
            {
                var lData = new PointerEventData(this) { position = Input.mousePosition };
                GameObject lPressed = mPressed, lClick = mClick;
                mPressed = mClick = null;
                if (lPressed != null) Send<IPointerUpHandler>(lPressed, h => h.OnPointerUp(lData));
                if (lClick != null && HandlerObject<IPointerClickHandler>(TopHit(lData)) == lClick)
                    Send<IPointerClickHandler>(lClick, h => h.OnPointerClick(lData));
            }
        }
    }
}
