/*
 * Keeps a UI component's value and an observed object's value in step in both directions.
 * InitAgent hands the component and its setter to the event proxy and subscribes to the proxy.
 * Bind subscribes to the object. When a ValueChangedEvent of type E arrives from one side, the
 * bridge writes the value to the other side. It unsubscribes from that side during the write, so
 * the write's own notification does not bounce back.
 */
namespace MinoLix.UI
{
    public class UIBridge<UC, E> : IObserver where UC : class
    {
        public UIBridge()
        {
            eventProxy = new UIEventProxy<UC, E>();
        }

        public UIEventProxy<UC, E> eventProxy { get; }

        public void InitAgent( UC uc , System.Action<E> ucSetter )
        {
            m_ucSetter = eventProxy.Init( uc , ucSetter );
            eventProxy.AddObserver( this );
        }

        /// <summary>
        /// Rebinding first unbinds the old object. The new object is subscribed here, so
        /// changes in it reach this bridge.
        /// </summary>
        public void Bind( IObserved obj , System.Action<E> setter )
        {
            if( m_Object != null )
            {
                Unbind();
            }

            m_Object = obj;
            m_ObjSetter = setter;
            m_Object?.AddObserver( this );
        }

        public void Unbind()
        {
            m_Object?.RemoveObserver( this );
            m_Object = null;
            m_ObjSetter = null;
        }

        #region private properties and events

        private System.Action<E> m_ucSetter;
        private IObserved m_Object;
        private System.Action<E> m_ObjSetter;

        #endregion private properties and events
        #region IObserver implementation

        void IObserver.OnNotify( object sender , ObservedEvent e )
        {
            // Nothing flows in either direction until an object and its setter are bound.
            if( m_Object == null || m_ObjSetter == null || sender == null || e == null ) return;
            ValueChangedEvent<E> ce = e as ValueChangedEvent<E>;

            if( ce != null )
            {
                if( sender == eventProxy )
                {
                    m_Object.RemoveObserver( this );
                    m_ObjSetter( ce.value );
                    m_Object.AddObserver( this );

                }
                else if( sender == m_Object )
                {
                    // Writing into the component uses the setter saved by InitAgent, so InitAgent
                    // must have run before the object sends changes.
                    eventProxy.RemoveObserver( this );
                    m_ucSetter( ce.value );
                    eventProxy.AddObserver( this );
                }
            }
        }

        #endregion IObserver implementation
    }
}
