namespace MinoLix.UI
{
	public enum UIEventType
	{
		None,
		ButtonClick,
		PointerEnter,
		PointterEixt,
		ToggleChanged,
		ScrollbarChanged,
		SliderChanged,
		DropdownChanged,
		InputFieldChanged,
		InputFieldEndEdit
	}

	public enum AlignmentType
	{
		None,
		LeftBottom,
		LeftTop,
		RightTop,
		RightBottom,
		Center
	}

	/// <summary>
	/// Type() only ever returns Main, Popup or Overlap; the other members come from elsewhere.
	/// </summary>
	public enum ViewType
	{
		Child,
		Main,
		Overlap,
		Topmost,
		Popup,
		HUD
	}
}
