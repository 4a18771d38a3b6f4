// Stand-in for Prime31's Etcetera plugin (Android web view), Prime31.EtceteraAndroid's inline web view: there is no
// web view to draw; the view's page and rect are kept while it is open and each change is logged.
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        private static bool _open;
        private static string _url;

        public static void inlineWebViewShow(string url, int x, int y, int width, int height)
        {
            _open = true;
            _url = url;
            Debug.LogFormat("[EtceteraAndroid] inline web view shows {0} at ({1}, {2}) size {3}x{4}", url, x, y, width, height);
        }

        public static void inlineWebViewSetUrl(string url)
        {
            if (!_open)
            {
                Debug.LogWarning("[EtceteraAndroid] no inline web view open for " + url);
                return;
            }
            _url = url;
            Debug.Log("[EtceteraAndroid] inline web view goes to " + url);
        }

        public static void inlineWebViewClose()
        {
            if (!_open)
            {
                return;
            }
            _open = false;
            Debug.Log("[EtceteraAndroid] inline web view closed (" + _url + ")");
            _url = null;
        }
    }
}
