/*
 * Describes one view and derives its layer type from the id.
 */
using UnityEngine;

namespace MinoLix.UI
{
	public class ViewConfig
	{
		public int ViewId;
		public string ClassName;
		public string ViewUrl;
		public string ViewName;
		public ViewBackground Background;

		/// <summary>
		/// Ids 1–99 map to Main, 101–199 to Popup; anything else, including 0 and 100, maps to
		/// Overlap.
		/// </summary>
		public ViewType Type()
		{
			if (ViewId > 0 && ViewId < 100)
			{
				return ViewType.Main;
			}
			if (ViewId > 100 && ViewId < 200)
			{
				return ViewType.Popup;
			}
			return ViewType.Overlap;
		}
	}

	public class ViewBackground
	{
		public int Mask;
		public int Fullscreen = 1;
		public Color BackgroundColor = Color.white;
	}
}
