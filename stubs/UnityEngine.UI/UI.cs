// Stand-in for UnityEngine.UI (Graphic, MaskableGraphic, Image, Text, Selectable, Button, Slider, Scrollbar,
// ScrollRect, InputField, Shadow, Outline, layout components, GraphicRaycaster), written for this project; not
// Unity's code. Stores of their values: no layout and no drawing. Button.onClick runs on a pointer click when the
// button is active and interactable; Slider.onValueChanged fires from the value setter when the value changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget { get; set; } = true;

        /// <summary>The RectTransform the GameObject was made with (null when it was made with a plain Transform).</summary>
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        TextGenerator m_Generator;
        int m_GeneratorOwner;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        /// <summary>This Text's own generator (a copy made by Instantiate gets a new one).</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator == null || m_GeneratorOwner != GetInstanceID())
                {
                    m_Generator = new TextGenerator();
                    m_GeneratorOwner = GetInstanceID();
                }
                return m_Generator;
            }
        }

        /// <summary>
        /// Only fontSize and the extents are set in this stub; Unity's fills the rest from the Text
        /// as well (font, color, alignment, wrapping, scale).
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }

        /// <summary>
        /// Only the interactable flag counts here; Unity's also gives false when a parent
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        /// <summary>
        /// Empty in this stub; Unity's, on a left press of an interactable Selectable, may select
        /// it in the EventSystem and shows its pressed state.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_Value;
        float m_MinValue;
        float m_MaxValue = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>Clamped to minValue..maxValue; onValueChanged fires when the stored value changes.</summary>
        public float value
        {
            get => m_Value;
            set => Set(value);
        }

        void Set(float input)
        {
            float v = m_MinValue <= m_MaxValue ? Mathf.Clamp(input, m_MinValue, m_MaxValue) : Mathf.Clamp(input, m_MaxValue, m_MinValue);
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        /// <summary>
        /// Stored only, with no step rounding and no onValueChanged, which Unity's Scrollbar raises
        /// on a change.
        /// </summary>
        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        /// <summary>
        /// Stored only; Unity's derives these from the content and viewport bounds and moves the
        /// content when they are set.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }

        public float verticalNormalizedPosition { get; set; }
    }

    public class InputField : Selectable
    {
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual bool ignoreLayout { get; set; }
    }

    /// <summary>
    /// Hits the active, enabled raycast-target Graphics under this canvas whose rectangle holds the point, topmost
    /// first. The canvas is taken as Screen Space Overlay: world x/y of a RectTransform are screen pixels.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            Vector3[] corners = new Vector3[4];
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null)
                {
                    continue;
                }
                g.rectTransform.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                float xMin = Mathf.Min(corners[0].x, corners[2].x), xMax = Mathf.Max(corners[0].x, corners[2].x);
                float yMin = Mathf.Min(corners[0].y, corners[2].y), yMax = Mathf.Max(corners[0].y, corners[2].y);
                if (p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax)
                {
                    // Only gameObject is set; Unity's results also carry the module, depth,
                    // distance and sorting data.
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
                }
            }
        }
    }
}
