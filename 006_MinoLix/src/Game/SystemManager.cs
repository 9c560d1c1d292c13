/*
 * Unity component that boots and drives the framework. Awake sets up logging and the required
 * BaseGameLoop, quitting if its multi-instance check fails, then initializes the helper singletons
 * before the game loop. Start registers the UI controller and state manager as input layers,
 * Update ticks the subsystems each frame, OnGUI draws UI on repaint, and OnDestroy shuts the game
 * loop and logger down.
 */
using MinoLix;
using System;
using UnityEngine;

namespace MinoLix.Game
{
    public delegate void OnExtraRender();

    public enum PerformanceLevel
    {
        PL_LOW = 1,
        PL_MIDDLE = 2,
        PL_HIGH = 3,
        // Spellings the settings view uses.
        Low = PL_LOW,
        Normal = PL_MIDDLE,
        High = PL_HIGH,
    }

    [RequireComponent(typeof(BaseGameLoop))]
    [MinoLix.Core.ScriptOrder(-49)]
    public sealed class SystemManager : TSingletonComponent<SystemManager>
    {
        /// <summary>
        /// Static, so other code reaches the game loop without a SystemManager reference; set once
        /// in Init.
        /// </summary>
        public static BaseGameLoop gameLoop { get; set; }
        public PerformanceLevel pfLevel { get; set; } = PerformanceLevel.PL_HIGH;

        protected override void Init()
        {
            QualitySettings.vSyncCount = 1;
            Core.IO.LoggerObject loggerObj = GetComponent<Core.IO.LoggerObject>();
            if (null != loggerObj)
            {
                // The logger is enabled and made global only if its own Init succeeds; otherwise
                // logging stays unset.
                if (loggerObj.Init())
                {
                    loggerObj.enabled = true;
                    Core.IO.StaticLogger.logger = loggerObj;
                }
            }

            gameLoop = GetComponent<BaseGameLoop>();
            if (null == gameLoop)
            {
                throw new NullReferenceException("Did you forget setting a right derived BaseGameLoop class?");
            }
            gameLoop.enabled = true;
            gameLoop.systemRoot = this;

            if (!gameLoop.CheckMultiInstance())
            {
                // Returning here skips the rest of setup, so the singletons and the game loop are
                // never initialized for this run.
                Application.Quit();
                return;
            }

            Core.TSingleton<Core.CommandLineHelper>.Instance().Init();
            Core.TSingleton<ConsoleHelper>.Instance().Init();
            // The state manager must know the game loop before any transition, so it can report
            // OnStateChanging; this happens before gameLoop.Init, which may already switch states.
            Core.TSingleton<Game.State.StateManager>.Instance().SetGameLoop(gameLoop);
            gameLoop.Init();
        }

        protected override void PostInit()
        {
            // Runs in Start, after every Awake, so all singletons are initialized before they are
            // registered as input layers.
            Core.TSingleton<InputController>.Instance().RegisterProcessLayer(ProcessLayer.PL_UI, Core.TSingleton<UIMgr.UIController>.Instance());
            Core.TSingleton<InputController>.Instance().RegisterProcessLayer(ProcessLayer.PL_State, Core.TSingleton<Game.State.StateManager>.Instance());

            if (gameLoop != null) gameLoop.PostInit();
        }

        void Update()
        {
            if (gameLoop != null) gameLoop.Tick(Time.deltaTime);

            // On a frame where a queued state change is applied, state, UI, network ticking and
            // input processing are all skipped.
            if (Core.TSingleton<Game.State.StateManager>.Instance().ProcessStateChange())
                return;

            Core.TSingleton<Game.State.StateManager>.Instance().Tick(Time.deltaTime);
            Core.TSingleton<UIMgr.UIController>.Instance().Tick(Time.deltaTime);

            Core.TSingleton<Network.HttpSpeedWrapper>.Instance().Tick();
            Core.TSingleton<InputController>.Instance().ProcessUserInput();
        }

        void LateUpdate()
        {
            try
            {
                // Any exception here is logged instead of escaping LateUpdate.
                Core.TSingleton<InputController>.Instance().ResetUISelect(gameLoop.ResetIgnoredUIs());
            }
            catch (Exception e)
            {
                MinoLix.Core.IO.StaticLogger.Error("Exception occurs in LateUpdate: " + e.Message);
            }
        }

        void OnGUI()
        {
            EventType type = UnityEngine.Event.current.type;
            // OnGUI runs for several event types per frame; UI is drawn only during Repaint.
            if (type.Equals(EventType.Repaint))
            {
                GLDraw.PreGLDraw();

                try
                {
                    Core.TSingleton<UIMgr.UIController>.Instance().OnRenderUI();
                }
                catch (Exception e)
                {
                    MinoLix.Core.IO.StaticLogger.Error(e.Message + "\n" + e.StackTrace);
                }
                finally
                {
                    // In finally so PostGLUIDraw always follows PreGLDraw, even when UI rendering
                    // throws.
                    GLDraw.PostGLUIDraw();
                }
            }
        }

        protected override void Finish()
        {
            if (gameLoop != null) gameLoop.OnExit();

            if (Core.IO.StaticLogger.logger != null)
            {
                Core.IO.StaticLogger.logger.UnInit();
                Core.IO.StaticLogger.logger = null;
            }
        }

        public bool Enable3DRender(bool bDraw3D)
        {
            // Returns the previous flag so the caller can restore it later; SetExtraRender does
            // the same with the callback.
            bool last = CameraRender.isRender3D;
            CameraRender.isRender3D = bDraw3D;
            return last;
        }

        public OnExtraRender SetExtraRender(OnExtraRender callback)
        {
            OnExtraRender last = CameraRender.extraRender;
            CameraRender.extraRender = callback;
            return last;
        }
    }
}
