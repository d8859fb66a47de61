// Stand-in for the Unity engine (UnityEngine.UI): UI components as plain values; the host clicks, drags and types by calling their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string shown = "";

        public string text
        {
            get { return shown; }
            set { shown = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        // Clamped to 0..1 like Unity's.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // The host clicks with onClick.Invoke().
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;
        float max = 1f;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        // Kept within 0..maxValue; a change is reported to onValueChanged, as in Unity.
        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current); }
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, 0f, max);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        string content = "";

        // null is stored as "", like Unity.
        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        // The host ends an edit with onEndEdit.Invoke(text).
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        int selected;

        public List<OptionData> options { get; } = new List<OptionData>();

        // Set by the host to the label that shows the chosen option.
        public Text captionText { get; set; }

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // Like Unity: ignored when unchanged or when there are no options; else clamped to an option,
        // shown in the caption and reported to onValueChanged.
        public int value
        {
            get { return selected; }
            set
            {
                if (value == selected || options.Count == 0) return;
                selected = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(selected);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null && selected < options.Count) captionText.text = options[selected].text;
        }
    }
}
