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

    public static void LoadScene(string sceneName) => Host._load = sceneName;
    public static Scene GetActiveScene() => _scene;

    internal static void Load()
    {
        var n = Host._load;
        Host._load = null;
        foreach (var g in Host._roots.ToArray()) if (!g._ddol) Object.Destroy(g);
        var old = _scene;
        if (old.name != null && sceneUnloaded != null)
            foreach (UnityAction<Scene> d in sceneUnloaded.GetInvocationList()) Host.Safe(() => d(old));
        _scene = new Scene { name = n };
        Host._building = true;
        try
        {
            Host.SceneBuilder?.Invoke(n);
        }
        finally
        {
            Host._building = false;
        }
        foreach (var g in Host._roots.ToArray()) Host.Wake(g);
        if (sceneLoaded != null)
            foreach (UnityAction<Scene, LoadSceneMode> d in sceneLoaded.GetInvocationList()) Host.Safe(() => d(_scene, LoadSceneMode.Single));
    }
}
