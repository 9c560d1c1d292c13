// Engine stand-in: UnityEngine.Random (the program only names it in using aliases).
namespace UnityEngine
{
    public static class Random
    {
    }
}
