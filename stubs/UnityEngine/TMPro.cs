// Stand-in for the TextMeshPro package of Unity (not its code), written for this project: a text
// graphic that keeps its text and settings; nothing is laid out or drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, Strikethrough = 64 }

    // Vertical part in the high byte (1 top, 2 middle, 4 bottom), horizontal in the low one.
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040
    }

    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate }

    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] float m_fontSize = 36, m_fontSizeMin = 18, m_fontSizeMax = 72;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;

        public string text { get { return m_text; } set { m_text = value; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        // A float property: Style sets it by reflection.
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
        public TextOverflowModes overflowMode { get { return m_overflowMode; } set { m_overflowMode = value; } }
    }
}
