// Engine stand-in: raycaster components; an enabled GraphicRaycaster (or none) lets a canvas take pointer hits.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UnityEngine.EventSystems.BaseRaycaster
    {
    }
}
