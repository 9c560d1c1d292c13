using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: does what the engine does with the program's scene. It makes the scene's start
    /// objects by type name, in script order, then runs frames and applies typed lines between them.
    /// </summary>
    public static class Program
    {
        static readonly Assembly s_Program = typeof(MinoLix.Core.ScriptOrderAttribute).Assembly;
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        public static int Main(string[] args)
        {
            string scene = "main";
            for (int i = 0; i < args.Length - 1; ++i)
            {
                if (args[i] == "--scene")
                    scene = args[i + 1];
            }
            EngineHost.SetScreenSize(1920, 1080);
            string missing = MakeScene(scene);
            if (missing != null)
                Console.WriteLine("No game loop in the build: " + missing + " is not compiled yet.");

            Console.InputEncoding = System.Text.Encoding.UTF8;
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            var reader = new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            while (!EngineHost.HasQuit)
            {
                Frame();
                while (!EngineHost.HasQuit && lines.TryTake(out string line))
                {
                    if (!Apply(line, Console.Out))
                        break;
                }
                if (lines.IsCompleted)
                    break;
            }
            EngineHost.Shutdown();
            return 0;
        }

        /// <summary>
        /// Makes the start objects of the scene. Returns the name of the game loop when it is not
        /// in the build, else null.
        /// </summary>
        public static string MakeScene(string scene)
        {
            string loop = scene == "test" ? "TestGameLoop" : "MainGameLoop";
            Type loopType = FindType(loop);
            if (loopType == null)
                return loop;

            var objects = new List<(string name, bool placeholder, Type[] components)>();
            objects.Add(("EventSystem", false, new[] { typeof(UnityEngine.EventSystems.EventSystem) }));
            if (scene == "test")
            {
                objects.Add(("SystemManager", false, Types("TestLogger", loop, "SystemManager")));
            }
            else
            {
                objects.Add(("GlobalObjectHelper", true, Types("GlobalObjectHelper")));
                objects.Add(("ExceptionHandler", false, Types("ExceptionHandler")));
                objects.Add(("InstantiateAssetManager", false, Types("InstantiateAssetManager")));
                objects.Add(("SystemManager", false, Types(loop, "SystemManager")));
            }

            // As from a scene file: every object and component exists before the first Awake, and
            // the objects wake in the order of their scripts.
            var made = new List<(GameObject go, int order)>();
            foreach (var (name, placeholder, components) in objects)
            {
                GameObject go = placeholder ? EngineHost.CreatePlaceholder(name) : new GameObject(name);
                go.SetActive(false);
                // In the listed order, so the game loop SystemManager requires is there before it.
                foreach (Type t in components)
                {
                    Component c = go.AddComponent(t);
                    if (t.Name == "ExceptionHandler")
                        ((Behaviour)c).enabled = false;
                }
                if (name == "GlobalObjectHelper")
                    GiveRoamBody(go);
                made.Add((go, components.Min(ScriptOrder)));
            }
            foreach (var (go, _) in made.OrderBy(m => m.order))
            {
                go.SetActive(true);
                if (go.name == "GlobalObjectHelper")
                    GiveCameras(go);
            }
            return null;
        }

        /// <summary>
        /// Applies one typed line. Returns false on quit.
        /// </summary>
        public static bool Apply(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            try
            {
                switch (words[0])
                {
                    case "frames":
                        for (int n = int.Parse(words[1], CultureInfo.InvariantCulture); n > 0 && !EngineHost.HasQuit; --n)
                            Frame();
                        break;
                    case "tree":
                        output.Write(EngineHost.Tree(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null));
                        break;
                    case "click":
                        EngineHost.Click(Rest(line));
                        break;
                    case "type":
                        EngineHost.Type(words[1], words.Length > 2 ? words[2] : "");
                        break;
                    case "toggle":
                        EngineHost.Toggle(words[1], words[2] == "on");
                        break;
                    case "slide":
                        EngineHost.Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "select":
                        EngineHost.Select(words[1], int.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "key":
                        // A combination such as LeftControl+Z: the keys go down together. With "down"
                        // after it they stay held until the same line with "up".
                        foreach (string key in words[1].Split('+'))
                        {
                            KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
                            if (words.Length > 2)
                                EngineHost.SetKey(code, words[2] == "down");
                            else
                                EngineHost.PressKey(code);
                        }
                        break;
                    case "mouse":
                        string[] m = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        EngineHost.SetMouse(float.Parse(m[1], CultureInfo.InvariantCulture), float.Parse(m[2], CultureInfo.InvariantCulture));
                        // The button as the engine numbers it: 0 left (the default), 1 right, 2 middle.
                        if (m.Length > 3)
                            EngineHost.SetMouseButton(m.Length > 4 ? int.Parse(m[4], CultureInfo.InvariantCulture) : 0, m[3] == "down");
                        break;
                    case "js":
                        if (!ZenFulcrum.EmbeddedBrowser.Browser.HostCall(words[1], words.Length > 2 ? words[2] : "[]"))
                            output.WriteLine("js: no loaded page has " + words[1]);
                        break;
                    case "close":
                        MinoLix.Utility.Win32Wrapper.SendCloseMessage();
                        break;
                    case "views":
                        foreach (MonoBehaviour view in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                        {
                            if (view is MinoLix.UIMgr.ViewPresenter || view is MinoLix.UI.BaseView)
                                output.WriteLine(view.GetType().Name + " " + PathOf(view.transform));
                        }
                        break;
                    case "quit":
                        Application.Quit();
                        return false;
                    case "file":
                        PickNextDialog(Path.GetFullPath(Rest(line)));
                        break;
                    default:
                        output.WriteLine("unknown line: " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                output.WriteLine(words[0] + ": " + e.Message);
            }
            return true;
        }

        // One frame at the fixed frame time: what the program waits for (replies, threads) has the time it would have.
        static void Frame()
        {
            EngineHost.RunFrame();
            int wait = (int)(EngineHost.FrameTime * 1000) - (int)s_Clock.ElapsedMilliseconds;
            if (wait > 0)
                System.Threading.Thread.Sleep(wait);
            s_Clock.Restart();
        }

        // The native dialogs' host side (stubs/native/VisionAPI): the user's pick in the next one.
        [System.Runtime.InteropServices.DllImport("VisionAPI", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern void PickNextDialog(string path);

        static string Rest(string line)
        {
            string t = line.Trim();
            int space = t.IndexOf(' ');
            return space < 0 ? "" : t.Substring(space + 1).Trim();
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        // As in the scene, the roam camera hangs under a body of its own on the character layer, which
        // RoamCamera takes from the camera's parent and walks.
        static void GiveRoamBody(GameObject go)
        {
            GameObject body = new GameObject("Character");
            body.layer = (int)MinoLix.SystemSettings.CollisionLayer.Character;
            body.AddComponent<CharacterController>();
            body.transform.SetParent(go.transform, false);
            go.GetComponent<MinoLix.Game.GlobalObjectHelper>().m_RoamCamera.transform.SetParent(body.transform, false);
        }

        static void GiveCameras(GameObject go)
        {
            foreach (Component c in go.GetComponents<MonoBehaviour>())
            {
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Camera", StringComparison.Ordinal)
                        && f.GetValue(c) is GameObject camera)
                    {
                        Camera lens = camera.GetComponent<Camera>();
                        if (lens == null)
                            lens = camera.AddComponent<Camera>();
                        // The scene's view cameras are its main cameras (Camera.main: the one enabled); they don't show the roam body.
                        camera.tag = "MainCamera";
                        lens.cullingMask = ~(1 << (int)MinoLix.SystemSettings.CollisionLayer.Character);
                        // The scene's view cameras carry the program's CameraRender, which draws the views after the camera renders.
                        camera.AddComponent(s_Program.GetType("MinoLix.Game.CameraRender"));
                        // The top view's camera looks straight down through an orthographic lens.
                        if (f.Name == "m_TopViewCamera")
                        {
                            lens.orthographic = true;
                            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                        }
                    }
                }
            }
        }

        static Type FindType(string name)
        {
            return s_Program.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        static Type[] Types(params string[] names)
        {
            return names.Select(n => FindType(n) ?? throw new TypeLoadException(n + " is not in the build")).ToArray();
        }

        static int ScriptOrder(Type t)
        {
            var order = t.GetCustomAttribute<MinoLix.Core.ScriptOrderAttribute>();
            return order == null ? 0 : order.order;
        }
    }
}
