// Embedded browser stand-in: DialogHandler; pages here raise no alert or prompt, so no dialog is ever shown.
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class DialogHandler : MonoBehaviour
    {
        public bool bIsShowDialog;
    }
}
