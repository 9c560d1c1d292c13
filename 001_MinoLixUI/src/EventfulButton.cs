/*
 * Extends the Unity button so pointer enter and exit also raise events, each fired after the base
 * handler runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.UI
{
	public class EventfulButton : Button
	{
		/// <summary>
		/// Starts non-null; the later null check covers a caller assigning null.
		/// </summary>
		public ButtonClickedEvent PointerEnter { get; set; } = new ButtonClickedEvent();

		public ButtonClickedEvent PointerExit { get; set; } = new ButtonClickedEvent();

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			PointerEnter?.Invoke();
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			PointerExit?.Invoke();
		}
	}
}
