/*
 * Registers three recording layers (Console, UI and State) with the shared InputController and
 * drives it frame by frame through EngineHost's simulated mouse and keyboard. The events are
 * written into one list shared by the layers, so it records both the order in which the layers
 * were called and where delivery stopped. Other tests cover the layer mask, modifier flags and key
 * hold, scroll scaling, a release made up after a missed frame, UI focus filtering, and
 * EventDispatcher's queued delivery on Tick. The constructor resets the engine, since the
 * controller is a singleton shared by every test.
 */
using System;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.Game.Event;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Security.Tests
{
    public class InputTests
    {
        // Records each event it gets as "<layer> <event>" in one list shared by the layers.
        class Layer : IEventProcessor
        {
            /// <summary>
            /// Shared by all layers, so entries from different layers keep their true relative
            /// order.
            /// </summary>
            public readonly List<string> Got;
            public readonly string Name;
            public bool Eat;

            public Layer(string name, List<string> got)
            {
                Name = name;
                Got = got;
            }

            bool Take(string e)
            {
                Got.Add(Name + " " + e);
                // True tells the controller the event is consumed, so the layers after this one
                // don't get it.
                return Eat;
            }

            public bool OnLButtonDown(Vector3 p) => Take("LDown " + p.x + "," + p.y);
            public bool OnLButtonUp(Vector3 p) => Take("LUp");
            public bool OnRButtonDown(Vector3 p) => Take("RDown");
            public bool OnRButtonUp(Vector3 p) => Take("RUp");
            public bool OnMouseMove(Vector3 p, PressedKey k) => Take("Move " + p.x + "," + p.y + " " + (int)k);
            public bool OnMButtonDown(Vector3 p) => Take("MDown");
            public bool OnMButtonUp(Vector3 p) => Take("MUp");
            public bool OnMouseScroll(float d) => Take("Scroll " + d);
            public bool OnKeyDown(KeyCode key, PressedKey k) => Take("Down " + key + " " + (int)k);
            public bool OnKeyUp(KeyCode key, PressedKey k) => Take("Up " + key);
            public bool OnKeyHold(KeyCode key, PressedKey k) => Take("Hold " + key);
            public void OnRender() { }
            public void OnRenderUI() { }
            public void Tick(float deltaTime) { }
        }

        class Ping : EventBase
        {
        }

        readonly List<string> m_Got = new List<string>();
        readonly Layer m_Console;
        /// <summary>
        /// A singleton: layers and pressed state carry over between tests unless the constructor
        /// resets them.
        /// </summary>
        readonly InputController m_Input = TSingleton<InputController>.Instance();

        public InputTests()
        {
            EngineHost.Reset();
            // Gives the scene an EventSystem, so EventSystem.current exists for the UI selection
            // checks.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            m_Input.SetProcessLayer(ProcessLayer.PL_ALL);
            // Registration order (Console, UI, State) is the order the assertions expect events to
            // reach the layers.
            m_Input.RegisterProcessLayer(ProcessLayer.PL_Console, m_Console = new Layer("C", m_Got));
            m_Input.RegisterProcessLayer(ProcessLayer.PL_UI, new Layer("U", m_Got));
            m_Input.RegisterProcessLayer(ProcessLayer.PL_State, new Layer("S", m_Got) { Eat = true });
            // Lets go of what an earlier test left pressed in the shared controller.
            Frame();
            Frame();
            m_Got.Clear();
        }

        // One frame as SystemManager runs it: the controller polls the input set before the frame.
        void Frame()
        {
            // Polls the input first, then advances the engine, in the order SystemManager follows
            // in a frame.
            m_Input.ProcessUserInput();
            EngineHost.RunFrame();
        }

        [Fact]
        public void LayersGetInputInOrderUntilOneConsumesIt()
        {
            EngineHost.SetMouse(100, 50);
            EngineHost.SetMouseButton(0, true);
            Frame();
            m_Console.Eat = true;
            EngineHost.SetMouseButton(0, false);
            Frame();
            // Nothing eats the press until State, which is last, so all three get it, along with
            // the move carrying the pressed-key flags (64 while the button is held). Once Console
            // eats, the release stops there.
            Assert.Equal(new[] { "C LDown 100,50", "U LDown 100,50", "S LDown 100,50", "C Move 100,50 64", "U Move 100,50 64", "S Move 100,50 64", "C LUp" }, m_Got);
        }

        [Fact]
        public void DisabledLayersGetNothing()
        {
            m_Console.Eat = true;
            // Console would eat A, but its layer is masked out, so UI and State get A.
            m_Input.SetProcessLayer(ProcessLayer.PL_UI | ProcessLayer.PL_State);
            EngineHost.PressKey(KeyCode.A);
            Frame();
            // With the mask set to none, and then to UGUI alone, none of the three layers receives
            // the later key and mouse input.
            m_Input.SetProcessLayer(ProcessLayer.PL_None);
            EngineHost.PressKey(KeyCode.B);
            EngineHost.SetMouse(10, 10);
            Frame();
            m_Input.SetProcessLayer(ProcessLayer.PL_UGUI);
            EngineHost.PressKey(KeyCode.Tab);
            Frame();
            Assert.Equal(new[] { "U Down A 0", "S Down A 0" }, m_Got);
        }

        [Fact]
        public void KeysCarryModifiersThenHoldAndRelease()
        {
            m_Input.SetProcessLayer(ProcessLayer.PL_State);
            EngineHost.SetKey(KeyCode.LeftShift, true);
            EngineHost.SetKey(KeyCode.A, true);
            Frame();
            Frame();
            EngineHost.SetKey(KeyCode.A, false);
            Frame();
            EngineHost.SetKey(KeyCode.LeftShift, false);
            Frame();
            // Shift adds 4 to the flags of both key downs. Later frames report a hold for each key
            // still pressed, and in the frame where A is released its up comes before Shift's
            // hold.
            Assert.Equal(new[] { "S Down A 4", "S Down LeftShift 4", "S Hold A", "S Hold LeftShift", "S Up A", "S Hold LeftShift", "S Up LeftShift" }, m_Got);
        }

        [Fact]
        public void MouseMovesScrollsAndALostReleaseIsMadeUp()
        {
            m_Input.SetProcessLayer(ProcessLayer.PL_State);
            EngineHost.SetMouse(0.5f, 0);
            EngineHost.SetScroll(2);
            Frame();
            EngineHost.SetMouseButton(1, true);
            Frame();
            // The button is let go while the program isn't polling, so its up flag is missed.
            EngineHost.SetMouseButton(1, false);
            EngineHost.RunFrame();
            EngineHost.SetMouse(5, 6);
            Frame();
            Frame();
            // A scroll of 2 reaches the layer as 0.2. The right release missed during the unpolled
            // frame is still reported as RUp on the next poll, before the move to (5, 6), and the
            // final frame adds nothing.
            Assert.Equal(new[] { "S Scroll 0.2", "S RDown", "S RUp", "S Move 5,6 0" }, m_Got);
        }

        [Fact]
        public void SelectedUiObjectLeavesOnlyUiKeys()
        {
            var field = new GameObject("Field");
            EventSystem.current.SetSelectedGameObject(field);
            EngineHost.PressKey(KeyCode.A);
            EngineHost.PressKey(KeyCode.Tab);
            EngineHost.SetMouseButton(0, true);
            // With a UI object selected, only Tab gets through to the layers; the key A and the
            // mouse press are dropped.
            m_Input.ProcessUserInput();
            Assert.Equal(new[] { "C Down Tab 0", "U Down Tab 0", "S Down Tab 0" }, m_Got);

            EngineHost.SetMouseButton(0, false);
            EventSystem.current.SetSelectedGameObject(EventSystem.current.gameObject);
            // When the selected object has one of the listed component types, the selection is
            // kept; any other selected object is cleared.
            m_Input.ResetUISelect(new[] { typeof(EventSystem) });
            Assert.NotNull(EventSystem.current.currentSelectedGameObject);
            EventSystem.current.SetSelectedGameObject(field);
            m_Input.ResetUISelect(new[] { typeof(EventSystem) });
            Assert.Null(EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void DispatcherDeliversQueuedEventsOnTickThenDropsTheListeners()
        {
            EventDispatcher dispatcher = TSingleton<EventDispatcher>.Instance();
            var ping = new Ping();
            var got = new List<string>();
            // This listener dispatches the same event again while handling it, which checks that
            // the nested dispatch is not delivered on the next tick.
            dispatcher.RegistEventListener(ping, e =>
            {
                got.Add(e.eventName);
                dispatcher.DispatchEvent(ping);
            });
            dispatcher.RegistEventListener(ping, e => got.Add("second"));
            dispatcher.DispatchEvent(ping);
            dispatcher.DispatchEvent(ping);
            // Dispatching only queues the event; no listener runs before Tick.
            Assert.Empty(got);
            dispatcher.Tick();
            // Both listeners ran once, in registration order, although the event was dispatched
            // twice.
            Assert.Equal(new[] { typeof(Ping).FullName, "second" }, got);
            dispatcher.Tick();
            // The second tick delivers nothing: the listeners are gone after the first delivery,
            // including for the event dispatched again inside the handler.
            Assert.Equal(2, got.Count);
        }
    }
}
