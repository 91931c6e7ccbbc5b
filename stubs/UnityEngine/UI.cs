// Stand-in for Unity's UI widgets (UnityEngine.UI) and UI events (UnityEngine.Events): they keep
// the text, sprites, colours and click listeners the game gives them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_listeners.ToArray())
            {
                call();
            }
        }

        internal UnityEvent Copy()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.m_listeners = new List<UnityAction>(m_listeners);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : Behaviour
    {
        public ColorBlock colors;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// A disabled button, or one on an inactive object, takes no click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so a click with any button gets through; Unity's Button
            // reacts only to the left button and also has to be interactable, a setting this
            // Selectable lacks.
            if (enabled && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
        public bool readOnly;
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition;
    }
}
