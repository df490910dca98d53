// Stand-in for UnityEngine.SceneManagement: the game names the namespace but calls nothing in it;
// its one scene is loaded by the start program through EngineLoop.LoadScene.
namespace UnityEngine.SceneManagement {
    public static class SceneManager { }
}
