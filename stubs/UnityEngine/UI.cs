// Stand-in for the Unity engine: UnityEngine.UI components and UnityEngine.Events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        public int listenerCount => calls.Count;
        // A copy for Instantiate: listeners whose target is inside the copied hierarchy point at the copy.
        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => (Delegate)remap(d)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (UnityAction l in calls.ToArray()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in calls.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public string text { get => _text; set => _text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// The width is a fixed 10 per character, whatever the font or fontSize. Unity measures the
        /// rendered glyphs.
        /// </summary>
        public float preferredWidth => _text.Length * ContentSizeFitter.GlyphWidth;
    }

    public class Image : MaskableGraphic
    {
        float _fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float _value, _min = 0f, _max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => _min; set { _min = value; Set(_value, false); } }
        public float maxValue { get => _max; set { _max = value; Set(_value, false); } }
        public bool wholeNumbers { get; set; }
        public float value { get => _value; set => Set(value, true); }
        public float normalizedValue => Mathf.InverseLerp(_min, _max, _value);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Math.Min(_min, _max), Math.Max(_min, _max));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        float _value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        int _value;
        Text _caption;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // The caption; a child "Label" with a Text is made if none was set.
        public Text captionText
        {
            // Unity returns null for an unset caption and makes no Label child.
            get
            {
                if (_caption == null && gameObject != null)
                {
                    var label = new GameObject("Label", typeof(RectTransform));
                    label.transform.SetParent(transform, false);
                    _caption = label.AddComponent<Text>();
                }
                return _caption;
            }
            set => _caption = value;
        }

        public int value
        {
            get => _value;
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            var caption = captionText;
            if (caption == null) return;
            caption.text = _value >= 0 && _value < options.Count ? options[_value].text ?? "" : "";
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }
    /// <summary>
    /// Only spacing is stored and children are never arranged, unlike Unity's layout groups.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    // At the end of each frame: an enabled fitter beside a Text widens its RectTransform to the text (10 px a character).
    public class ContentSizeFitter : UIBehaviour
    {
        public const float GlyphWidth = 10f;
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        /// <summary>
        /// This defaults to PreferredSize here. Unity's fitter starts as Unconstrained on both
        /// axes.
        /// </summary>
        public FitMode horizontalFit { get; set; } = FitMode.PreferredSize;
        public FitMode verticalFit { get; set; }

        /// <summary>
        /// horizontalFit and verticalFit are not read, so the width is set even when Unconstrained
        /// and the height never changes. Unity fits each axis by its mode.
        /// </summary>
        internal static void FitAll()
        {
            foreach (var f in Lifecycle.ActiveBehaviours<ContentSizeFitter>())
            {
                var text = f.GetComponent<Text>();
                if (text != null && f.transform is RectTransform rt)
                    rt.sizeDelta = new Vector2(text.text.Length * GlyphWidth, rt.sizeDelta.y);
            }
        }
    }

    public class Mask : UIBehaviour { }
    public class ScrollRect : UIBehaviour { }
}
