// Stand-in for UnityEngine.UI: Graphic with Image and Text, Selectable with Button, Toggle and
// Slider, ToggleGroup, and CanvasScaler. A click is onClick.Invoke(), as the event system would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        private static readonly Material defaultMaterial = new Material { name = "Default UI Material" };
        public Color color = Color.white;
        [SerializeField] private Material m_Material;
        /// <summary>The material set, else the shared default one.</summary>
        public Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Keeps one of its toggles on: turning one on turns the others off.</summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                m_Group?.toggles.Add(this);
            }
        }

        /// <summary>A change fires onValueChanged; switching on switches the group's others off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null)
                {
                    foreach (var other in m_Group.toggles.Where(t => t != this && t && t.isOn).ToList()) other.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        [SerializeField] private float m_Value;

        /// <summary>Clamped to min and max; a change fires onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Scales its canvas to the reference height: the canvas's rect becomes the
    /// reference height by the screen's aspect.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                m_ReferenceResolution = value;
                ((RectTransform)transform).sizeDelta = new Vector2(value.y * Screen.width / Screen.height, value.y);
            }
        }
    }
}
