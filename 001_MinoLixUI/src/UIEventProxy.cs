/*
 * Holds a UI component and the setter that writes a value into it. SetValue applies the value,
 * then notifies observers with a ValueChangedEvent.
 */
using System;

namespace MinoLix.UI
{

    /// <summary>
    /// write back value to UI component
    /// </summary>
    public class UIEventProxy<U, E> : SingleObserved where U : class
    {
        System.Action<E> Setter { get; set; }
        U UICompoment { get; set; }

        public UIEventProxy()
        {

        }

        /// <summary>
        /// only for initialize UIEventProxy
        /// </summary>
        public Action<E> Init( U component ,  System.Action<E> setter )
        {
            UICompoment = component;
            Setter = setter;
            return Setter;
        }

        public void SetValue( E value )
        {
            // Without a setter the call does nothing and sends no event.
            if( Setter != null )
            {
                Setter( value );
                Notify( new ValueChangedEvent<E>( value ) );
            }
        }
    }
}
