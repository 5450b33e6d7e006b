// Stand-in for Unity's UI: plain holders for texts, images and scroll views, and buttons whose onClick the
// host invokes.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        public float alpha = 1f;

        public void SetAlpha(float value) { alpha = value; }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get
            {
                if (!(transform is RectTransform))
                {
                    gameObject.AddComponent<RectTransform>();
                }
                return (RectTransform)transform;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        // Plain: the alpha is set at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        /// <summary>
        /// Velocity is only a stored value here and never moves the content, unlike Unity, whose
        /// ScrollRect scrolls by it for inertia.
        /// </summary>
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 lastPosition;

        public void StopMovement() { velocity = Vector2.zero; }

        // As in the engine, a move of the content by code is reported too.
        void LateUpdate()
        {
            ReportMove();
        }

        internal void ReportMove()
        {
            if (content != null && content.anchoredPosition != lastPosition)
            {
                lastPosition = content.anchoredPosition;
                // The content's anchored position is passed, unlike Unity, which passes the
                // normalized scroll position.
                onValueChanged.Invoke(lastPosition);
            }
        }
    }
}
