using System;

namespace MinoLix.Core
{
    /// <summary>
    /// The script's place in the engine's execution order: lower runs earlier.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ScriptOrderAttribute : Attribute
    {
        public int order { get; private set; }

        public ScriptOrderAttribute(int order)
        {
            this.order = order;
        }
    }
}
