/*
 * Loads Unity scenes by name in coroutines started on the injected provider, and returns RSG
 * promises that resolve when each load step finishes. Plain loads resolve one frame after
 * SceneManager.LoadScene. Async loads hold activation until progress reaches 0.9 and the shared
 * AllowSceneActivation flag is true. In Single mode, the multi-scene calls diff the request
 * against the loaded scenes: requested scenes that are already loaded are skipped, the other
 * loaded scenes are unloaded at end of frame, and the rest load additively.
 */
using System;
using RSG;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CalvaVan
{
    public class SceneLoader
    {
        private ICoroutineProvider _coroutineProvider;

        public SceneLoader(ICoroutineProvider coroutineProvider)
        {
            // Defaults to true. While it is false, every async load keeps polling and its promise
            // stays pending.
            AllowSceneActivation = true;
            _coroutineProvider = coroutineProvider;
        }

        /// <summary>
        /// Every running async routine reads this each frame, so one assignment releases all of
        /// them together.
        /// </summary>
        public bool AllowSceneActivation { get; set; }

        public IPromise LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Promise promise = new Promise();

            _coroutineProvider.StartCoroutine(LoadSceneRoutine(sceneName, mode, promise));
            return promise;
        }

        public IPromise LoadScenes(params string[] sceneNames)
        {
            return LoadScenes(LoadSceneMode.Single, sceneNames);
        }

        public IPromise LoadScenes(LoadSceneMode mode, params string[] sceneNames)
        {
            string[] scenesToLoad = sceneNames;
            if (mode == LoadSceneMode.Single)
            {
                scenesToLoad = IntersectLoadedScenes(sceneNames);
                // Switching to Additive keeps already-loaded requested scenes from being replaced.
                // For example, with {A,B} loaded and {B,C} requested, scenesToLoad is {C}, A is
                // unloaded, and C loads additively.
                if (scenesToLoad.Length < sceneNames.Length)
                    mode = LoadSceneMode.Additive;
            }

            // Only the first scene takes the chosen mode; a Single load on any later scene would
            // discard the earlier ones.
            return Promise.All(scenesToLoad.Select((s, i) => LoadScene(s, i == 0 ? mode : LoadSceneMode.Additive)).ToArray());
        }

        public IPromise ReloadScenes(params string[] sceneNames)
        {
            // Skips the intersect, so already-loaded scenes load again, and the first one replaces
            // everything through Single mode.
            return Promise.All(sceneNames.Select((s, i) => LoadScene(s, i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive)).ToArray());
        }

        public IPromise LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Promise promise = new Promise();

            _coroutineProvider.StartCoroutine(LoadSceneRoutineAsync(sceneName, mode, promise));
            return promise;
        }

        public IPromise LoadScenesAsync(params string[] sceneNames)
        {
            return LoadScenesAsync(LoadSceneMode.Single, sceneNames);
        }

        public IPromise LoadScenesAsync(LoadSceneMode mode, params string[] sceneNames)
        {
            string[] scenesToLoad = sceneNames;
            if (mode == LoadSceneMode.Single)
            {
                scenesToLoad = IntersectLoadedScenes(sceneNames);
                if (scenesToLoad.Length < sceneNames.Length)
                    mode = LoadSceneMode.Additive;
            }

            return Promise.All(scenesToLoad.Select((s, i) => LoadSceneAsync(s, i == 0 ? mode : LoadSceneMode.Additive)).ToArray());
        }

        public IPromise ReloadScenesAsync(LoadSceneMode mode, params string[] sceneNames)
        {
            return Promise.All(sceneNames.Select((s, i) => LoadSceneAsync(s, i == 0 ? mode : LoadSceneMode.Additive)).ToArray());
        }

        private IEnumerator LoadSceneRoutine(string sceneName, LoadSceneMode mode, IPendingPromise promise)
        {
            SceneManager.LoadScene(sceneName, mode);
            // Waits a frame because SceneManager.LoadScene finishes loading on the next frame.
            yield return null;
            promise.Resolve();
        }

        private IEnumerator LoadSceneRoutineAsync(string sceneName, LoadSceneMode mode, IPendingPromise promise)
        {
            AsyncOperation asyncOp = SceneManager.LoadSceneAsync(sceneName, mode);
            asyncOp.allowSceneActivation = false;

            // Unity stops progress at 0.9 while activation is disallowed, so 0.9 means loaded and
            // waiting. The promise resolves once activation is allowed, before activation itself
            // completes.
            while (asyncOp.progress < 0.9f || !AllowSceneActivation)
                yield return null;

            asyncOp.allowSceneActivation = true;

            promise.Resolve();
        }

        private List<string> GetLoadedScenes()
        {
            List<string> sceneNames = new List<string>(SceneManager.sceneCount);
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                sceneNames.Add(SceneManager.GetSceneAt(i).name);
            }
            return sceneNames;
        }

        private IEnumerator UnloadScenes(string[] scenes)
        {
            // Defers unloading until the end of the current frame.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < scenes.Length; i++)
            {
                SceneManager.UnloadScene(scenes[i]);
            }
        }

        private string[] IntersectLoadedScenes(string[] sceneNames)
        {
            var loadedScenes = GetLoadedScenes();
            var unLoadSceneNames = loadedScenes.Except(sceneNames).ToArray();
            // This is true only when at least one loaded scene was requested. Otherwise the names
            // come back unchanged, nothing is unloaded, and the Single load replaces all scenes.
            if (unLoadSceneNames.Length < SceneManager.sceneCount)
            {
                sceneNames = sceneNames.Except(loadedScenes).ToArray();
                _coroutineProvider.StartCoroutine(UnloadScenes(unLoadSceneNames));
            }

            return sceneNames;
        }
    }
}
