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
		InputFieldEndEdit,
		LeftButtonDown,
		LeftButtonClick
	}

	public enum AlignmentType
	{
		None,
		LeftBottom,
		LeftTop,
		RightTop,
		RightBottom,
		Center,
		Top,
		Bottom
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
		HUD,
		None,
		// The type a dynamic view is made with, and the dialog layer, under the names the test scene uses.
		Default = Overlap,
		DialogView = Popup
	}
}
