/*
 * Routes UI events to static handler methods found by reflection. Init scans loaded assemblies
 * whose names start with Assembly-CSharp for static methods marked with UIEventAttribute and
 * indexes them by view id, then by message id. Dispatch only queues an event. Tick later looks up
 * each queued event by its parent view's id and its message id, calls every matching handler with
 * the event as the only argument, and then empties the queue.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MinoLix.UI
{
    /// <summary>
    /// UI的事件，处理在不同View之间的事件传递等
    /// </summary>
    [AttributeUsage( AttributeTargets.Method , AllowMultiple = true , Inherited = false )]
    public sealed class UIEventAttribute : Attribute
    {
        public int viewId
        {
            get; private set;
        }

        public int msgId
        {
            get; private set;
        }

        public UIEventType eventType
        {
            get; private set;
        }

        /// <summary>
        /// The widgetId argument is stored as msgId, which is the second lookup key used by Tick.
        /// </summary>
        public UIEventAttribute( int inViewId , int widgetId , UIEventType eEventType )
        {
            viewId = inViewId;
            msgId = widgetId;
            eventType = eEventType;
        }
    }

    /// <summary>
    /// UI事件处理函数帮助类
    /// </summary>
    public class UIEventHelper : TSingleton<UIEventHelper>
    {
        /// <summary>
        /// Nested as viewId, then msgId, then a handler list. Several methods can share one key,
        /// and one method can appear under several keys.
        /// </summary>
        Dictionary<int , Dictionary<int , List<MethodInfo>>> m_EventHandles =
                new Dictionary<int , Dictionary<int , List<MethodInfo>>>();

        List<UIEvent> uiEvents { get; } = new List<UIEvent>();

        internal void Init()
        {
            m_EventHandles.Clear();
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach( var assembly in allAssemblies )
            {
                if( !assembly.FullName.StartsWith( "Assembly-CSharp" ) )
                    continue;
                foreach( var objType in assembly.GetTypes() )
                {
                    // Only static methods are collected, since Tick calls handlers with a null
                    // target.
                    var methodInfos = objType.GetMethods(
                                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
                    for( int idx = 0 ; idx < methodInfos.Length ; ++idx )
                    {
                        if( Attribute.IsDefined( methodInfos[ idx ] , typeof( UIEventAttribute ) ) )
                        {
                            AddEventHandle( methodInfos[ idx ] );
                        }
                    }
                }
            }
        }

        void AddEventHandle( MethodInfo method )
        {
            // AllowMultiple lets one method carry several attributes, each adding it under its own
            // ids. For example, attributes with ids (2,5) and (2,6) put the method in both lists.
            var attList = method.GetCustomAttributes<UIEventAttribute>().ToList();
            for( int ii = 0 ; ii < attList.Count ; ++ii )
            {
                var att = attList[ ii ];
                Dictionary<int , List<MethodInfo>> handleDict;
                if( m_EventHandles.TryGetValue( att.viewId , out handleDict ) )
                {
                    List<MethodInfo> list;
                    if( handleDict.TryGetValue( att.msgId , out list ) )
                    {
                        list.Add( method );
                    }
                    else
                    {
                        list = new List<MethodInfo>{
                                method
                        };
                        handleDict.Add( att.msgId , list );
                    }
                }
                else
                {
                    handleDict = new Dictionary<int , List<MethodInfo>>();
                    handleDict.Add( att.msgId , new List<MethodInfo>{
                                method
					} );
                    m_EventHandles.Add( att.viewId , handleDict );
                }
            }
        }

        internal void Dispatch( UIEvent uiEvent )
        {
            uiEvents.Add( uiEvent );
        }

        internal void Tick()
        {
            // Count is read on every pass, so events that handlers dispatch during this loop are
            // also handled in this Tick, before the clear.
            for( int ii = 0 ; ii < uiEvents.Count ; ++ii )
            {
                UIEvent ev = uiEvents[ ii ];
                Dictionary<int , List<MethodInfo>> handleDict;
                List<MethodInfo> list;
                if( m_EventHandles.TryGetValue( ev.parentView.viewId , out handleDict ) )
                {
                    if( handleDict.TryGetValue( ev.msgId , out list ) )
                    {
                        // One try covers the whole list. If a handler throws, the exception is
                        // logged and the later handlers in that list are skipped for this event.
                        // Other queued events still run.
                        try
                        {
                            for( int idx = 0 ; idx < list.Count ; ++idx )
                            {
                                list[ idx ].Invoke( null , new object[]{
                                        ev
								} );
                            }
                        }
                        catch( Exception e )
                        {
                            StaticLogger.Error( "UI event exception " + e );
                        }
                    }
                }
            }
            uiEvents.Clear();
        }
    }
}
