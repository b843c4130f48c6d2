// Stand-in for Unity's SceneManager (engine stub).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public enum LoadSceneMode
{
    Single,
    Additive
}

public static class SceneManager
{
    static Scene _scene;
    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
    public static event UnityAction<Scene> sceneUnloaded;

    /// <summary>
    /// Any name is accepted and is loaded on the next Host.Step; Unity logs an error for a scene
    /// that is not in the build settings.
    /// </summary>
    public static void LoadScene(string sceneName) => Host._sceneToLoad = sceneName;
    public static Scene GetActiveScene() => _scene;

    internal static void LoadPendingScene()
    {
        var sceneName = Host._sceneToLoad;
        Host._sceneToLoad = null;
        foreach (var root in Host._roots.ToArray()) if (!root._dontDestroyOnLoad) Object.Destroy(root);
        var old = _scene;
        if (old.name != null && sceneUnloaded != null)
            foreach (UnityAction<Scene> handler in sceneUnloaded.GetInvocationList()) Host.RunSafely(() => handler(old));
        _scene = new Scene { name = sceneName };
        Host._buildingScene = true;
        try
        {
            Host.SceneBuilder?.Invoke(sceneName);
        }
        finally
        {
            Host._buildingScene = false;
        }
        foreach (var root in Host._roots.ToArray()) Host.ActivateHierarchy(root);
        if (sceneLoaded != null)
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                Host.RunSafely(() => handler(_scene, LoadSceneMode.Single));
    }
}
