using System;

namespace MinoLix.UI
{
    /// <summary>
    /// Marks a serialized field that the inspector shows but does not let the user edit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
