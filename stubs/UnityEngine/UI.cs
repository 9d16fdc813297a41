// Stand-in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and pointer events
// (UnityEngine.EventSystems): components that hold what the game sets and draw nothing. Written for
// this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added from code only: there is no inspector, so there are no persistent ones.</summary>
    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }
        public void RemoveAllListeners() { _calls.Clear(); }
        public void Invoke() { foreach (UnityAction c in _calls.ToList()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in _calls.ToList()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// This stub holds nothing and raises no pointer events, unlike Unity's EventSystem, which
    /// drives input modules that send them to handlers such as IPointerUpHandler.
    /// </summary>
    public class EventSystem : Behaviour { }
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
    public interface IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private RenderMode m_RenderMode;
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
    }

    public class CanvasGroup : Component
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are ignored here, while Unity's Texture2D keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot is ignored, while a Unity sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect, name = texture.name }; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        /// <summary>The nearest canvas above this graphic.</summary>
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        /// <summary>Typing sets the text, and the field's own label shows it.</summary>
        public string text
        {
            get { return m_Text; }
            // The label is updated at once and no value-changed event is raised, unlike Unity's
            // InputField, whose text setter calls onValueChanged.
            set
            {
                m_Text = value ?? "";
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }
    }

    public class CanvasScaler : Behaviour { }

    [Serializable]
    public class RectOffset
    {
        public int top;
    }

    /// <summary>
    /// This stub only holds padding and spacing and places no children, while Unity's
    /// GridLayoutGroup arranges its children in a grid.
    /// </summary>
    public class GridLayoutGroup : Behaviour
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private Vector2 m_Spacing;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField] private float m_PreferredWidth = -1, m_PreferredHeight = -1;
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }
}
