// Stand-in for TextMesh Pro (TMPro): text components that hold their text and color and measure it with a
// fixed glyph estimate (half the font size wide, 1.2 font sizes per line, wrapped to the rect width), and
// TMP_InputField holding its text and firing onValueChanged / onEndEdit. No glyphs are drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        private const float GlyphWidth = 0.5f;
        private const float LineHeight = 1.2f;
        private static readonly Regex RichTextTag = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = string.Empty;
        /// <summary>
        /// Font size exists only as this field; there is no public fontSize property as TMP_Text
        /// has.
        /// </summary>
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_enableWordWrapping = true;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in Lines())
                {
                    widest = Math.Max(widest, line.Length * m_fontSize * GlyphWidth);
                }
                return widest;
            }
        }

        public float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int lines = 0;
                foreach (var line in Lines())
                {
                    lines += m_enableWordWrapping && width > 0f ? WrappedLineCount(line, width) : 1;
                }
                return lines * m_fontSize * LineHeight;
            }
        }

        private string[] Lines()
        {
            if (string.IsNullOrEmpty(m_text))
            {
                return new string[0];
            }
            return RichTextTag.Replace(m_text, string.Empty).Split('\n');
        }

        // Greedy word wrap: a word that does not fit starts a new line; a word wider than the rect spans lines.
        private int WrappedLineCount(string line, float width)
        {
            float glyph = m_fontSize * GlyphWidth;
            float space = glyph;
            int lines = 1;
            float used = 0f;
            foreach (var word in line.Split(' '))
            {
                float w = word.Length * glyph;
                float needed = used > 0f ? used + space + w : w;
                if (needed <= width || used == 0f && w <= width)
                {
                    used = needed;
                    continue;
                }
                if (used > 0f)
                {
                    lines++;
                }
                if (w > width)
                {
                    int extra = (int)Math.Ceiling(w / width) - 1;
                    lines += extra;
                    used = w - extra * width;
                }
                else
                {
                    used = w;
                }
            }
            return lines;
        }

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }

        float ILayoutElement.minWidth => 0f;
        float ILayoutElement.flexibleWidth => -1f;
        float ILayoutElement.minHeight => 0f;
        float ILayoutElement.flexibleHeight => -1f;
        int ILayoutElement.layoutPriority => 0;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        /// <summary>
        /// Nothing here ever invokes onEndEdit and there is no keyboard input, unlike
        /// TMP_InputField, which fires onEndEdit when editing ends.
        /// </summary>
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        // Setting a different text (cut to the character limit, if any) shows it and fires onValueChanged.
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                {
                    value = value.Substring(0, m_CharacterLimit);
                }
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = value;
                }
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
