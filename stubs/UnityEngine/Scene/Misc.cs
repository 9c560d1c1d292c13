// Engine stand-in: small scene components and enums that only keep their values.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
    }
}
