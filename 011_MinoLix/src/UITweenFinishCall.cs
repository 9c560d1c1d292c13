/// <summary>
/// A parameterless delegate returning nothing, declared outside any namespace.
/// </summary>
public delegate void UITweenFinishCall();
