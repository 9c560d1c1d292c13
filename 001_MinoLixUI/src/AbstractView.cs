/*
 * Abstract MonoBehaviour base for views that keeps a private list of observers and broadcasts
 * events to them. On Awake it sends a PreprocessView message to its root GameObject, passing
 * itself. Subclasses must implement the Unity enable, disable and destroy callbacks.
 */
using MinoLix.Core.IO;
using System.Collections.Generic;

namespace MinoLix.UI
{
    public abstract class AbstractView : UIBase, IObserved
    {
        /// <summary>
        /// to avoid confilict with MonoBehaviour.enabled,set the var access level to internal
        /// </summary>
        public new bool enabled
        {
            get => base.enabled;
            internal set => base.enabled = value;
        }

        protected virtual void Awake()
        {
            if( this.transform.root != null )
                this.transform.root.SendMessage( "PreprocessView" , this );
        }

        #region IObserver 
        List<IObserver> m_Observers = new List<IObserver>();
        #endregion

        protected abstract void OnEnable();
        protected abstract void OnDisable();
        protected abstract void OnDestroy();

        #region IObserved
        public void AddObserver( IObserver observer )
        {
            // Null and already registered observers are ignored, so one observer gets each event
            // at most once.
            if( ( null != observer ) && ( !m_Observers.Contains( observer ) ) )
            {
                m_Observers.Add( observer );
            }
        }

        public void RemoveObserver( IObserver observer )
        {
            m_Observers.Remove( observer );
        }

        public void Notify( ObservedEvent e )
        {
            for( int i = 0 ; i < m_Observers.Count; i++ )
            {
                // A null entry is logged and skipped, and delivery goes on to the remaining
                // observers.
                if( m_Observers[ i ] != null )
                {
                    m_Observers[ i ].OnNotify( this , e );
                }
                else
                {
                    StaticLogger.Error( "null observer found in {0}!" , this.name );
                }
            }
        }
        #endregion
    }//class AbstracView(UI)
}
