// Stand-in for Unity's UI package (not its code), written for this project: graphics that keep
// their colour, sprite, texture or text; buttons, toggles and sliders driven by the pointer events
// of EventSystem; layout components that only keep their settings (there is no layout engine).
// State is in plain instance fields so that Instantiate's clone copies it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        // Properties, not fields: Style sets color by reflection (GetProperty).
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Sets the colour's alpha at once (nothing is animated).</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { m_Color.a = alpha; }
        public void SetAllDirty() { }
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14, m_MinSize = 10, m_MaxSize = 40;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_BestFit;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

        /// <summary>Null is kept as an empty string, as in Unity.</summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        // An int property: Style sets it by reflection.
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    /// <summary>
    /// Takes the pointer down and up (so they do not reach its parents, as in Unity). The colours
    /// are kept but not applied: Unity tints the drawn graphic, not its color.
    /// </summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        protected virtual void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }

        /// <summary>Active, enabled and interactable: what a click needs.</summary>
        internal bool Usable { get { return isActiveAndEnabled && m_Interactable; } }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change invokes onValueChanged with the new value; the same value does nothing.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) isOn = !isOn;
        }
    }

    /// <summary>
    /// value stays within minValue..maxValue and a change invokes onValueChanged. A press (and a
    /// drag while held) sets the value from the pointer's x across the slider's own rect, left to
    /// right (Unity uses the handle's or fill's container, which fills the slider in its views).
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        [NonSerialized] bool mDragging;

        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float pValue)
        {
            float lNew = Mathf.Clamp(pValue, m_MinValue, m_MaxValue);
            if (m_Value == lNew) return;
            m_Value = lNew;
            m_OnValueChanged.Invoke(lNew);
        }

        void SetFromPointer(Vector2 pScreen)
        {
            RectTransform lRt = transform as RectTransform;
            if (lRt == null) return;
            Rect r = lRt.ScreenRect;
            if (r.width > 0) Set(Mathf.Lerp(m_MinValue, m_MaxValue, (pScreen.x - r.xMin) / r.width));
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!Usable) return;
            mDragging = true;
            SetFromPointer(eventData.position);
        }
        public override void OnPointerUp(PointerEventData eventData) { mDragging = false; }

        void Update()
        {
            if (!mDragging) return;
            if (Input.GetMouseButton(0) && Usable) SetFromPointer(Input.mousePosition);
            else mDragging = false;
        }
    }

    /// <summary>Keeps its content; it does not scroll by itself.</summary>
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] RectTransform m_Content;
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>1 shows the top of the content, 0 its bottom; the content moves up as it scrolls.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float lRange = m_Content == null ? 0 : m_Content.rect.height - ((RectTransform)transform).rect.height;
                return lRange <= 0 ? 1f : 1f - Mathf.Clamp01(m_Content.anchoredPosition.y / lRange);
            }
            set
            {
                float lRange = m_Content == null ? 0 : m_Content.rect.height - ((RectTransform)transform).rect.height;
                if (lRange > 0) m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1f - Mathf.Clamp01(value)) * lRange);
            }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1, m_PreferredHeight = -1;

        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    /// <summary>Not drawn; while enabled, EventSystem hits nothing of its children outside its rect.</summary>
    public class Mask : MonoBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Does nothing: the stand-in has no layout engine, rects are what was set.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
