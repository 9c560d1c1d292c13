/*
 * Makes an image report pointer enter and exit through two optional callbacks; with neither
 * assigned, hovering it does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.UI
{
	public class ImageLabel : Image, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		public Action PointerEnter { get; set; }

		public Action PointerExit { get; set; }

		public void OnPointerEnter(PointerEventData eventData)
		{
			PointerEnter?.Invoke();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			PointerExit?.Invoke();
		}
	}
}
