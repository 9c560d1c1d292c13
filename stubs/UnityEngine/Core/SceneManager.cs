// Engine stand-in: scenes are not written; loading one completes at once and changes nothing.
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Debug.Log("SceneManager.LoadSceneAsync: " + sceneName + " (no scenes in the stand-in)");
            return new AsyncOperation();
        }
    }
}
