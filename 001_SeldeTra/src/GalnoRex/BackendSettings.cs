using UnityEngine;

namespace GalnoRex
{
    /// <summary>
    /// Where the game server is and which app version this build is.
    /// </summary>
    [CreateAssetMenu]
    public class BackendSettings : ScriptableObject
    {
        [SerializeField] private string _backendUrl;
        [SerializeField] private string _cloudFrontBasePath;
        /// <summary>
        /// Compared with BackendConfig.AppVersion; a lower number sends the player to the update scene.
        /// </summary>
        [SerializeField] private int _appVersion;
        [SerializeField] private string _updateRequiredScene;
        [SerializeField] private string _crashReportingId;

        public string BackendUrl
        {
            get { return _backendUrl; }
        }

        public string CloudFrontBasePath
        {
            get { return _cloudFrontBasePath; }
        }

        public int AppVersion
        {
            get { return _appVersion; }
        }

        public string UpdateRequiredScene
        {
            get { return _updateRequiredScene; }
        }

        public string CrashReportingId
        {
            get { return _crashReportingId; }
        }
    }
}
