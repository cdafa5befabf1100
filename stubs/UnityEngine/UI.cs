// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEvent<T0>
    {
        internal readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call is not null) m_calls.Add(call); }

        /// <summary>
        /// Invoke is internal here. Unity's UnityEvent exposes Invoke publicly.
        /// </summary>
        internal void Invoke(T0 arg) { foreach (UnityAction<T0> c in m_calls.ToArray()) c(arg); }

        // Listeners travel into clones, as the inspector's persistent listeners would, aimed at the
        // clone's own objects.
        internal void CopyFrom(UnityEvent<T0> src)
        {
            m_calls.Clear();
            foreach (UnityAction<T0> c in src.m_calls) m_calls.Add((UnityAction<T0>)Runtime.RemapTarget(c));
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        internal Color m_color = Color.white;

        // Null when the Graphic sits on a GameObject whose transform is a plain Transform (not made with ui: true).
        public RectTransform rectTransform => transform as RectTransform;

        public virtual Color color { get => m_color; set => m_color = value; } // unclamped

        internal override void CopyFrom(Component src) { base.CopyFrom(src); m_color = ((Graphic)src).m_color; }
    }

    public class Image : Graphic
    {
        internal Sprite m_sprite;

        protected Image() { }

        public Sprite sprite { get => m_sprite; set => m_sprite = value; }

        internal override void CopyFrom(Component src) { base.CopyFrom(src); m_sprite = ((Image)src).m_sprite; }
    }

    public class Text : Graphic
    {
        internal string m_text = "";
        internal int m_fontSize = 14;

        protected Text() { }

        public int fontSize { set => m_fontSize = value; }

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var t = (Text)src;
            m_text = t.m_text;
            m_fontSize = t.m_fontSize;
        }
    }

    public class Selectable : MonoBehaviour
    {
        protected Selectable() { }

        /// <summary>
        /// This looks up an Image on the same GameObject. Unity instead returns the target graphic
        /// cast to Image, which can sit on another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    /// <summary>
    /// This stub has no onClick event, which Unity's Button provides.
    /// </summary>
    public class Button : Selectable
    {
        protected Button() { }
    }

    public class Toggle : Selectable
    {
        internal bool m_isOn;
        internal readonly ToggleEvent m_onValueChanged = new ToggleEvent();

        protected Toggle() { }

        public ToggleEvent onValueChanged => m_onValueChanged;

        // Raises onValueChanged when the value changes, as Unity does.
        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                m_onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent : UnityEvent<bool> { }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            m_isOn = ((Toggle)src).m_isOn;
            m_onValueChanged.CopyFrom(((Toggle)src).m_onValueChanged);
        }
    }

    public class Slider : Selectable
    {
        internal float m_min, m_max = 1f, m_value;
        internal bool m_wholeNumbers;
        internal readonly SliderEvent m_onValueChanged = new SliderEvent();

        protected Slider() { }

        public SliderEvent onValueChanged => m_onValueChanged;

        /// <summary>
        /// minValue and maxValue are read-only here, and wholeNumbers is not exposed. In Unity all
        /// three are settable.
        /// </summary>
        public float maxValue => m_max;

        public float minValue => m_min;

        public virtual float value
        {
            get => m_wholeNumbers ? (float)Math.Round(m_value) : m_value;
            set
            {
                float v = Clamp(value);
                if (v == m_value) return;
                m_value = v;
                m_onValueChanged.Invoke(v);
            }
        }

        public class SliderEvent : UnityEvent<float> { }

        internal float Clamp(float v)
        {
            if (v < m_min) v = m_min;
            else if (v > m_max) v = m_max;
            return m_wholeNumbers ? (float)Math.Round(v) : v;
        }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var s = (Slider)src;
            m_min = s.m_min; m_max = s.m_max; m_value = s.m_value; m_wholeNumbers = s.m_wholeNumbers;
            m_onValueChanged.CopyFrom(s.m_onValueChanged);
        }
    }

    public class InputField : Selectable
    {
        internal string m_text = "";
        internal readonly SubmitEvent m_onEndEdit = new SubmitEvent();

        protected InputField() { }

        public SubmitEvent onEndEdit => m_onEndEdit;

        public string text { get => m_text; set => m_text = value ?? ""; }

        public class SubmitEvent : UnityEvent<string>
        {
            internal SubmitEvent() { }
        }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var f = (InputField)src;
            m_text = f.m_text;
            m_onEndEdit.CopyFrom(f.m_onEndEdit);
        }
    }

    public class Dropdown : Selectable
    {
        internal readonly List<OptionData> m_options = new List<OptionData>();
        internal int m_value;

        protected Dropdown() { }

        public List<OptionData> options => m_options;

        /// <summary>
        /// value is read-only here and there is no onValueChanged. Unity's Dropdown can set value
        /// and raises that event when it changes.
        /// </summary>
        public int value => m_value;

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) m_options.Add(new OptionData(s));
        }

        public void ClearOptions() { m_options.Clear(); m_value = 0; }

        public class OptionData
        {
            internal OptionData(string text) { this.text = text; }

            public string text { get; }
        }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var d = (Dropdown)src;
            m_options.Clear();
            foreach (OptionData o in d.m_options) m_options.Add(new OptionData(o.text));
            m_value = d.m_value;
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        internal RectOffset m_padding = new RectOffset();
        internal float m_minWidth; // no layout pass headless: stays 0

        public RectOffset padding => m_padding;

        public virtual float minWidth => m_minWidth;

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var g = (LayoutGroup)src;
            m_padding = new RectOffset { m_left = g.m_padding.m_left };
            m_minWidth = g.m_minWidth;
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        internal Vector2 m_spacing;

        protected GridLayoutGroup() { }

        public Vector2 spacing { set => m_spacing = value; }

        internal override void CopyFrom(Component src) { base.CopyFrom(src); m_spacing = ((GridLayoutGroup)src).m_spacing; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        internal float m_spacing;

        public float spacing { set => m_spacing = value; }

        internal override void CopyFrom(Component src) { base.CopyFrom(src); m_spacing = ((HorizontalOrVerticalLayoutGroup)src).m_spacing; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
    }

    public class CanvasScaler : MonoBehaviour
    {
        internal Vector2 m_referenceResolution = new Vector2(800f, 600f);

        protected CanvasScaler() { }

        public Vector2 referenceResolution { set => m_referenceResolution = value; }

        internal override void CopyFrom(Component src) { base.CopyFrom(src); m_referenceResolution = ((CanvasScaler)src).m_referenceResolution; }
    }
}
