using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Puts a waiting animation over a UI element while its content loads: one copy of the given
    /// prefab per parent, made on show and destroyed on hide.
    /// </summary>
    public class LoadWaitForAnimation : TSingleton<LoadWaitForAnimation>
    {
        private const string LOAD_WAIT_PANEL_PATH = "Prefab/UI/SubUI/LoadWaitPanel";

        private Dictionary<Transform, GameObject> m_dicWaits = new Dictionary<Transform, GameObject>();

        /// <summary>
        /// The waiting panel prefab the embedded browser shows while a page loads.
        /// </summary>
        public GameObject LoadWaitPanel
        {
            get { return Resources.Load<GameObject>(LOAD_WAIT_PANEL_PATH); }
        }

        /// <summary>
        /// Showing twice over the same parent keeps one copy; it is drawn above the parent's other
        /// children.
        /// </summary>
        public void LoadWaite(GameObject waitPrefab, Transform parent, bool bShow = true)
        {
            if (parent == null)
            {
                return;
            }
            GameObject wait;
            m_dicWaits.TryGetValue(parent, out wait);
            if (bShow)
            {
                if (wait == null && waitPrefab != null)
                {
                    wait = Object.Instantiate(waitPrefab, parent, false);
                    m_dicWaits[parent] = wait;
                }
                if (wait != null)
                {
                    wait.SetActive(true);
                    wait.transform.SetAsLastSibling();
                }
            }
            else
            {
                if (wait != null)
                {
                    Object.Destroy(wait);
                }
                m_dicWaits.Remove(parent);
            }
        }
    }
}
