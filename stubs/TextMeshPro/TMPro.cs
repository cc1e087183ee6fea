// Stand-in for TextMeshPro (TMPro: TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset, TMP_InputField,
// TMP_Dropdown), written for this project; it is not TextMeshPro's code. Text is stored and given back exactly
// as set; nothing is laid out or drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A font asset; only its name is used.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
        static TMP_FontAsset s_Default;

        /// <summary>The asset a text uses when none is set (shared, named like TMP's default; made again after a Reset destroyed it).</summary>
        internal static TMP_FontAsset defaultFontAsset
        {
            get
            {
                if (s_Default == null)
                {
                    s_Default = CreateInstance<TMP_FontAsset>();
                    s_Default.name = "LiberationSans SDF";
                }
                return s_Default;
            }
        }
    }

    /// <summary>Base of the TextMeshPro text components; color and enabled come from Graphic.</summary>
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;

        /// <summary>Exactly the string last set (through text or SetText).</summary>
        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        /// <summary>Never null: the shared default font asset until one is set.</summary>
        public TMP_FontAsset font
        {
            get => m_fontAsset != null ? m_fontAsset : (m_fontAsset = TMP_FontAsset.defaultFontAsset);
            set => m_fontAsset = value;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        public void ForceMeshUpdate()
        {
        }
    }

    /// <summary>TextMeshPro text on a Canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>TextMeshPro text in the world (3D).</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>An input field that stores its text; setting a different text raises onValueChanged.</summary>
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text)
                {
                    return;
                }
                m_Text = v;
                onValueChanged?.Invoke(v);
            }
        }
    }

    /// <summary>A dropdown that stores the selected index (-1 = nothing chosen, with a placeholder).</summary>
    public class TMP_Dropdown : Selectable
    {
        [SerializeField] protected int m_Value;

        public int value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }
}
