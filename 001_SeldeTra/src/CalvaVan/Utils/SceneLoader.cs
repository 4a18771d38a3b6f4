/*
 * Loads Unity scenes through coroutines and returns promises that resolve once the load is done.
 * GetSceneLoadPromise keeps one pending promise per scene name, so a repeated request for the same
 * name gets the running load. In Single mode, the multi-scene methods keep requested scenes that
 * are already loaded and unload the others at the end of the frame. The async variants hold
 * activation until the AllowSceneActivation property is true. The file also holds small stack and
 * Vector2 helpers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Random = UnityEngine.Random;

namespace CalvaVan.Utils
{
    public sealed class SceneLoader
    {
        private readonly ICoroutineProvider _coroutineProvider;
        private readonly Dictionary<string, Promise> _pendingScenes;

        public SceneLoader(ICoroutineProvider coroutineProvider)
        {
            // Defaults to true, so async loads activate as soon as they reach 0.9 progress, unless
            // a caller sets this to false to hold them.
            AllowSceneActivation = true;
            _coroutineProvider = coroutineProvider;
            _pendingScenes = new Dictionary<string, Promise>();
        }

        public bool AllowSceneActivation { get; set; }

        public IPromise LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return GetSceneLoadPromise(
                sceneName,
                delegate (Promise promise)
                {
                    _coroutineProvider.StartCoroutine(LoadSceneRoutine(sceneName, mode, promise));
                }
            );
        }

        public IPromise LoadScenes(params string[] sceneNames)
        {
            return LoadScenes(LoadSceneMode.Single, sceneNames);
        }

        public IPromise LoadScenes(LoadSceneMode mode, params string[] sceneNames)
        {
            string[] unLoadedScenes;

            if (mode == LoadSceneMode.Single)
            {
                // Filters out requested scenes that are already loaded and queues every other
                // loaded scene for unloading.
                unLoadedScenes = IntersectLoadedScenes(sceneNames);

                if (unLoadedScenes.Length < sceneNames.Length)
                {
                    // If any requested scene is already loaded, a Single load would destroy it, so
                    // all new scenes load additively. If every requested scene is loaded, the
                    // array is empty and Promise.All gets no promises.
                    mode = LoadSceneMode.Additive;
                }
            }
            else
            {
                unLoadedScenes = sceneNames;
            }

            return Promise.All(
                unLoadedScenes
                    .Select((s, i) =>
                        LoadScene(s, i == 0 ? mode : LoadSceneMode.Additive)
                    )
                    .ToArray()
            );
        }

        public IPromise ReloadScenes(params string[] sceneNames)
        {
            return Promise.All(
                sceneNames
                    .Select((s, i) =>
                        LoadScene(s, i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive)
                    )
                    .ToArray()
            );
        }

        public IPromise LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return GetSceneLoadPromise(
                sceneName,
                delegate (Promise promise)
                {
                    _coroutineProvider.StartCoroutine(LoadSceneRoutineAsync(sceneName, mode, promise));
                }
            );
        }

        public IPromise LoadScenesAsync(params string[] sceneNames)
        {
            return LoadScenesAsync(LoadSceneMode.Single, sceneNames);
        }

        public IPromise LoadScenesAsync(LoadSceneMode mode, params string[] sceneNames)
        {
            string[] unLoadedScenes;

            if (mode == LoadSceneMode.Single)
            {
                unLoadedScenes = IntersectLoadedScenes(sceneNames);

                if (unLoadedScenes.Length < sceneNames.Length)
                {
                    mode = LoadSceneMode.Additive;
                }
            }
            else
            {
                unLoadedScenes = sceneNames;
            }

            return Promise.All(
                unLoadedScenes
                    .Select((s, i) =>
                        LoadSceneAsync(s, i == 0 ? mode : LoadSceneMode.Additive)
                    )
                    .ToArray()
            );
        }

        public IPromise ReloadScenesAsync(LoadSceneMode mode, params string[] sceneNames)
        {
            return Promise.All(
                sceneNames
                    .Select((s, i) =>
                        LoadSceneAsync(s, i == 0 ? mode : LoadSceneMode.Additive)
                    )
                    .ToArray()
            );
        }

        private IEnumerator LoadSceneRoutine(string sceneName, LoadSceneMode mode, IPendingPromise promise)
        {
            SceneManager.LoadScene(sceneName, mode);
            // SceneManager.LoadScene finishes in the next frame, so waiting one frame lets callers
            // use the scene, for example with SetActiveScene, once the promise resolves.
            yield return null;

            promise.Resolve();
        }

        private IEnumerator LoadSceneRoutineAsync(
            string sceneName, LoadSceneMode mode, IPendingPromise promise)
        {
            var asyncOp = SceneManager.LoadSceneAsync(sceneName, mode);
            asyncOp.allowSceneActivation = false;

            // With activation off, Unity stops progress at 0.9. The loop waits for both that point
            // and the AllowSceneActivation property.
            while (asyncOp.progress < 0.9f || !AllowSceneActivation)
            {
                yield return null;
            }

            asyncOp.allowSceneActivation = true;
            while (!asyncOp.isDone)
            {
                yield return null;
            }

            promise.Resolve();
        }

        private List<string> GetLoadedScenes()
        {
            var loadedScenes = new List<string>(SceneManager.sceneCount);

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                loadedScenes.Add(SceneManager.GetSceneAt(i).name);
            }

            return loadedScenes;
        }

        private IEnumerator UnloadScenes(string[] scenes)
        {
            // Unloading waits for the end of the frame, after the LoadScene calls made in the same
            // call have been issued.
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < scenes.Length; i++)
            {
                SceneManager.UnloadScene(scenes[i]);
            }
        }

        private string[] IntersectLoadedScenes(string[] sceneNames)
        {
            var loadedScenes = GetLoadedScenes();
            // Example: with Main and Overlay loaded and a request for Overlay and App, the
            // dangling list is Main. Since 1 < 2, the requested list becomes App and Main is
            // unloaded. If no requested scene is loaded, every loaded scene is dangling, the
            // condition fails, and nothing is filtered or unloaded, because the Single load
            // replaces them anyway.
            var danglingLoadedScenes = loadedScenes.Except(sceneNames).ToArray();
            if (danglingLoadedScenes.Length < SceneManager.sceneCount)
            {
                sceneNames = sceneNames.Except(loadedScenes).ToArray();
                _coroutineProvider.StartCoroutine(UnloadScenes(danglingLoadedScenes));
            }

            return sceneNames;
        }

        private Promise GetSceneLoadPromise(string sceneName, System.Action<Promise> initialAction)
        {
            // A name with a load still running returns the same promise, so the initial action
            // doesn't run twice.
            if (_pendingScenes.ContainsKey(sceneName))
            {
                return _pendingScenes[sceneName];
            }

            var promise = new Promise();
            promise.Catch(
                delegate (System.Exception ex)
                {
                    Debug.LogErrorFormat("[SCENELOADER]\tError loading {0}: {1}", sceneName, ex.Message);
                }
            );
            // Removing the entry when the promise settles lets a later request for the same name
            // start a fresh load.
            promise.Finally(
                 delegate ()
                 {
                     _pendingScenes.Remove(sceneName);
                 }
            );

            // The load is started before the promise is recorded. The coroutine runs up to its
            // first yield here and resolves only in a later frame.
            initialAction(promise);
            _pendingScenes[sceneName] = promise;

            return promise;
        }
    }

    public static class StackExtensions
    {
        /// <summary>
        /// Pops until an item matches and returns it, removed. If none matches, the stack ends up
        /// empty and the last item popped is returned. An empty stack returns default(T).
        /// </summary>
        public static T PopUntil<T>(this Stack<T> stack, System.Func<T, bool> predicate)
        {
            var result = default(T);
            while (stack.Any())
            {
                result = stack.Pop();
                if (predicate(result))
                    break;
            }

            return result;
        }
    }

    public static class Vector2Extensions
    {
        public static float Progress(this Vector2 v, float progress)
        {
            // Linear blend from x to y, not clamped. For v = (2, 10), progress 0.25 gives 0.75·2 +
            // 0.25·10 = 4, and progress 2 gives -2 + 20 = 18.
            return (1 - progress) * v.x + progress * v.y;
        }

        public static Vector2 Progress(this Vector2 v, Vector2 t, float progress)
        {
            // Blends each component separately from v toward t.
            return new Vector2(new Vector2(v.x, t.x).Progress(progress), new Vector2(v.y, t.y).Progress(progress));
        }

        public static float RandomRange(this float v)
        {
            // A random float between -v and v.
            return Random.Range(-v, v);
        }

        public static float RandomRange(this Vector2 v)
        {
            return Random.Range(v.x, v.y);
        }
    }
}
