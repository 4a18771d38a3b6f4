/*
 * Tests SceneLoader with a minimal coroutine host on an object kept across scene loads. Settle
 * ticks the engine until a promise leaves Pending, up to ten times, ticks once more, and then
 * requires it to be resolved. LoadedScenes returns the loaded scene names sorted, so comparisons
 * ignore load order.
 */
using System.Collections;
using System.Linq;
using CalvaVan.Utils;
using Common;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SeldeTra.Tests.Utils
{
    public class SceneLoaderTests
    {
        // The program's coroutine host is the GlobalInstaller on the ProjectContext; this one stands where it would.
        private class CoroutineHost : MonoBehaviour, ICoroutineProvider
        {
            /// <summary>
            /// Explicit interface members forward to MonoBehaviour's own coroutine methods.
            /// </summary>
            Coroutine ICoroutineProvider.StartCoroutine(IEnumerator routine) => StartCoroutine(routine);
            void ICoroutineProvider.StopCoroutine(Coroutine routine) => StopCoroutine(routine);
        }

        private readonly SceneLoader _loader;

        public SceneLoaderTests()
        {
            EngineHost.Reset();
            var host = new GameObject("ProjectContext").AddComponent<CoroutineHost>();
            // Kept out of scene unloads, so the loader's coroutines are not stopped when App is
            // unloaded.
            Object.DontDestroyOnLoad(host.gameObject);
            _loader = new SceneLoader(host);
        }

        private static void Settle(IPromise promise)
        {
            for (var i = 0; i < 10 && ((Promise)promise).CurState == PromiseState.Pending; i++)
                EngineHost.Tick();
            EngineHost.Tick();
            Assert.Equal(PromiseState.Resolved, ((Promise)promise).CurState);
        }

        private static string[] LoadedScenes() =>
            Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).OrderBy(n => n).ToArray();

        [Fact]
        public void LoadScenes_KeepsRequestedLoadedScenes_AndUnloadsTheRest()
        {
            Settle(_loader.LoadScenes("Overlay", "App"));
            Assert.Equal(new[] { "App", "Overlay" }, LoadedScenes());

            var overlayObject = new GameObject("TopBar");
            // An object placed in Overlay shows whether Overlay is kept or reloaded by the next
            // call.
            SceneManager.MoveGameObjectToScene(overlayObject, SceneManager.GetSceneByName("Overlay"));

            Settle(_loader.LoadScenes("Overlay", "Shop"));
            Assert.Equal(new[] { "Overlay", "Shop" }, LoadedScenes());
            // Unity's overloaded != treats a destroyed object as null, so this holds only if
            // Overlay was kept, not unloaded and loaded again, while App was unloaded.
            Assert.True(overlayObject != null);
        }

        [Fact]
        public void LoadScene_WhilePending_ReturnsTheSamePromise()
        {
            var first = _loader.LoadScene("App");
            // Asked again while the first load is pending, the loader hands back the same promise
            // rather than starting a second load.
            var second = _loader.LoadScene("App");
            Assert.Same(first, second);
            Settle(first);
            // Only one App scene is loaded, so the second request started no load of its own.
            Assert.Equal(new[] { "App" }, LoadedScenes());
        }
    }
}
