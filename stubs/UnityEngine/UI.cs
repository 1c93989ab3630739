// Stand-in for Unity's uGUI (UnityEngine.UI, .EventSystems), VideoPlayer, UnityEngine.Networking and TextMeshPro: headless widget state and events.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : Behaviour
    {
        public virtual bool IsActive() => enabled && gameObject && gameObject.activeInHierarchy;
    }

    public class EventSystem : UIBehaviour
    {
        public static bool pointerOverUI;
        static EventSystem s_Current;
        /// <summary>
        /// Unlike Unity, where current is null until an EventSystem exists, this getter creates one
        /// on first read.
        /// </summary>
        public static EventSystem current { get => s_Current ?? (s_Current = new EventSystem()); set => s_Current = value; }
        /// <summary>
        /// Unity raycasts the UI here; this stub only returns the static pointerOverUI flag.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverUI;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Image : Graphic { public Sprite sprite; }

    public class RawImage : Graphic { public Texture texture; }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255), selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128)
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Unity ignores non-left clicks; this stub ignores eventData, so any click fires onClick.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; if (textComponent) textComponent.text = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set { var v = Math.Max(minValue, Math.Min(maxValue, value)); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Math.Max(0, Math.Min(options.Count - 1, value));
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public string url;
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public void Prepare()
        {
            var u = url;
            // Unity can prepare remote URLs; this stub prepares only an existing local file, on
            // the next frame.
            Host.NextFrame(() => { if (this && url == u && File.Exists(u)) { isPrepared = true; prepareCompleted?.Invoke(this); } });
        }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = isPrepared = false;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36;
    }
    public class TextMeshPro : TMP_Text { }
}
