/*
 * Abstract MonoBehaviour base holding a serialized prefab URL, empty by default, behind a get/set
 * property.
 */
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.UI
{
    public abstract class UIBase : MonoBehaviour
    {
        [ReadOnly] [SerializeField]
        string m_PrefabUrl = "";

        public string prefabUrl
        {
            get => m_PrefabUrl;
            set => m_PrefabUrl = value;
        }
    }
}
