// Stand-in for Unity's UnityEngine.UI.ScrollRect: the normalised scroll position, passed on to its scrollbar (no layout).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// Only the stored value and the scrollbar change here, whereas Unity's setter also moves
        /// the content.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set
            {
                var v = Mathf.Clamp01(value);
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = v;
                if (v == m_NormalizedPosition.y) return;
                m_NormalizedPosition.y = v;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }
    }
}
