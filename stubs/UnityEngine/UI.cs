// A plain stand-in for Unity's uGUI, UnityEvents, EventSystem and AudioMixer (not Unity): controls hold their
// values, and a new Dropdown, Slider or Toggle value fires onValueChanged, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; internal set; }
        void OnEnable() => current = this;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new();

        /// <summary>
        /// This always stores the value and returns true, and GetFloat finds only names set this
        /// way. Unity returns false for a parameter that the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; } = new();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        float current;
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged { get; } = new();

        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(wholeNumbers ? MathF.Round(value) : value, minValue, maxValue);
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }

        int current;
        public List<OptionData> options = new();
        public UnityEvent<int> onValueChanged { get; } = new();

        public int value
        {
            get => current;
            set
            {
                if (value == current || options.Count == 0)
                    return;
                current = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<string> options) => this.options.AddRange(options.Select(o => new OptionData(o)));
    }

    // The player's edit ends in onEndEdit; setting text from code does not fire it.
    public class InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit { get; } = new();
    }
}
