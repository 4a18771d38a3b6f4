using RSG;
using UnityEngine.SceneManagement;

namespace Common.Browser
{
    public partial class BrowserController
    {
        /// <summary>
        /// The browser scene loads beside the open app; its promise is reused only while it loads,
        /// so an open after Close, or after an app launch unloaded the scene, loads it again.
        /// </summary>
        private IPromise LoadBrowserScene()
        {
            if (_scenePromise == null || _scenePromise.CurState != PromiseState.Pending)
            {
                var promise = _scenePromise = new Promise();
                _sceneLoader.LoadSceneAsync(_browserSceneName, LoadSceneMode.Additive).Done(promise.Resolve, promise.Reject);
            }
            return _scenePromise;
        }
    }
}
