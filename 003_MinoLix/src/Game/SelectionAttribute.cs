/*
 * Defines an inheritable class attribute that holds a SelectMask; the constructor always
 * overwrites the field's default of SelectMask.All.
 */
using System;

namespace MinoLix.Game
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SelectionAttribute : Attribute
    {
        public SelectionAttribute(SelectMask mask)
        {
            Mask = mask;
        }

        public SelectMask Mask 
        {
            get { return m_mask; }
            private set { m_mask = value; }
        }

        private SelectMask m_mask = SelectMask.All;
    }
}
