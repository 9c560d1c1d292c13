/*
 * Singleton that owns the active UIRoot, builds it from an XML configuration and forwards input,
 * rendering and per-frame ticks to it. Both loaders expect a document with Root/UIRootURL and
 * Root/Views. They destroy the existing UIRoot objects, create a new root from the URL, then let
 * it read the Views node. Each input handler returns false while there is no root, otherwise
 * whatever the root returns.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using System;
using System.Collections;
using System.Text;
using System.Xml;
using UnityEngine;

namespace MinoLix.UI
{
    public class UIManager : TSingleton<UIManager>, IEventProcessor
    {
        public UIRoot uiRoot { get; private set; }

        void Load( XmlDocument doc )
        {
            XmlNode root = doc.SelectSingleNode( "Root" );
            // A missing Root, UIRootURL or Views node is logged and leaves the current root
            // untouched.
            if( null == root )
            {
                StaticLogger.Error( "Invlaid UIRoot xml configuration." );
                return;
            }

            XmlNode uiRootUrlNode = root.SelectSingleNode( "UIRootURL" );
            XmlNode viewsNode = root.SelectSingleNode( "Views" );
            if( null == uiRootUrlNode || null == viewsNode )
            {
                StaticLogger.Error( "Invlaid UIRoot xml configuration." );
                return;
            }

            // Existing roots are destroyed before the new one is created. CreateDynamic also
            // clears them itself.
            ClearUIRoots();
            CreateDynamic( "UIRoot" , uiRootUrlNode.InnerText );
            if( uiRoot != null )
            {
                uiRoot.InitFromXml( viewsNode );
            }
        }

        /// <summary>
        /// 同步加载View配置文件
        /// </summary>
        public void InitConfiguration( string xml )
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With a null resolver, external entities and DTDs are not fetched during loading.
                doc.XmlResolver = null;
                // XmlDocument.Load takes a file path or URI, not XML text. Read and parse errors
                // are logged, not rethrown.
                doc.Load( xml );
                Load( doc );
            }
            catch( Exception e )
            {
                StaticLogger.Error( "[InitConfiguration] " + e );
            }
        }

        public IEnumerator InitConfigurationAsync( string xml )
        {
            AsyncSwith controler = new AsyncSwith( false , false );
            StringBuilder xmlData = new StringBuilder();
            yield return FileHelper.ReadFileAsync( xml , 1048576 , ( ( bool bSuccess , byte[] data , int length ) =>
            {
                // Bytes are appended as UTF-8 text only when the read succeeded, length equals the
                // array length and is above zero. A failed read sets Stop, which skips parsing
                // below.
                if( bSuccess )
                {
                    if( length == data.Length )
                    {
                        if( length > 0 )
                        {
                            string text = System.Text.Encoding.UTF8.GetString( data , 0 , length );
                            xmlData.Append( text );
                        }
                    }
                }
                else
                {
                    controler.Stop = true;
                }
                return controler;
            } ) );

            if( !controler.Stop )
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    string xmlString = xmlData.ToString();
                    // LoadXml parses the collected text, whereas the synchronous loader reads from
                    // a path.
                    doc.LoadXml( xmlString );
                    Load( doc );
                }
                catch( Exception e )
                {
                    StaticLogger.Error( "[InitConfigurationAsync] " + e );
                }
            }
        }

        public UIRoot CreateDynamic( string name , string prefab )
        {
            ClearUIRoots();

            // If no prefab root can be loaded, the resource helper creates a root instead.
            UIRoot prefabRoot = UIResource.Instance().LoadRoot( prefab );
            if( null != prefabRoot )
            {
                var ui = UnityEngine.Object.Instantiate( prefabRoot.gameObject ) as GameObject;
                uiRoot = ui.GetComponent<UIRoot>();
            }
            else
            {
                uiRoot = UIResource.Instance().CreateDynamicRoot( "UIRoot" );
            }

            // The given name is applied only when a prefab URL was supplied.
            if( !string.IsNullOrEmpty( prefab ) )
            {
                uiRoot.name = name;
            }

            uiRoot.transform.SetAsLastSibling();
            return uiRoot;
        }
        void ClearUIRoots()
        {
            // FindObjectsOfType finds only active UIRoot objects. DestroyImmediate removes them at
            // once rather than at the end of the frame, so they are gone before the new root is
            // made.
            UIRoot[] roots = UnityEngine.Object.FindObjectsOfType<UIRoot>();
            for( int i = 0 ; i < roots.Length ; i++ )
            {
                UnityEngine.Object.DestroyImmediate( roots[ i ].gameObject );
            }
        }

        public void WriteXml( UIRoot root , string path )
        {
            root.WriteToXml( path );
            StaticLogger.Info( "Skin xml has been written to " + path );
        }

        //=============================== input event handling  ===============================

        public bool OnLButtonDown( Vector3 pos )
        {
            // The && short-circuit keeps the call away from a missing root. Every handler below
            // uses the same guard.
            return uiRoot != null && uiRoot.OnLButtonDown( pos );
        }

        public bool OnLButtonUp( Vector3 pos )
        {
            return uiRoot != null && uiRoot.OnLButtonUp( pos );
        }

        public bool OnRButtonDown( Vector3 pos )
        {
            return uiRoot != null && uiRoot.OnRButtonDown( pos );
        }

        public bool OnRButtonUp( Vector3 pos )
        {
            return uiRoot != null && uiRoot.OnRButtonUp( pos );
        }

        public bool OnMouseMove( Vector3 pos , PressedKey ePressedKey )
        {
            return uiRoot != null && uiRoot.OnMouseMove( pos , ePressedKey );
        }

        public bool OnMButtonDown( Vector3 pos )
        {
            return uiRoot != null && uiRoot.OnMButtonDown( pos );
        }

        public bool OnMButtonUp( Vector3 pos )
        {
            return uiRoot != null && uiRoot.OnMButtonUp( pos );
        }

        public bool OnMouseScroll( float delta )
        {
            return uiRoot != null && uiRoot.OnMouseScroll( delta );
        }

        public bool OnKeyDown( KeyCode key , PressedKey eKeyStat )
        {
            return uiRoot != null && uiRoot.OnKeyDown( key , eKeyStat );
        }

        public bool OnKeyUp( KeyCode key , PressedKey eKeyStat )
        {
            return uiRoot != null && uiRoot.OnKeyUp( key , eKeyStat );
        }

        public bool OnKeyHold( KeyCode key , PressedKey eKeyStat )
        {
            return uiRoot != null && uiRoot.OnKeyHold( key , eKeyStat );
        }

        public void OnRender()
        {
            if( uiRoot != null ) uiRoot.OnRender();
        }

        public void OnRenderUI()
        {
            if( uiRoot != null )
            {
                // The previous GLDraw UI setting is saved here and restored in finally, even if
                // the root's rendering throws.
                var uiOriRenderingValue = GLDraw.EnableUI( true );
                try
                {
                    uiRoot.OnRenderUI();
                }
                finally
                {
                    GLDraw.EnableUI( uiOriRenderingValue );
                }
            }
        }

        public void Tick( float deltaTime )
        {
            if( uiRoot != null )
                uiRoot.Tick( deltaTime );
        }
    }
}
