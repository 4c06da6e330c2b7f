// Stand-in for the Unity 4 engine (UnityEngine): the GUI event. OnGUI runs once a frame, as the Repaint event.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12,
		ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16
	}

	public sealed class Event
	{
		static readonly Event repaint = new Event { type = EventType.Repaint };

		public static Event current { get { return repaint; } }

		public EventType type { get; set; }
	}
}
