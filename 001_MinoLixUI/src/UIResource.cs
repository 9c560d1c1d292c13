/*
 * Caches view and root templates loaded from Resources, keyed by path without a .prefab ending, so
 * a prefab found with the right component is loaded only once. The loaders return the template
 * component itself, not a scene instance, after making it active; views are left disabled, roots
 * enabled. CreateDynamicRoot instead instantiates the default root prefab on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Core.IO;
using Object = UnityEngine.Object;

namespace MinoLix.UI
{
    class UIResource : TSingleton<UIResource>
    {
        private Dictionary<string, BaseView> m_ViewTemplates = new Dictionary<string, BaseView>();
        private Dictionary<string, UIRoot> m_RootTemplates = new Dictionary<string, UIRoot>();

        private const string PREFAB_EXT = ".prefab";
        private const string DEFUALT_UIROOT_URL = "BasicUI/UIRoot";

        public BaseView LoadView(string prefab)
        {
            if (string.IsNullOrEmpty(prefab)) return null;

            string tmplURL = prefab;

            var tmpl = LoadTemplate(m_ViewTemplates, tmplURL);

            if (tmpl != null)
                InitViewTemplate(tmpl, tmplURL);

            return tmpl;
        }

        public UIRoot LoadRoot(string prefab)
        {
            if (string.IsNullOrEmpty(prefab)) return null;

            string tmplURL = prefab;

            var tmpl = LoadTemplate(m_RootTemplates, tmplURL);

            if (tmpl != null)
                InitRootTemplate(tmpl);

            return tmpl;
        }

        public UIRoot CreateDynamicRoot(string name = "UIRoot")
        {
            UIRoot root = null;
            // Returns null when the default prefab or its UIRoot component is absent; nothing is
            // cached here.
            var tmpl = Resources.Load<GameObject>(DEFUALT_UIROOT_URL);
            if (tmpl != null)
            {
                var instance = Object.Instantiate(tmpl);
                instance.name = name;
                root = instance.GetComponent<UIRoot>();
            }

            return root;
        }

        private T LoadTemplate<T>(Dictionary<string, T> templates, string prefab) where T : UIBase
        {
            // Resources paths carry no extension, so "Menu/Main.prefab" and "Menu/Main" both
            // become key "Menu/Main" and share one entry.
            this.AdjustURL(ref prefab);

            T template;
            if (templates.TryGetValue(prefab, out template))
            {
                // prefabUrl is re-set on every hit, always to the adjusted path.
                template.prefabUrl = prefab;
                return template;
            }

            var asset = Resources.Load<GameObject>(prefab);
            if (asset != null)
            {
                template = asset.GetComponent<T>();
                if (template != null)
                {
                    template.prefabUrl = prefab;
                    templates.Add(prefab, template);
                    return template;
                }
            }
            else
            {
                StaticLogger.Error("No prefab named " + prefab + ".");
            }
            // Reached when the asset is missing, which is logged, or lacks a T component, which is
            // not; neither case is cached, so the next call tries Resources again and gets null.
            return template;
        }

        private void InitViewTemplate(BaseView view, string prefab)
        {
            view.enabled = false;
            view.gameObject.SetActive(true);
        }

        private void InitRootTemplate(UIRoot root)
        {
            root.enabled = true;
            root.gameObject.SetActive(true);
        }

        private void AdjustURL(ref string url)
        {
            if (url.EndsWith(PREFAB_EXT))
            {
                url = url.Substring(0, url.Length - PREFAB_EXT.Length);
            }
        }
    }
}
