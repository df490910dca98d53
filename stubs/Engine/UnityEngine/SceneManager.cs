// Stand-in for UnityEngine.SceneManagement: the game has one scene, which the start program loads
// through EngineLoop.LoadScene.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() { return new Scene { name = "Main" }; }
    }
}
