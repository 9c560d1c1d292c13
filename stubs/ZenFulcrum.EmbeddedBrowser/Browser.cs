// Embedded browser stand-in: Browser renders nothing; a page "loads" on the next frame it is active, and the
// host calls the registered global functions as the page would (HostCall). Loads and the program's calls to
// the page are printed.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        public delegate void GlobalSubJsCallback(int browserId, JSONNode args);

        public static GameObject m_LoadWait;

        static readonly Dictionary<int, Browser> s_Browsers = new Dictionary<int, Browser>();
        static int s_LastId;
        static int s_LastLoad;

        int m_Id;
        int m_LoadSeq;
        string m_Url = "";
        bool m_bLoadPending;
        bool m_bLoaded;
        readonly List<string> m_History = new List<string>();
        int m_HistoryIndex = -1;
        readonly List<Action> m_WhenLoaded = new List<Action>();
        readonly List<string> m_PageCalls = new List<string>();
        GameObject m_WaitPanel;

        public event Action<JSONNode> onLoad = delegate { };

        public int browserId
        {
            get
            {
                Browser known;
                // A copy made by Instantiate carries its original's id; it gets one of its own.
                if (m_Id == 0 || !s_Browsers.TryGetValue(m_Id, out known) || !ReferenceEquals(known, this))
                {
                    m_Id = ++s_LastId;
                    s_Browsers[m_Id] = this;
                }
                return m_Id;
            }
        }

        public static Browser GetBrowser(int browserId)
        {
            Browser b;
            return s_Browsers.TryGetValue(browserId, out b) && b != null ? b : null;
        }

        public string Url
        {
            get { return m_Url; }
            set
            {
                m_Url = value ?? "";
                m_History.RemoveRange(m_HistoryIndex + 1, m_History.Count - m_HistoryIndex - 1);
                m_History.Add(m_Url);
                m_HistoryIndex = m_History.Count - 1;
                StartLoad();
            }
        }

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        public bool CanGoBack
        {
            get { return m_HistoryIndex > 0; }
        }

        public bool CanGoForward
        {
            get { return m_HistoryIndex < m_History.Count - 1; }
        }

        // Every page loads here, so the error page this allows is never shown.
        public bool IsShowErrorPage { private get; set; } = true;

        public DialogHandler dialogHandler
        {
            get { return GetComponent<DialogHandler>(); }
        }

        // The calls the program made to the page, each as name(JSON arguments).
        public IReadOnlyList<string> PageCalls
        {
            get { return m_PageCalls; }
        }

        void StartLoad()
        {
            // The page's calls name its browser by id, so one is given before the page is there.
            m_Id = browserId;
            m_bLoaded = false;
            m_bLoadPending = true;
        }

        void Update()
        {
            if (!m_bLoadPending)
                return;
            m_bLoadPending = false;
            m_bLoaded = true;
            m_LoadSeq = ++s_LastLoad;
            Console.WriteLine("Page loaded: " + m_Url);
            var status = new Dictionary<string, JSONNode>();
            status["status"] = 200;
            status["url"] = m_Url;
            onLoad(new JSONNode(status));
            Action[] waiting = m_WhenLoaded.ToArray();
            m_WhenLoaded.Clear();
            foreach (Action a in waiting)
                a();
        }

        void OnDestroy()
        {
            Browser known;
            if (s_Browsers.TryGetValue(m_Id, out known) && ReferenceEquals(known, this))
                s_Browsers.Remove(m_Id);
        }

        public void WhenLoaded(Action callback)
        {
            if (m_bLoaded)
                callback();
            else
                m_WhenLoaded.Add(callback);
        }

        public void Reload(bool force = false)
        {
            StartLoad();
        }

        public IPromise<JSONNode> CallFunction(string name, params JSONNode[] arguments)
        {
            var sb = new StringBuilder(name).Append('(');
            for (int i = 0; i < arguments.Length; ++i)
                sb.Append(i > 0 ? "," : "").Append((arguments[i] ?? new JSONNode(null)).AsJSON);
            m_PageCalls.Add(sb.Append(')').ToString());
            Console.WriteLine("Page call: " + sb);
            // The page defines no functions, so each call answers undefined.
            return new Promise<JSONNode>(new JSONNode(null));
        }

        // Promises here resolve at once, so no page callback is ever left waiting.
        public void ClearJsCallbacks()
        {
        }

        public void Resize(int width, int height)
        {
        }

        public void HideCursor()
        {
        }

        public void HideErrorPage()
        {
        }

        public void ShowWaitPanel()
        {
            if (m_LoadWait == null)
                return;
            if (m_WaitPanel == null)
                m_WaitPanel = Instantiate(m_LoadWait, transform, false);
            m_WaitPanel.SetActive(true);
        }

        public void HideWaitPanel()
        {
            if (m_WaitPanel != null)
                m_WaitPanel.SetActive(false);
        }

        // The start's `js NAME JSON`: the page last loaded in an active browser calls the global function
        // NAME with the JSON arguments (an array; any other value is the one argument). False when no page
        // or no such function is there.
        public static bool HostCall(string name, string json)
        {
            GlobalSubJsCallback callback = JsFuncManager.Find(name);
            Browser page = null;
            foreach (Browser b in s_Browsers.Values)
            {
                if (b != null && b.m_bLoaded && b.gameObject.activeInHierarchy && (page == null || b.m_LoadSeq > page.m_LoadSeq))
                    page = b;
            }
            if (callback == null || page == null)
                return false;
            JSONNode args = string.IsNullOrWhiteSpace(json) ? new JSONNode(new List<JSONNode>()) : JSONNode.Parse(json);
            if (!(args.Value is List<JSONNode>))
                args = new JSONNode(new List<JSONNode> { args });
            try
            {
                callback(page.browserId, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }
}
