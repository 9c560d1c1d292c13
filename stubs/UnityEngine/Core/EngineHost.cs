// Engine stand-in: the host's side (not engine API), used by the start and the tests to run the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static bool s_Quit;
        static string s_DataRoot;
        static int s_MainThread = -1;
        static readonly List<string> s_BrowserUrls = new List<string>();
        static int s_LaunchesSeen;

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr LaunchedUrl(int i);

        public static float FrameTime { get; set; } = 1f / 30f;

        public static bool HasQuit
        {
            get { return s_Quit; }
        }

        // The URLs given to the system browser, in order: by Application.OpenURL and by the program's
        // native shell launch (VisionAPI's Launch, which records them for the host).
        public static IReadOnlyList<string> BrowserUrls
        {
            get
            {
                TakeLaunches();
                return s_BrowserUrls.ToArray();
            }
        }

        internal static void OpenUrl(string url)
        {
            TakeLaunches();
            s_BrowserUrls.Add(url);
        }

        static void TakeLaunches()
        {
            try
            {
                for (IntPtr url; (url = LaunchedUrl(s_LaunchesSeen)) != IntPtr.Zero; ++s_LaunchesSeen)
                    s_BrowserUrls.Add(Marshal.PtrToStringUTF8(url));
            }
            catch (DllNotFoundException)
            {
                // A host without the program's native libraries has no launches to read.
            }
        }

        public static IReadOnlyList<GameObject> Roots
        {
            get { return Lifecycle.s_Roots.ToArray(); }
        }

        // The folder holding Assets/: SECURITY_ROOT, else the nearest folder above the program with Assets/StreamingAssets.
        public static string DataRoot
        {
            get
            {
                if (s_DataRoot == null)
                    s_DataRoot = FindDataRoot();
                return s_DataRoot;
            }
            set { s_DataRoot = value?.Replace('\\', '/').TrimEnd('/'); }
        }

        static string FindDataRoot()
        {
            string env = Environment.GetEnvironmentVariable("SECURITY_ROOT");
            if (!string.IsNullOrEmpty(env))
                return Path.GetFullPath(env).Replace('\\', '/').TrimEnd('/');
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets")))
                    return d.FullName.Replace('\\', '/').TrimEnd('/');
            }
            return Directory.GetCurrentDirectory().Replace('\\', '/').TrimEnd('/');
        }

        internal static bool OnMainThread
        {
            get { return s_MainThread < 0 || s_MainThread == Environment.CurrentManagedThreadId; }
        }

        public static void RunFrame()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            Time.s_FrameCount++;
            Time.s_DeltaTime = FrameTime;
            Lifecycle.RunStarts();
            try
            {
                HostPointer.Update();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Lifecycle.RunUpdate();
            Coroutines.Run(false);
            Invokes.Run();
            // What was enabled during Update or a coroutine starts before the frame's LateUpdate.
            Lifecycle.RunStarts();
            Lifecycle.RunLateUpdate();
            Lifecycle.RunPostRender();
            Lifecycle.RunOnGUI();
            Coroutines.Run(true);
            Lifecycle.RunDestroyQueue();
            Input.EndFrame();
            Time.s_Time += FrameTime;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !s_Quit; ++i)
                RunFrame();
        }

        // The desktop, and a window that fills it until the program sizes its own.
        public static void SetScreenSize(int w, int h)
        {
            Screen.currentResolution = new Resolution { width = w, height = h };
            Screen.s_Width = w;
            Screen.s_Height = h;
        }

        public static void SetMouse(float x, float y)
        {
            Input.SetMouse(x, y);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Input.SetButton(button, down);
        }

        // Down for the next frame, released after it.
        public static void PressKey(KeyCode k)
        {
            Input.SetKey(k, true);
            Input.s_ReleaseAfterFrame.Add(k);
        }

        public static void SetKey(KeyCode k, bool down)
        {
            Input.SetKey(k, down);
        }

        public static void TypeText(string text)
        {
            Input.s_InputString += text;
        }

        // Scroll wheel notches for the next frame (Input.mouseScrollDelta.y; the axis gives 0.1 a notch).
        public static void SetScroll(float notches)
        {
            Input.s_Scroll = notches;
        }

        // A scene object that is a placeholder, as if made from a blank prefab.
        public static GameObject CreatePlaceholder(string name)
        {
            return new GameObject(name) { m_Placeholder = true };
        }

        // The object at "Root/Child/Sub", inactive ones included; "Name[2]" is the third object of that name there.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var roots = new List<Transform>();
            foreach (GameObject root in Lifecycle.s_Roots.ToArray())
                roots.Add(root.m_Transform);
            return Walk(roots, path.Trim('/').Split('/'), 0);
        }

        static GameObject Walk(List<Transform> level, string[] parts, int i)
        {
            string name = parts[i];
            int open = name.EndsWith("]", StringComparison.Ordinal) ? name.LastIndexOf('[') : -1;
            int nth = -1;
            if (open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth))
                name = name.Substring(0, open);
            else
                nth = -1;
            foreach (Transform t in level.ToArray())
            {
                if (t.m_GameObject.name != name || (nth > 0 && nth-- > 0))
                    continue;
                GameObject found = i == parts.Length - 1 ? t.m_GameObject : Walk(t.m_Children, parts, i + 1);
                if (found != null || nth == 0)
                    return found;
            }
            return null;
        }

        static GameObject Need(string path)
        {
            return Find(path) ?? throw new InvalidOperationException("No object at " + path);
        }

        static T Widget<T>(string path) where T : Component
        {
            return Need(path).Own<T>() ?? throw new InvalidOperationException("No " + typeof(T).Name + " on " + path);
        }

        public static void Click(string path)
        {
            Click(Need(path));
        }

        public static void Click(GameObject go)
        {
            if (Object.IsNull(go))
                throw new ArgumentNullException(nameof(go));
            HostPointer.Click(go);
        }

        public static void Type(string path, string text)
        {
            UI.InputField field = Widget<UI.InputField>(path);
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        public static void Toggle(string path, bool on)
        {
            Widget<UI.Toggle>(path).isOn = on;
        }

        public static void Slide(string path, float v)
        {
            GameObject go = Need(path);
            UI.Slider slider = go.Own<UI.Slider>();
            UI.Scrollbar bar = go.Own<UI.Scrollbar>();
            if (slider != null)
                slider.value = v;
            else if (bar != null)
                bar.value = v;
            else
                throw new InvalidOperationException("No Slider or Scrollbar on " + path);
        }

        public static void Select(string path, int index)
        {
            Widget<UI.Dropdown>(path).value = index;
        }

        // OnApplicationQuit everywhere, then everything is destroyed.
        public static void Shutdown()
        {
            Lifecycle.Quit();
            Lifecycle.DestroyAll();
            Coroutines.Clear();
            Invokes.Clear();
        }

        // Back to an empty scene at time 0, for the next test.
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            Coroutines.Clear();
            Invokes.Clear();
            Resources.Clear();
            Input.Clear();
            Time.s_Time = 0;
            Time.s_FrameCount = 0;
            Event.s_Current = null;
            s_Quit = false;
            TakeLaunches();
            s_BrowserUrls.Clear();
        }

        // The scene, or the subtree at path: one object a line, indented by depth, with its active flag,
        // components and text.
        public static string Tree(string path = null)
        {
            var sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in Lifecycle.s_Roots.ToArray())
                    Print(sb, root, 0);
            }
            else
            {
                Print(sb, Need(path), 0);
            }
            return sb.ToString();
        }

        static void Print(StringBuilder sb, GameObject go, int depth)
        {
            sb.Append(' ', depth * 2).Append(go.m_ActiveSelf ? "[x] " : "[ ] ").Append(go.name);
            var names = new List<string>();
            foreach (Component c in go.m_Components)
            {
                if (!(c is Transform) && !c.m_Destroyed)
                    names.Add(c is Behaviour b && !b.m_Enabled ? c.GetType().Name + "(off)" : c.GetType().Name);
                // A renderer with the names of its materials.
                if (c is Renderer r && !c.m_Destroyed)
                    names[names.Count - 1] += "(" + string.Join(",", Array.ConvertAll(r.sharedMaterials, m => m == null ? "" : m.name)) + ")";
            }
            if (names.Count > 0)
                sb.Append(" : ").Append(string.Join(", ", names));
            UI.InputField field = go.Own<UI.InputField>();
            UI.Text text = go.Own<UI.Text>();
            string shown = field != null ? field.text : text?.text;
            if (shown != null)
                sb.Append(" \"").Append(shown.Replace("\n", "\\n")).Append('"');
            // A scene object (not a UI one) away from the origin: where it stands in the world, and its turn and size when it has them.
            Transform t = go.m_Transform;
            if (!(t is RectTransform) && (t.position != Vector3.zero || t.rotation != Quaternion.identity || t.lossyScale != Vector3.one))
            {
                sb.Append(" @").Append(t.position.ToString("F2"));
                if (t.rotation != Quaternion.identity)
                    sb.Append(" rot").Append(t.eulerAngles.ToString("F1"));
                if (t.lossyScale != Vector3.one)
                    sb.Append(" scale").Append(t.lossyScale.ToString("F2"));
            }
            sb.Append('\n');
            foreach (Transform c in go.m_Transform.m_Children)
                Print(sb, c.m_GameObject, depth + 1);
        }
    }
}
