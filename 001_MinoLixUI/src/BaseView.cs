/*
 * Concrete view that adds lifecycle hooks, background geometry, widget lookup and input forwarding
 * to the observable base. The sealed Awake gathers nested BaseView children, makes sure a UIMask
 * background exists and indexes widget proxies by id. It then calls OnCreate and sends
 * ViewCreatedEvent. Unity's enable, disable and destroy callbacks likewise run the OnShow, OnHide
 * and OnDestroyed hooks before notifying observers. Show and Hide send a before-event, then toggle
 * the component and GameObject, which triggers those callbacks. Position, size, colour and the
 * other appearance properties all go through the background mask, so Awake must have run before
 * they are used.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MinoLix.UI
{
    public class BaseView : AbstractView
    {
        /// <summary>
        /// Exposed through isDynamic. A dynamic view registers itself in its parent's
        /// dynamicChildren whenever its parent changes.
        /// </summary>
        [ReadOnly] [SerializeField]
        bool m_dynamic = false;

        [ReadOnly] [SerializeField]
        ViewType m_ViewType = ViewType.Overlap;

        [SerializeField]
        int m_viewId;

        /// <summary>
        /// Rebuilt in Awake with every active BaseView below this one, at any depth, excluding this
        /// view.
        /// </summary>
        internal List<BaseView> staticChildren { get; set; } = new List<BaseView>();

        /// <summary>
        /// Maintained only by the parent setter, and only for dynamic views.
        /// </summary>
        internal List<BaseView> dynamicChildren { get; set; } = new List<BaseView>();

        const int kMinimizeWidgetId = 1;

        [ReadOnly] [SerializeField]
        int m_dynamicWidgetId = kMinimizeWidgetId;

        /// <summary>
        /// Maps each proxy's widgetId to the proxy. InitWidgets fills it only on the outermost
        /// view, so a nested view keeps an empty map.
        /// </summary>
        protected Dictionary<int, AbstractUIWidgetProxy> chlidWidgets { get; }
                                   = new Dictionary<int, AbstractUIWidgetProxy>();

        [ReadOnly] [SerializeField]
        BaseView m_Parent;

        /// <summary>
        /// Set by the alignment setter. Any later write to position resets it to None, so a manual
        /// move drops the alignment.
        /// </summary>
        private AlignmentType m_Alignment = AlignmentType.None;

        /// <summary>
        /// Unity's isActiveAndEnabled is true only when this component is enabled and its
        /// GameObject is active in the hierarchy.
        /// </summary>
        public bool isVisible => isActiveAndEnabled;

        public bool isDynamic
        {
            get => m_dynamic;
            internal set
            {
                m_dynamic = value;
            }
        }

        public ViewType viewType
        {
            get => m_ViewType;
            internal set => m_ViewType = value;
        }

        public int viewId
        {
            get => m_viewId;
            internal set
            {
                m_viewId = value;
            }
        }

        public int dynamicWidgetId
        {
            get => m_dynamicWidgetId;
            private set
            {
                m_dynamicWidgetId = value;
            }
        }

        /// <summary>
        /// Logs a warning and returns null when no proxy has that id, for example when called on a
        /// nested view, whose map stays empty.
        /// </summary>
        public AbstractUIWidgetProxy GetWidget(int componentid)
        {
            AbstractUIWidgetProxy widget;
            if( chlidWidgets.TryGetValue( componentid , out widget ) )
            {
                return widget;
            }
            StaticLogger.Warning( "控件字典中没有id：" + componentid );
            return null;
        }

        public BaseView parent
        {
            get => m_Parent;
            internal set
            {
                // For a dynamic view, the old parent's list is updated before the reference
                // changes, so the view never sits in two parents' lists. Assigning null only
                // detaches it. A non-dynamic view just stores the reference.
                if( isDynamic && m_Parent != null )
                {
                    m_Parent.dynamicChildren.Remove( this );
                }
                m_Parent = value;
                if( isDynamic && m_Parent != null )
                {
                    m_Parent.dynamicChildren.Add( this );
                }
            }
        }

        private UIMask background { get; set; }

        public void Show( ViewType type , BaseView inParent = null )
        {
            // Returns without notifying or changing anything when there is neither a view type nor
            // a parent.
            if( ViewType.None == type && null == inParent )
            {
                return;
            }

            // Sent before parent and type change, so observers still see the old state. Setting
            // enabled and activating the GameObject then lets Unity call OnEnable, which runs
            // OnShow and sends ViewShowEvent.
            Notify( new ViewBeforeShowEvent() );

            parent = inParent;
            viewType = type;

            enabled = true;
            gameObject.SetActive( true );
        }
        public void Hide()
        {
            Notify( new ViewBeforeHideEvent() );

            // SetActive(false) makes Unity call OnDisable (OnHide, then ViewHideEvent) at once.
            // enabled is cleared afterwards, so a later SetActive(true) on its own does not bring
            // the view back.
            gameObject.SetActive( false );
            enabled = false;
        }

        public AlignmentType alignment
        {
            get => m_Alignment;
            set
            {
                // The position setter ignores writes while fullscreen, so fullscreen is turned off
                // first.
                if( fullscreen )
                {
                    fullscreen = false;
                }
                // World corners come in Unity's order: bottom-left, top-left, top-right,
                // bottom-right. The arithmetic treats position as the view's bottom-left corner.
                // Example for Center: parent corners (0,0) and (800,600) with size (200,100) give
                // (400,300) - (100,50) = (300,250).
                RectTransform parentRect = transform.parent as RectTransform;
                Vector3 size = this.size;
                Vector3[] corners = new Vector3[ 4 ];
                parentRect.GetWorldCorners( corners );
                switch( value )
                {
                    case AlignmentType.LeftBottom:
                    this.position = corners[ 0 ];
                    break;

                    case AlignmentType.LeftTop:
                    this.position = new Vector2( corners[ 1 ].x , corners[ 1 ].y - size.y );
                    break;

                    case AlignmentType.RightTop:
                    this.position = corners[ 2 ] - size;
                    break;

                    case AlignmentType.RightBottom:
                    this.position = new Vector2( corners[ 3 ].x - size.x , corners[ 3 ].y );
                    break;

                    case AlignmentType.Center:
                    this.position = ( corners[ 0 ] + corners[ 2 ] ) * 0.5f - size * 0.5f;
                    break;

                    // Centred horizontally at the top. With the same numbers, x = (0 + 800 - 200)
                    // * 0.5 = 300 and y = 600 - 100 = 500.
                    case AlignmentType.Top:
                    this.position = new Vector2( ( corners[ 1 ].x + corners[ 2 ].x - size.x ) * 0.5f , corners[ 1 ].y - size.y );
                    break;

                    case AlignmentType.Bottom:
                    this.position = new Vector2( ( corners[ 0 ].x + corners[ 3 ].x - size.x ) * 0.5f , corners[ 0 ].y );
                    break;
                }
                // Stored after the switch because each position write resets it to None. A value
                // with no case leaves the position alone but is still recorded.
                m_Alignment = value;
            }
        }
        public Vector3 position
        {
            get => background.position;
            internal set
            {
                // Writes are dropped while the background is fullscreen, and only an accepted
                // write clears the alignment.
                if( !background.fullscreen )
                {
                    background.position = value;
                    m_Alignment = AlignmentType.None;
                }
            }
        }

        public Vector3 localPosition
        {
            get => background.localPosition;
            set
            {
                if( !background.fullscreen )
                {
                    background.localPosition = value;
                }
            }
        }

        public Vector2 size
        {
            // Reads the mask size. Writes are dropped while the background is fullscreen.
            get => background.maskSize;
            set
            {
                if( !background.fullscreen )
                {
                    background.size = value;
                }
            }
        }

        public Vector3[] corners
        {
            get
            {
                // Builds a new array on each read, in world space and in the same corner order as
                // above.
                Vector3[] c = new Vector3[ 4 ];
                background.rect.GetWorldCorners( c );
                return c;
            }
        }

        public Vector3[] localCorners
        {
            get
            {
                Vector3[] c = new Vector3[ 4 ];
                background.rect.GetLocalCorners( c );
                return c;
            }
        }

        public Color bgColor
        {
            get => background.color;
            set
            {
                background.color = value;
            }
        }

        public Sprite bgTexture
        {
            get => background.texture;
            set => background.texture = value;
        }

        public Material bgMaterial
        {
            get => background.material;
            set => background.material = value;
        }

        public bool fullscreen
        {
            get => background.fullscreen;
            set => background.fullscreen = value;
        }

        public bool maskEnabled
        {
            get => background.maskEnabled;
            set => background.maskEnabled = value;
        }

        public bool hasParent
        {
            get
            {
                // Includes this view itself and inactive ancestors, so more than one result means
                // some ancestor also carries a BaseView.
                BaseView[] components = GetComponentsInParent<BaseView>( true );
                //if only one BaseView component ,return false,because self.
                return components.Length == 1 ? false : true;
            }
        }

        public bool PointTest( Vector3 screenPoint )
        {
            // Tests the point against the background rect. This overload passes no camera.
            return RectTransformUtility.RectangleContainsScreenPoint( background.rect , screenPoint );
        }

        //============================ UIEventHandle register ============================

        public void RegisterCallback( Button button , UnityAction<GameObject> callback )
        {
            // The lambda captures the button so the callback receives its GameObject. Each call
            // adds another listener, so registering twice runs the callback twice.
            button.onClick.AddListener( () =>
            {
                callback( button.gameObject );
            } );
        }


        public void RegisterCallback( SliderProxy slider , UnityAction<GameObject , float> callback )
        {
            // The proxy overloads leave registration to the proxy's own AddListener.
            slider.AddListener( callback );
        }

        public void RegisterCallback( ToggleProxy toggle , UnityAction<GameObject , bool> callback )
        {
            toggle.AddListener( callback );
        }

        public void RegisterCallback( ScrollbarProxy scrollbar , UnityAction<GameObject , float> callback )
        {
            scrollbar.AddListener( callback );
        }

        public void RegisterCallback( DropdownProxy dropdown , UnityAction<GameObject , int> callback )
        {
            dropdown.AddListener( callback );
        }

        public void RegisterCallback( InputFieldProxy inputField ,
                                                   UnityAction<GameObject , string> callback )
        {
            inputField.AddListener( callback );
        }

        public void RegisterCallback( LabelProxy lable , UnityAction<GameObject , string> callback )
        {
            lable.AddListener( callback );
        }

        /// <summary>
        /// These internal entry points run the protected virtual hooks. Subclasses override the
        /// hooks, not these wrappers.
        /// </summary>
        internal void InternalUpdateResolution( float width , float height )
        {
            OnResolutionChanged( width , height );
        }

        internal void InternalUpdate( float fDelta )
        {
            Tick( fDelta );
        }

        internal void InternalRender()
        {
            OnRender();
        }

        internal void InternalRenderUI()
        {
            OnRenderUI();
        }

        /// <summary>
        /// Formats as name[viewId][type]. For example, a view named Panel with id 3 gives
        /// "Panel[3][MinoLix.UI.BaseView]".
        /// </summary>
        string viewDescribe => string.Format( "{0}[{1}][{2}]" , name , viewId , GetType() );

        /// <summary>
        /// Empty hooks for subclasses. OnCreate runs once from Awake, after children, background
        /// and widgets are set up.
        /// </summary>
        protected virtual void OnCreate()
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void OnDestroyed()
        {
        }

        protected virtual void Tick( float fDeltaTime )
        {
        }

        protected virtual void OnRender()
        {
        }

        protected virtual void OnRenderUI()
        {
        }

        protected virtual void OnResolutionChanged( float width , float height )
        {
            StaticLogger.Info( $"{viewDescribe} OnResolutionChanged {width} {height}" );
        }

        /// <summary>
        /// Sealed so the set-up order stays fixed. The base first sends PreprocessView, and the
        /// background must exist before any geometry property is touched. OnCreate runs only after
        /// children, background and widgets are ready.
        /// </summary>
        protected sealed override void Awake()
        {
            base.Awake();

            InitStaticChildren();
            InitBackground();
            InitWidgets();

            OnCreate();

            Notify( new ViewCreatedEvent() );
        }

        protected sealed override void OnEnable()
        {
            // The subclass hook runs before observers are told, so they see its updated state. The
            // disable and destroy callbacks below follow the same order.
            OnShow();

            Notify( new ViewShowEvent() );
        }

        protected sealed override void OnDisable()
        {
            OnHide();

            Notify( new ViewHideEvent() );
        }

        protected sealed override void OnDestroy()
        {
            OnDestroyed();

            Notify( new ViewDestroyEvent() );
        }

        void InitStaticChildren()
        {
            // Without includeInactive only active descendants are found. The result also contains
            // this view, which is removed next.
            var baseViews = transform.GetComponentsInChildren<BaseView>();
            staticChildren = baseViews.ToList();
            staticChildren.Remove( this );
        }

        void InitBackground()
        {
            // Keeps an existing background, else reuses a UIMask already on this GameObject, and
            // adds one only if neither exists.
            if( background != null )
                return;
            background = GetComponent<UIMask>();
            if( background != null )
                return;
            background = gameObject.AddComponent<UIMask>();
        }

        void InitWidgets()
        {
            // Only the outermost view indexes widgets. Its GetComponentsInChildren also reaches
            // proxies inside nested views, so the top view holds them all.
            if( hasParent ) return;
            chlidWidgets.Clear();
            //init proxy here...
            InitWidgetEvent<EventfulButton , EventfulButtonProxy>();
            InitWidgetEvent<Button , ButtonProxy>();
            InitWidgetEvent<Toggle , ToggleProxy>();
            InitWidgetEvent<Slider , SliderProxy>();
            InitWidgetEvent<Scrollbar , ScrollbarProxy>();
            InitWidgetEvent<Dropdown , DropdownProxy>();
            InitWidgetEvent<InputField , InputFieldProxy>();
            InitWidgetEvent<Label , LabelProxy>();
            InitWidgetEvent<ImageLabel , ImageLabelProxy>();
        }

        void InitWidgetEvent<T , P>() where T : Component where P : UIWidgetProxy<T>
        {
            // Inactive proxies are included. Each proxy's OnCreate runs before it is indexed. A
            // widgetId already in the map makes Dictionary.Add throw, which ends the rest of
            // InitWidgets.
            P[] proxies = GetComponentsInChildren<P>( true );
            for( int i = 0 ; i < proxies.Length ; i++ )
            {
                proxies[ i ].OnCreate();
                chlidWidgets.Add( proxies[ i ].widgetId , proxies[ i ] );
            }
        }

        /// <summary>
        /// Each input hook returns false unless a subclass overrides it, and its Internal wrapper
        /// passes that result back unchanged.
        /// </summary>
        protected virtual bool OnLButtonDown( Vector3 pos )
        {
            return false;
        }

        internal bool InternalLButtonDown( Vector3 pos )
        {
            return OnLButtonDown( pos );
        }

        protected virtual bool OnLButtonUp( Vector3 pos )
        {
            return false;
        }

        internal bool InternalLButtonUp( Vector3 pos )
        {
            return OnLButtonUp( pos );
        }

        protected virtual bool OnRButtonDown( Vector3 pos )
        {
            return false;
        }

        internal bool InternalRButtonDown( Vector3 pos )
        {
            return OnRButtonDown( pos );
        }

        protected virtual bool OnRButtonUp( Vector3 pos )
        {
            return false;
        }

        internal bool InternalRButtonUp( Vector3 pos )
        {
            return OnRButtonUp( pos );
        }

        protected virtual bool OnMouseMove( Vector3 pos , PressedKey ePressedKey )
        {
            return false;
        }

        internal bool InternalMouseMove( Vector3 pos , PressedKey ePressedKey )
        {
            return OnMouseMove( pos , ePressedKey );
        }

        protected virtual bool OnMButtonDown( Vector3 pos )
        {
            return false;
        }

        internal bool InternalMButtonDown( Vector3 pos )
        {
            return OnMButtonDown( pos );
        }

        protected virtual bool OnMButtonUp( Vector3 pos )
        {
            return false;
        }

        internal bool InternalMButtonUp( Vector3 pos )
        {
            return OnMButtonUp( pos );
        }

        protected virtual bool OnMouseScroll( float delta )
        {
            return false;
        }

        internal bool InternalMouseScroll( float delta )
        {
            return OnMouseScroll( delta );
        }

        protected virtual bool OnKeyDown( KeyCode key , PressedKey eKeyStat )
        {
            return false;
        }

        internal bool InternalKeyDown( KeyCode key , PressedKey eKeyStat )
        {
            return OnKeyDown( key , eKeyStat );
        }

        protected virtual bool OnKeyUp( KeyCode key , PressedKey eKeyStat )
        {
            return false;
        }

        internal bool InternalKeyUp( KeyCode key , PressedKey eKeyStat )
        {
            return OnKeyUp( key , eKeyStat );
        }

        protected virtual bool OnKeyHold( KeyCode key , PressedKey eKeyStat )
        {
            return false;
        }

        internal bool InternalKeyHold( KeyCode key , PressedKey eKeyStat )
        {
            return OnKeyHold( key , eKeyStat );
        }
    }
}
