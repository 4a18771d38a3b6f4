using RSG;
using UnityEngine.SceneManagement;

namespace Common.Browser
{
    public partial class BrowserController
    {
        /// <summary>
        /// The browser scene is loaded once, beside the open app; Close clears the promise so the
        /// next open loads it again.
        /// </summary>
        private IPromise LoadBrowserScene()
        {
            if (_scenePromise == null)
            {
                var promise = _scenePromise = new Promise();
                _sceneLoader.LoadSceneAsync(_browserSceneName, LoadSceneMode.Additive).Done(promise.Resolve, promise.Reject);
            }
            return _scenePromise;
        }
    }
}
