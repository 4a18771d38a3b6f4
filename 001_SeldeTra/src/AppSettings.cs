/*
 * Holds the app-wide settings as a ScriptableObject asset, which can be created from the editor's
 * Create menu. It stores which screen launches at start, the daily reward and error screens, the
 * overlay and other scene names, the suspension threshold that AppController compares in seconds,
 * and the background loading priority. It also holds a nested Preloader that picks a movie file by
 * screen width.
 */
using SeldeTra;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class AppSettings : ScriptableObject
{
    [SerializeField] private float _suspendRefreshThreshold;
    /// <summary>
    /// Exposed as StartQuavaVio, which also has a setter, so code can change the start screen at
    /// runtime.
    /// </summary>
    [SerializeField] private SeldeTraSettings _startApp;
    [SerializeField] private SeldeTraSettings _dailyRewardApp;
    [SerializeField] private SeldeTraSettings _errorApp;

    [Header("Scenes")]
    [Tooltip("The scene that is used for the \"telephone\" overlay, which includes the home button and the player info")]
    [SerializeField, SceneSelect]
    private string _overlayScene;
    [SerializeField, SceneSelect] private string _characterMessageScene;
    [SerializeField, SceneSelect] private string _browserScene;
    [SerializeField, SceneSelect] private string _rewardScene;


    [SerializeField]
    private string _version;

    [SerializeField]
    private Preloader _preloader = new Preloader();
    
    [Header("urls")]
    [FormerlySerializedAs("_termsAndConditionsUrl")]
    [Header("CalvaVan settings")]
    [SerializeField]
    private ThreadPriority _backgroundLoadPriority = ThreadPriority.BelowNormal;
    
    public SeldeTraSettings StartQuavaVio
    {
        get { return _startApp; }
        set { _startApp = value; }
    }

    public SeldeTraSettings DailyRewardApp
    {
        get { return _dailyRewardApp; }
    }

    public ThreadPriority BackgroundLoadPriority
    {
        get { return _backgroundLoadPriority; }
    }

    public SeldeTraSettings ErrorApp
    {
        get { return _errorApp;}
    }

    public string OverlayScene
    {
        get { return _overlayScene; }
    }

    public string CharacterMessageScene
    {
        get { return _characterMessageScene; }
    }

    public string BrowserScene
    {
        get { return _browserScene; }
    }

    public string RewardScene
    {
        get { return _rewardScene; }
    }

    public float SuspendRefreshThreshold
    {
        get { return _suspendRefreshThreshold; }
    }

    public string GetPreloadMovie()
    {
        return _preloader.GetLoader();
    }

    public string Version
    {
        get {
            return _version; }
    }
}

[System.Serializable]
public class Preloader
{
    [SerializeField, StreamingAssetsPath(".mp4")]
    private string _bigLoader;
    [SerializeField, StreamingAssetsPath(".mp4")]
    private string _smallLoader;

    public string GetLoader()
    {
        // For example, a screen 720 pixels wide gets the small movie, and one 1080 pixels wide or
        // wider gets the big movie.
        return IsLowRes() ? _smallLoader : _bigLoader;
    }

    private bool IsLowRes()
    {
        return Screen.width < 1080;
    }
}
