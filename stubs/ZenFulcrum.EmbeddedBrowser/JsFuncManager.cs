// Embedded browser stand-in: JsFuncManager, the global functions every page may call (the fork's registry).
using System.Collections.Generic;

namespace ZenFulcrum.EmbeddedBrowser
{
    public static class JsFuncManager
    {
        static readonly Dictionary<string, Browser.GlobalSubJsCallback> s_Functions = new Dictionary<string, Browser.GlobalSubJsCallback>();

        // A second function under one name replaces the first, as a page global does.
        public static void AddGlobalSubFunction(string name, Browser.GlobalSubJsCallback callback)
        {
            s_Functions[name] = callback;
        }

        internal static Browser.GlobalSubJsCallback Find(string name)
        {
            Browser.GlobalSubJsCallback callback;
            s_Functions.TryGetValue(name, out callback);
            return callback;
        }
    }
}
