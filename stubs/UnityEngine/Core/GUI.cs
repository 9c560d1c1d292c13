// Engine stand-in: immediate-mode GUI; Event.current is a Repaint event during OnGUI, drawing does nothing.
namespace UnityEngine
{
    public enum EventType
    {
        Repaint = 7
    }

    public sealed class Event
    {
        internal static readonly Event s_Repaint = new Event(EventType.Repaint);
        internal static Event s_Current;

        readonly EventType m_Type;

        Event(EventType type)
        {
            m_Type = type;
        }

        public static Event current
        {
            get { return s_Current; }
        }

        public EventType type
        {
            get { return m_Type; }
        }
    }

    public sealed class GUILayoutOption
    {
        GUILayoutOption()
        {
        }
    }

    public sealed class GUILayout
    {
        /// <summary>
        /// Draws nothing here, whereas the engine lays out and draws the label.
        /// </summary>
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }
    }
}
