/*
 * Turns Unity's polled keyboard and mouse state into events for up to three registered processors.
 * ProcessUserInput expects one call per frame, since it reads Unity's per-frame Down and Up flags:
 * it rebuilds the modifier mask, walks a key list, then handles the three mouse buttons, movement
 * and scroll. Each event visits the Console, UI and State layers in that order, skipping layers
 * masked out by m_eEnabledLayers or lacking a processor, and stops at the first processor that
 * returns true. m_mapKeyState carries each key's Released, Pressed or Repeated state across frames
 * so that hold events and missed releases can be handled.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using MinoLix.Core;

namespace MinoLix
{
    public sealed class InputController : TSingleton<InputController>
    {
        public InputController()
        {
            m_vMousePos = Vector3.zero;
            m_eEnabledLayers = ProcessLayer.PL_ALL;//默认处理事件
            m_bFirstUpdate = true;
            m_vMouseMoveDelta = Vector3.zero;
            // 注意以下顺序影响事件传递优先级
            m_OrderedPLayers = new List<ProcessLayer>()
            {
                ProcessLayer.PL_Console,
                ProcessLayer.PL_UI,
                ProcessLayer.PL_State,
            };
            // Holds at most one processor per layer; RegisterProcessLayer fills it and accepts
            // only the layers listed in m_OrderedPLayers.
            m_ProcessLayers = new Dictionary<ProcessLayer, IEventProcessor>();
            // Modifier keys held in a frame are ORed into m_eStateKey through these flags, so
            // LeftShift plus RightControl gives LShift|RCtrl.
            m_mapStateKey = new Dictionary<KeyCode, PressedKey>()
            {
                { KeyCode.LeftControl,     PressedKey.LCtrl },
                { KeyCode.RightControl,    PressedKey.RCtrl },
                { KeyCode.LeftAlt,         PressedKey.LAlt  },
                { KeyCode.RightAlt,        PressedKey.RAlt  },
                { KeyCode.LeftShift,       PressedKey.LShift},
                { KeyCode.RightShift,      PressedKey.RShift}
            };
            // Keys still polled while a UGUI object is selected or the enabled layer is exactly
            // PL_UGUI. Each one also appears in m_arrProcessKey, so each has an entry in
            // m_mapKeyState.
            m_arrUISpecialKey = new List<KeyCode>()
            {
                KeyCode.Tab,
                KeyCode.Return,
                KeyCode.Backspace,
                KeyCode.KeypadEnter,
                KeyCode.KeypadPeriod,
                KeyCode.Escape,
                KeyCode.BackQuote,
                KeyCode.F1,
                KeyCode.F2,
                KeyCode.F3,
                KeyCode.F4,
                KeyCode.F5,
                KeyCode.F6,
                KeyCode.F7,
                KeyCode.F8,
                KeyCode.F9,
                KeyCode.F10,
                KeyCode.F11,
                KeyCode.F12

            };
            // Full key list polled in normal frames. Only keys in this list, plus the three mouse
            // buttons, get entries in m_mapKeyState, and InputKey indexes that map for every key
            // it is given.
            m_arrProcessKey = new List<KeyCode>()
            {
                KeyCode.Backspace,
                KeyCode.Escape,
                KeyCode.Space,
                KeyCode.Alpha0,
                KeyCode.Alpha1,
                KeyCode.Alpha2,
                KeyCode.Alpha3,
                KeyCode.Alpha4,
                KeyCode.Alpha5,
                KeyCode.Alpha6,
                KeyCode.Alpha7,
                KeyCode.Alpha8,
                KeyCode.Alpha9,
                KeyCode.A,
                KeyCode.B,
                KeyCode.C,
                KeyCode.D,
                KeyCode.E,
                KeyCode.F,
                KeyCode.G,
                KeyCode.H,
                KeyCode.I,
                KeyCode.J,
                KeyCode.K,
                KeyCode.L,
                KeyCode.M,
                KeyCode.N,
                KeyCode.O,
                KeyCode.P,
                KeyCode.Q,
                KeyCode.R,
                KeyCode.S,
                KeyCode.T,
                KeyCode.U,
                KeyCode.V,
                KeyCode.W,
                KeyCode.X,
                KeyCode.Y,
                KeyCode.Z,
                KeyCode.Keypad0,
                KeyCode.Keypad1,
                KeyCode.Keypad2,
                KeyCode.Keypad3,
                KeyCode.Keypad4,
                KeyCode.Keypad5,
                KeyCode.Keypad6,
                KeyCode.Keypad7,
                KeyCode.Keypad8,
                KeyCode.Keypad9,
                KeyCode.Delete,
                KeyCode.KeypadEnter,
                KeyCode.UpArrow,
                KeyCode.DownArrow,
                KeyCode.LeftArrow,
                KeyCode.RightArrow,//导演模式RightShift + RightArrow可进入观察者模式
                KeyCode.Home,
                KeyCode.End,
                KeyCode.PageUp,
                KeyCode.PageDown,

                //for UGUI processing
                KeyCode.Tab,
                KeyCode.Period,
                KeyCode.Return,
                KeyCode.KeypadPeriod,
                KeyCode.BackQuote,

                KeyCode.LeftControl,
                KeyCode.RightControl,
                KeyCode.LeftShift,
                KeyCode.RightShift,
                KeyCode.LeftAlt,
                KeyCode.RightAlt,
                KeyCode.F1,
                KeyCode.F2,
                KeyCode.F3,
                KeyCode.F4,
                KeyCode.F5,
                KeyCode.F6,
                KeyCode.F7,
                KeyCode.F8,
                KeyCode.F9,
                KeyCode.F10,
                KeyCode.F11,
                KeyCode.F12

            };
            m_mapKeyState = new Dictionary<KeyCode, KeyState>();
            // Must run after the key lists are built, since it seeds the map from m_arrProcessKey.
            ResetMapKeyState();
        }
        /// <summary>
        /// Marks every polled key and Mouse0 to Mouse2 as Released, creating the entries that later
        /// indexer reads rely on.
        /// </summary>
        private void ResetMapKeyState()
        {
            for (int i = 0; i < m_arrProcessKey.Count; ++i)
            {
                m_mapKeyState[m_arrProcessKey[i]] = KeyState.Released;
            }
            m_mapKeyState[KeyCode.Mouse0] = KeyState.Released;
            m_mapKeyState[KeyCode.Mouse1] = KeyState.Released;
            m_mapKeyState[KeyCode.Mouse2] = KeyState.Released;
        }
        public void ProcessUserInput()
        {
            // Seeding the position on the first call keeps the first InputMouseBtn delta from
            // spanning from the origin to the cursor.
            if (m_bFirstUpdate) { m_vMousePos = Input.mousePosition; m_bFirstUpdate = false; }
            // While UGUI owns focus, only the special keys are dispatched and mouse input is not
            // read at all. This branch runs even when the enabled layers are PL_None.
            if (EventSystem.current.currentSelectedGameObject != null || m_eEnabledLayers == ProcessLayer.PL_UGUI)
            {
                InputKey(ref m_arrUISpecialKey);
                return;
            }
            // PL_None blocks all key and mouse handling, so m_eStateKey and the mouse position
            // keep their last values.
            if (m_eEnabledLayers == ProcessLayer.PL_None) { return; }
            InputKey(ref m_arrProcessKey);
            InputMouseBtn();
        }
        // 当EventSystem中存在选中对象时，按下[Enter]会激活InputField，点击按钮也会一直处于选中状态
        // 如果再按[Enter]可能会触发其他接收[Enter]事件的控件
        public void ResetUISelect(Type[] exceptTypes)
        {
            // A null list means the selection is never cleared.
            if (exceptTypes == null) { return; }
            // This only runs on a frame when some mouse button is released. The selection is
            // dropped unless the selected object carries a component of one of exceptTypes; for
            // example, with {typeof(InputField)} a selected input field stays selected.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                GameObject currentSelectObj = EventSystem.current.currentSelectedGameObject;
                if (currentSelectObj != null)
                {
                    bool isExcept = false;
                    for (int i = 0; i < exceptTypes.Length; ++i)
                    {
                        if (currentSelectObj.GetComponent(exceptTypes[i]) != null)
                        {
                            isExcept = true;
                            break;
                        }
                    }

                    if (!isExcept)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                    }
                }
            }
        }

        /* 私有方法 */
        private bool CanProcessLayerEvent(ProcessLayer Layer)
        {
            // A layer passes when it shares any bit with the enabled mask.
            return (m_eEnabledLayers & Layer) != 0;
        }
        /// <summary>
        /// Returns true while any key of the list is not Released, though ProcessUserInput ignores
        /// the result. The list is only read, never reassigned.
        /// </summary>
        private bool InputKey(ref List<KeyCode> processKeys)
        {
            // The modifier mask is rebuilt from scratch on each call, so it reflects only keys
            // held in this frame.
            m_eStateKey = 0;
            var pressedKeys = m_mapStateKey.Keys.ToList();

            for (int i = 0; i < pressedKeys.Count; ++i)
            {
                KeyCode keyCode = pressedKeys[i];
                if (Input.GetKey(keyCode))
                {
                    m_eStateKey |= m_mapStateKey[keyCode];
                }
            }

            int pressedCount = 0;
            for (int i = 0; i < processKeys.Count; ++i)
            {
                KeyCode keyCode = processKeys[i];
                // Trace for one press: in frame 1, GetKeyDown dispatches down and sets Pressed,
                // then GetKey in the same pass moves the key to Repeated without a hold event.
                // From frame 2, each held frame dispatches a hold, and the release frame
                // dispatches up and sets Released.
                if (Input.GetKeyDown(keyCode))
                {
                    OnKeyDown(keyCode);
                }
                else if (Input.GetKeyUp(keyCode))
                {
                    OnKeyUp(keyCode);
                }
                else if (!Input.GetKey(keyCode) && m_mapKeyState[keyCode] == KeyState.Repeated)
                {
                    OnKeyUp(keyCode);
                }
                if (Input.GetKey(keyCode))
                {
                    OnKeyHold(keyCode);
                }
                // Counted after this frame's transitions, so a key released this frame is not
                // counted.
                if (m_mapKeyState[keyCode] != KeyState.Released)
                {
                    pressedCount += 1;
                }
            }
            return pressedCount > 0;
        }
        private void OnKeyDown(KeyCode key)
        {
            // Passes the current modifier mask so processors can tell Ctrl+S from S.
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //如果只是测试，则不会有Processor，载解场景时Timeline设置导致卡死问题
                    if (processor != null && processor.OnKeyDown(key, m_eStateKey)) { break; }
                }
            }

            // The key becomes Pressed whether or not any processor handled the down event.
            m_mapKeyState[key] = KeyState.Pressed;
        }
        private void OnKeyUp(KeyCode key)
        {
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //如果只是测试，则不会有Processor，载解场景时Timeline设置导致卡死问题
                    if (processor != null && processor.OnKeyUp(key, m_eStateKey)) { break; }
                }
            }
            m_mapKeyState[key] = KeyState.Released;
        }
        /// <summary>
        /// Only a Repeated key produces hold events, and Pressed is promoted silently. A key still
        /// Released, such as one whose down fell in an unpolled frame, gets no hold events until it
        /// is pressed again.
        /// </summary>
        private void OnKeyHold(KeyCode key)
        {
            KeyState keyState = m_mapKeyState[key];
            switch (keyState)
            {
                case KeyState.Pressed: m_mapKeyState[key] = KeyState.Repeated; break;
                case KeyState.Repeated:
                    {
                        for (int i = 0; i < m_OrderedPLayers.Count; ++i)
                        {
                            if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                            {
                                IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                                //如果只是测试，则不会有Processor，载解场景时Timeline设置导致卡死问题
                                if (processor != null && processor.OnKeyHold(key, m_eStateKey)) { break; }
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns true while any mouse button is not Released, though ProcessUserInput ignores it.
        /// </summary>
        private bool InputMouseBtn()
        {
            // m_vMousePos changes only here, so after frames that skip mouse handling the next
            // delta covers all movement since the last processed frame.
            m_vMouseMoveDelta = Input.mousePosition - m_vMousePos;
            m_vMousePos = Input.mousePosition;

            // These bits still describe the previous frame's buttons, since only the Down and Up
            // handlers below change m_eMouseKey.
            bool bLRBtns = ((m_eMouseKey & PressedKey.LButton) != 0);
            bool bRRBtns = ((m_eMouseKey & PressedKey.RButton) != 0);
            bool bMRBtns = ((m_eMouseKey & PressedKey.MButton) != 0);

            bool bLTDown = Input.GetMouseButtonDown(0);
            bool bLTUp = Input.GetMouseButtonUp(0);
            bool bLTHold = Input.GetMouseButton(0);

            bool bRTDown = Input.GetMouseButtonDown(1);
            bool bRTUp = Input.GetMouseButtonUp(1);
            bool bRTHold = Input.GetMouseButton(1);

            bool bMTDown = Input.GetMouseButtonDown(2);
            bool bMTUp = Input.GetMouseButtonUp(2);
            bool bMTHold = Input.GetMouseButton(2);

            //当焦点离开App,鼠标可能跑到App外面，导致没有车UpEvent，补发起来
            if (bLRBtns && !(bLTHold || bLTUp)) { OnLeftButtonUp(); }
            if (bRRBtns && !(bRTHold || bRTUp)) { OnRightButtonUp(); }
            if (bMRBtns && !(bMTHold || bMTUp)) { OnMiddleButtonUp(); }

            // Down wins over Up within one frame. If a click starts and ends in the same frame,
            // only down is sent here; next frame the bit is set while the button is neither held
            // nor released, so the block above sends the up.
            if (bLTDown) { OnLeftButtonDown(); } else if (bLTUp) { OnLeftButtonUp(); }
            if (bRTDown) { OnRightButtonDown(); } else if (bRTUp) { OnRightButtonUp(); }
            if (bMTDown) { OnMiddleButtonDown(); } else if (bMTUp) { OnMiddleButtonUp(); }

            // Hold only promotes Pressed to Repeated; unlike keys, no hold event goes to
            // processors.
            if (bLTHold) OnLeftButtonHold();
            if (bRTHold) OnRightButtonHold();
            if (bMTHold) OnMiddleButtonHold();

            //check mouse move
            bool moveMark = !CGMath.IsZeroVector(m_vMouseMoveDelta, 1.0f);
            // A delta that CGMath.IsZeroVector treats as zero at tolerance 1.0 sends no move
            // event.
            if (moveMark)
            {
                OnMouseMove();
            }
            //check mouse scroll
            float fScollDelta = Input.GetAxis("Mouse ScrollWheel");
            // "Mouse ScrollWheel" is Unity's default scroll axis, and values within 0.001 of zero
            // are ignored.
            bool scollMark = !CGMath.IsZeroFloat(fScollDelta, 0.001f);
            if (scollMark)
            {
                OnMouseScoll(fScollDelta);
            }
            //check keys
            return (m_mapKeyState[KeyCode.Mouse0] != KeyState.Released ||
                m_mapKeyState[KeyCode.Mouse1] != KeyState.Released ||
                m_mapKeyState[KeyCode.Mouse2] != KeyState.Released);
        }
        //mouse func begin
        private void OnLeftButtonDown()
        {
            // The bit and state change before dispatch, so a processor calling GetMouseKeyState
            // during OnLButtonDown already sees the left button down.
            m_eMouseKey |= PressedKey.LButton;
            m_mapKeyState[KeyCode.Mouse0] = KeyState.Pressed;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnLButtonDown(m_vMousePos)) { break; }
                }
            }
        }
        private void OnRightButtonDown()
        {
            // Same order as the left button: mask and state first, then dispatch in layer order.
            m_eMouseKey |= PressedKey.RButton;
            m_mapKeyState[KeyCode.Mouse1] = KeyState.Pressed;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnRButtonDown(m_vMousePos)) { break; }
                }
            }
        }
        private void OnMiddleButtonDown()
        {
            m_eMouseKey |= PressedKey.MButton;//鼠标中键 按下
            m_mapKeyState[KeyCode.Mouse2] = KeyState.Pressed;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnMButtonDown(m_vMousePos)) { break; }
                }
            }
        }
        private void OnLeftButtonUp()
        {
            // The bit is cleared before dispatch, so during OnLButtonUp GetMouseKeyState no longer
            // reports the left button.
            m_eMouseKey &= ~PressedKey.LButton;//鼠标左键 放开
            m_mapKeyState[KeyCode.Mouse0] = KeyState.Released;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnLButtonUp(m_vMousePos)) { break; }
                }
            }
        }
        private void OnRightButtonUp()
        {
            // Right and middle button ups follow the same clear-then-dispatch order.
            m_eMouseKey &= ~PressedKey.RButton;
            m_mapKeyState[KeyCode.Mouse1] = KeyState.Released;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnRButtonUp(m_vMousePos)) { break; }
                }
            }
        }
        private void OnMiddleButtonUp()
        {
            m_eMouseKey &= ~PressedKey.MButton;
            m_mapKeyState[KeyCode.Mouse2] = KeyState.Released;
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取到的点击坐标是鼠标按下的坐标
                    if (processor != null && processor.OnMButtonUp(m_vMousePos)) { break; }
                }
            }
        }
        private void OnLeftButtonHold()
        {
            // Mouse holds only track state for InputMouseBtn's return value; Repeated and Released
            // states are left as they are.
            KeyState keyState = m_mapKeyState[KeyCode.Mouse0];
            switch (keyState)
            {
                case KeyState.Pressed: m_mapKeyState[KeyCode.Mouse0] = KeyState.Repeated; break;
                default: break;
            }
        }
        private void OnRightButtonHold()
        {
            KeyState keyState = m_mapKeyState[KeyCode.Mouse1];
            switch (keyState)
            {
                case KeyState.Pressed: m_mapKeyState[KeyCode.Mouse1] = KeyState.Repeated; break;
                default: break;
            }
        }
        private void OnMiddleButtonHold()
        {
            KeyState keyState = m_mapKeyState[KeyCode.Mouse2];
            switch (keyState)
            {
                case KeyState.Pressed: m_mapKeyState[KeyCode.Mouse2] = KeyState.Repeated; break;
                default: break;
            }
        }
        private void OnMouseMove()
        {
            // Passes the button mask along with the position, so a processor can treat movement
            // with a button held as a drag.
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    //获取当前的鼠标坐标
                    if (processor != null && processor.OnMouseMove(m_vMousePos, m_eMouseKey)) { break; }
                }
            }
        }
        private void OnMouseScoll(float delta)
        {
            for (int i = 0; i < m_OrderedPLayers.Count; ++i)
            {
                if (CanProcessLayerEvent(m_OrderedPLayers[i]))
                {
                    IEventProcessor processor = LayerProcessor(m_OrderedPLayers[i]);
                    // The sign of the scroll delta comes straight from Unity's axis value.
                    if (processor != null && processor.OnMouseScroll(delta)) { break; }
                }
            }
        }
        // 获取鼠标坐标 left bottom 位置为 0
        public Vector2 GetMousePos()
        {
            // The Vector2 conversion drops the z component of the stored Input.mousePosition.
            return m_vMousePos;
        }
        // 获取鼠标键控制
        public PressedKey GetMouseKeyState()
        {
            // The down handlers set these bits and the up handlers clear them, including the late
            // ups sent after focus loss.
            return m_eMouseKey;
        }
        // 键盘控制键（ctrl alt shift）
        public PressedKey GetKeyState()
        {
            // Rebuilt only in InputKey, so in frames stopped by PL_None it keeps the last polled
            // modifiers.
            return m_eStateKey;
        }
        // 设置enable项，设置响应哪一层的输入事件
        public ProcessLayer SetProcessLayer(ProcessLayer newLayer)
        {
            // Returning the previous mask lets a caller switch, for example to PL_None, and later
            // restore exactly what was set before.
            ProcessLayer oldLayer = m_eEnabledLayers;
            m_eEnabledLayers = newLayer;
            return oldLayer;
        }
        public Vector3 GetMouseMoveDelta()
        {
            // Updated only in InputMouseBtn and not reset in frames that skip mouse handling.
            return m_vMouseMoveDelta;
        }

        public void RegisterProcessLayer(ProcessLayer layer, IEventProcessor processor)
        {
            // A null processor or a layer outside m_OrderedPLayers is ignored silently, and
            // registering a layer again replaces its processor.
            if (processor != null && m_OrderedPLayers.Contains(layer))
            {
                m_ProcessLayers[layer] = processor;
            }
        }
        private IEventProcessor LayerProcessor(ProcessLayer layer)
        {
            // An unregistered layer yields null, which every dispatch loop skips.
            if (m_ProcessLayers.ContainsKey(layer)) { return m_ProcessLayers[layer]; }
            return null;
        }
        public bool OnCtrlKeyState
        {
            // Uses exact equality: true only when one Ctrl key is the sole modifier, so Ctrl+Shift
            // or both Ctrl keys together give false.
            get { return (m_eStateKey == PressedKey.LCtrl) || (m_eStateKey == PressedKey.RCtrl); }
        }
        public bool OnAltKeyState
        {
            // Same exact match for Alt: true only for LAlt alone or RAlt alone.
            get { return (m_eStateKey == PressedKey.LAlt) || (m_eStateKey == PressedKey.RAlt); }
        }
        private Vector3 m_vMousePos;/* 来自Input的鼠标坐标对象*/
        private PressedKey m_eStateKey;/* 组合键Mask*/
        private PressedKey m_eMouseKey;/* 鼠标键 Mask*/
        private ProcessLayer m_eEnabledLayers;/* 可分配输入事件的层 */
        /// <summary>
        /// True until the first ProcessUserInput seeds m_vMousePos.
        /// </summary>
        private bool m_bFirstUpdate;
        /// <summary>
        /// Cursor movement between the last two processed mouse frames.
        /// </summary>
        private Vector3 m_vMouseMoveDelta;
        /// <summary>
        /// Dispatch order, which is also the set of layers RegisterProcessLayer accepts.
        /// </summary>
        private List<ProcessLayer> m_OrderedPLayers;
        private Dictionary<ProcessLayer, IEventProcessor> m_ProcessLayers;
        private Dictionary<KeyCode, PressedKey> m_mapStateKey;
        private List<KeyCode> m_arrUISpecialKey;
        private List<KeyCode> m_arrProcessKey;
        /// <summary>
        /// Per-key Released, Pressed or Repeated state carried between frames; keys outside
        /// m_arrProcessKey and Mouse0 to Mouse2 have no entry.
        /// </summary>
        private Dictionary<KeyCode, KeyState> m_mapKeyState;
    }
} // namespace MinoLix
