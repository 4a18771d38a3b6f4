/*
 * Opens an external game from a launchpad icon. On iOS it opens a URL scheme. On any other
 * platform it uses Unity's Android Java bridge to ask the package manager for the app's launch
 * intent. It starts the app when it is installed and otherwise opens the store page for the same
 * package id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeTra.LaunchpadApp
{
    public class ExternalAppIconView : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private string _androidUrl = "com.example.surelyyouquest";

        [SerializeField]
        private string _iosUrl = "magiswordssyq://";

        [SerializeField]
        private string _iosMarketId = "YOUR_IOS_MARKET_ID";

        private void Start()
        {
            _button.onClick.AddListener(OnGotoExternal);
        }

        private void OnGotoExternal()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                Application.OpenURL(_iosUrl);
            else
                HandleAndroid();
        }

        private void HandleAndroid()
        {
            var willFail = false;

            var appUrl = _androidUrl;
            // Unity's player class exposes the running Android activity through its static
            // currentActivity field.
            var fullActivity = "com.unity3d.player.UnityPlayer";
            AndroidJavaClass playerClass = new AndroidJavaClass(fullActivity);
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            if (activity == null) return;

            AndroidJavaObject pm = activity.Call<AndroidJavaObject>("getPackageManager");
            if (pm == null) return;

            AndroidJavaObject launchIntent = null;

            // getLaunchIntentForPackage returns null when the package is not installed; an
            // exception is handled the same way, by opening the store page.
            try
            {
                launchIntent = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", appUrl);
            }
            catch (System.Exception e)
            {
                willFail = true;
            }

            if (willFail || launchIntent == null)
                Application.OpenURL("market://details?id=" + _androidUrl);
            else
                activity.Call("startActivity", launchIntent);


            // Releases the Java references held by these wrappers once the launch decision has
            // been made.
            playerClass.Dispose();
            activity.Dispose();
            pm.Dispose();
            if (launchIntent != null)
                launchIntent.Dispose();
        }

    }
}
