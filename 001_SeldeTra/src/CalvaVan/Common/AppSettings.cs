/*
 * ScriptableObject asset that holds link URLs, scene names, the start, daily-reward and error app
 * settings, and the preloader video paths, edited in the inspector and read at runtime.
 * AppController uses it for the overlay scene, start apps, load priority and preload movie. The
 * nested Preloader picks one of four video paths from the screen's aspect ratio and width.
 */
using CalvaVan.SeldeTra;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalvaVan.Common
{
    [CreateAssetMenu]
    public class AppSettings : ScriptableObject
    {
        [Header("urls")]
        [UrlField]
        [FormerlySerializedAs("_termsAndConditionsUrl")]
        [SerializeField]
        private string _termsOfUseUrl;
        [UrlField]
        [SerializeField]
        private string _privacyUrl;
        [UrlField]
        [SerializeField]
        private string _faqUrl;
        [SceneSelect]
        [Header("Scenes")]
        [SerializeField]
        [Tooltip("The scene that is used for the \"telephone\" overlay, which includes the home button and the player info")]
        private string _overlayScene;
        [SceneSelect]
        [SerializeField]
        private string _browserScene;
        [SerializeField]
        [SceneSelect]
        private string _rewardScene;
        [SerializeField]
        [SceneSelect]
        private string _characterMessageScene;
        [SceneSelect]
        [SerializeField]
        private string _loginScene;

        [SerializeField]
        private SeldeTraSettings _startApp;
        [SerializeField]
        private SeldeTraSettings _dailyRewardApp;
        [SerializeField] 
        private SeldeTraSettings _errorApp;
        
        [SerializeField]
        private Preloader _preloader = new Preloader();
        [Header("CalvaVan settings")]
        [SerializeField]
        private ThreadPriority _backgroundLoadPriority = ThreadPriority.BelowNormal;

        /// <summary>
        /// The only writable property here, so code can swap the app that LaunchStartQuavaVio
        /// launches.
        /// </summary>
        public SeldeTraSettings StartQuavaVio { get { return _startApp; } set { _startApp = value; } }
        
        public SeldeTraSettings DailyRewardApp { get { return _dailyRewardApp; } }
        public string TermsOfUseUrl => _termsOfUseUrl;
        public string PrivacyUrl => _privacyUrl;
        public string FaqUrl => _faqUrl;
        public ThreadPriority BackgroundLoadPriority => _backgroundLoadPriority;

        public SeldeTraSettings ErrorApp => _errorApp;

        public string OverlayScene => _overlayScene;
        public string BrowserScene => _browserScene;
        public string RewardScene => _rewardScene;
        public string CharacterMessageScene => _characterMessageScene;
        public string LoginScene => _loginScene;

        public string GetPreloadMovie()
        {
            return _preloader.GetLoader();
        }
    }

    [System.Serializable]
    public class Preloader
    {
        [SerializeField]
        [StreamingAssetsPath(".mp4")]
        private string _high_3x4Loader;

        [SerializeField]
        [StreamingAssetsPath(".mp4")]
        private string _high_9x16Loader;
        [SerializeField]
        [StreamingAssetsPath(".mp4")]
        private string _low_3x4Loader;
        [SerializeField]
        [StreamingAssetsPath(".mp4")]
        private string _low_9x16Loader;

        /// <summary>
        /// Only an exact 3:4 portrait ratio, within float tolerance, selects a 3x4 video; every
        /// other ratio gets a 9x16 one. Examples: 1536x2048 is 0.75, giving 3x4 high. 1080x1920 is
        /// 0.5625, giving 9x16 high, since 1080 is not below 1080. 750x1334 gives 9x16 low.
        /// </summary>
        public string GetLoader()
        {
            if (Mathf.Approximately((float)Screen.width / Screen.height, 3F / 4F))
            {
                return IsLowRes() ? _low_3x4Loader : _high_3x4Loader;
            }
            else
            {
                return IsLowRes() ? _low_9x16Loader : _high_9x16Loader;
            }
        }

        private bool IsLowRes()
        {
            // Only width is checked, so a portrait screen 1000 wide counts as low resolution
            // whatever its height.
            return Screen.width < 1080;
        }
    }
}
