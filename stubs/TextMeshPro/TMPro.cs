// Stand-in for TextMeshPro (TMPro): the text components, input field and dropdown keep their state and raise their
// events when changed from code; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028 }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public TMP_FontAsset font;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string format, float arg0) => text = Format(format, arg0);
        public void SetText(string format, float arg0, float arg1) => text = Format(format, arg0, arg1);
        public void SetText(string format, float arg0, float arg1, float arg2) => text = Format(format, arg0, arg1, arg2);
        static string Format(string format, params float[] args)
        {
            // TMP's SetText takes {0}, {0:2} (decimals) and {0:N} placeholders.
            var s = format;
            for (int i = 0; i < args.Length; i++)
            {
                s = System.Text.RegularExpressions.Regex.Replace(s, "\\{" + i + ":(\\d+)\\}", m => args[i].ToString("F" + m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
                s = s.Replace("{" + i + "}", args[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return s;
        }
        /// <summary>
        /// This builds a fresh TMP_TextInfo from the markup on every read, holding only the link
        /// tags, whereas TextMeshPro fills textInfo when it lays out the text.
        /// </summary>
        public TMP_TextInfo textInfo => TMP_TextInfo.Parse(m_text);
        public string GetParsedText() => System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]+>", "");
        /// <summary>
        /// This is an estimate rather than a measure of glyphs: half the font size per visible
        /// character, so 10 characters at size 36 give 180.
        /// </summary>
        public float preferredWidth => GetParsedText().Length * fontSize * 0.5f;
        public float preferredHeight => fontSize * 1.2f * (GetParsedText().Count(c => c == '\n') + 1);
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    /// <summary>
    /// Keeps any characters whatever the content type, unlike TextMeshPro's input field, which
    /// validates each character of new text against the content type.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        public int characterLimit;
        public TMP_Text textComponent;
        public Graphic placeholder;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public bool isFocused { get; private set; }
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public string text { get => m_Text; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);
        void Set(string v, bool notify)
        {
            v = v ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (m_Text == v) return;
            m_Text = v;
            if (textComponent != null) textComponent.text = v;
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>
        /// Focuses at once and raises onSelect with no checks, unlike TextMeshPro, which only marks
        /// the field to activate on its next update.
        /// </summary>
        public void ActivateInputField() { isFocused = true; onSelect.Invoke(m_Text); }
        public void DeactivateInputField(bool clearSelection = false) { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); onDeselect.Invoke(m_Text); }
        /// <summary>
        /// Empty here, unlike TextMeshPro, where it refreshes the label; Set already writes every
        /// change to textComponent.
        /// </summary>
        public void ForceLabelUpdate() { }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData
        {
            public string text; public Sprite image;
            public OptionData() { } public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public TMP_Text captionText;
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool notify)
        {
            v = options.Count == 0 ? 0 : Mathf.Clamp(v, 0, options.Count - 1);
            if (m_Value == v) return;
            m_Value = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }
        public void RefreshShownValue() { if (captionText != null && m_Value < options.Count) captionText.text = options[m_Value].text; }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        public void AddOptions(List<string> list) => options.AddRange(list.Select(s => new OptionData(s)));
    }
}
