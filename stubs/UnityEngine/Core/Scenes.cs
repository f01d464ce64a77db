// Stand-in for Unity's UnityEngine.SceneManagement: scenes are the builders registered through Headless.AddScene.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public int rootCount => data?.roots.Count ?? 0;
        /// <summary>
        /// The path is built from a fixed Assets/Scenes folder and the scene name, whereas Unity
        /// returns the scene's real asset path.
        /// </summary>
        public string path => data == null ? "" : "Assets/Scenes/" + data.name + ".unity";
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m)
        {
            foreach (var d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                try { ((UnityAction<Scene, LoadSceneMode>)d)(s, m); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void RaiseUnloaded(Scene s)
        {
            foreach (var d in sceneUnloaded?.GetInvocationList() ?? new Delegate[0])
                try { ((UnityAction<Scene>)d)(s); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; }

        public static int sceneCount => Engine.scenes.Count;
        public static int sceneCountInBuildSettings => Engine.sceneDefs.Count;
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; Engine.active = scene.data; return true; }
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes[index]);
        /// <summary>
        /// Only an exact name match is found in this stub; Unity also accepts the scene's path as
        /// shown in the build settings.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(Engine.scenes.FirstOrDefault(s => s.buildIndex == index));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(Index(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.LoadScene(sceneBuildIndex, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Index(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(Index(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.LoadScene(sceneBuildIndex, mode, new AsyncOperation());

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// Unloading finishes before this returns: the roots are destroyed, sceneUnloaded is raised
        /// and the operation is marked done at once, where Unity completes the unload over later
        /// frames. This stub also unloads the last loaded scene, which Unity refuses to do.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.data == null || !Engine.scenes.Contains(scene.data)) return null;
            foreach (var r in scene.data.roots.ToArray()) Engine.DestroyNow(r);
            scene.data.loaded = false;
            Engine.scenes.Remove(scene.data);
            if (Engine.active == scene.data) Engine.active = Engine.scenes.FirstOrDefault();
            RaiseUnloaded(scene);
            op.SetDone();
            return op;
        }

        static int Index(string name)
        {
            int i = Engine.SceneIndex(name);
            if (i < 0) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }
    }
}
