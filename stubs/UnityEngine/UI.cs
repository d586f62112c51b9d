// Stands in for Unity's UI, event and pointer types (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = new Color(0, 0, 0);
        public int fontSize = 14;
        /// <summary>
        /// Only fontSize is filled in and extents is ignored, whereas Unity's version also carries
        /// the font, extents and other settings.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = fontSize };
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        string current = "";
        int caret;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        // Setting the text keeps the caret where it was (within the new text) and, when it changes, tells the listeners.
        public string text
        {
            get => current;
            set
            {
                if (current == (value ?? "")) return;
                current = value ?? "";
                caret = Math.Min(caret, current.Length);
                onValueChanged.Invoke(current);
            }
        }

        public int caretPosition { get => caret; set => caret = Math.Clamp(value, 0, current.Length); }
    }

    /// <summary>
    /// This derives from Component here, while Unity's LayoutElement is a MonoBehaviour.
    /// </summary>
    public class LayoutElement : Component
    {
        public float preferredHeight = -1, preferredWidth = -1;
        public bool ignoreLayout;
    }

    // Marks a container as the scene's vertical list (layout group and content size fitter in one).
    public class VerticalLayoutGroup : Component { }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
        public bool vertical = true;

        // 1 shows the top of the content, 0 its bottom.
        public float verticalNormalizedPosition
        {
            get { float room = content.rect.height - viewport.rect.height; return room <= 0 ? 1 : 1 - content.anchoredPosition.y / room; }
            set { float room = Math.Max(content.rect.height - viewport.rect.height, 0); content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * room); }
        }
    }
}
