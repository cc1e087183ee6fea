// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene), written for this project.
// Scenes are builders registered with UnityStandIn.Host.RegisterScene; a load happens at the start of the next frame.
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.RequestSceneLoad(sceneBuildIndex, null, null);

        public static void LoadScene(string sceneName) => Host.RequestSceneLoad(-1, sceneName, null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            return Host.RequestSceneLoad(sceneBuildIndex, null, op) ? op : null;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            return Host.RequestSceneLoad(-1, sceneName, op) ? op : null;
        }

        public static Scene GetActiveScene() => new Scene(Host.s_ActiveSceneName, Host.s_ActiveSceneIndex);
    }
}
