/*
 * Configures the native ad bridge from the scene and reacts to its messages. Init registers the
 * singleton and copies the Android slot IDs. It then starts the bridge with this object's name and
 * OnFreeWheelMessage as the callback, and sets server info for the preroll section. Each Request
 * method either shows an ad that is already loaded or reconfigures the site section and requests
 * one. A requested ad is shown once the native side reports SLOT_LOADED.
 */
using UnityEngine;
using UnityEngine.Events;

public class FreeWheelController : MonoBehaviour {

  private const string FW_PROD_URL = "bea4.v.fwmrm.net";
  private const int FW_PROD_NETWORK_ID = 0;
  private const string FW_PROD_PROFILE = "YOUR_FREEWHEEL_PROFILE";
  private const string FW_PROD_ASSET_ID = "toon-dummy-ros";

  private const string FW_DEMO_URL = "http://demo.v.fwmrm.net";
  private const int FW_DEMO_NETWORK_ID = 42015;
  private const string FW_DEMO_PROFILE = "fw_tutorial_android";
  private const string FW_DEMO_SITE_SECTION_PREROLL = "fw_tutorial_android";
  private const string FW_DEMO_SITE_SECTION_LOADING = "fw_tutorial_android";
  private const string FW_DEMO_ASSET_ID = "fw_simple_tutorial_asset";

  public enum FreeWheelServer
  {
    DEMO,
    PRODUCTION
  }
  private enum FreeWheelAdType
  {
    PREROLL,
    LOADING
  }

  /// <summary>
  /// Receives every raw message string from the native side, unknown ones included.
  /// </summary>
  [HideInInspector] public UnityEventExt.StringEvent OnFreeWheelCallback = new UnityEventExt.StringEvent();

  public FreeWheelServer server;

  //IOS
  public string iOSProductionPrerollID;
  public string iOSProductionLoadingID;
  public string iOSProductionLoadingSwordID;
  //ANDROID
  public string androidProductionPrerollID;
  public string androidProductionLoadingID;
  public string androidProductionLoadingSwordID;

  private string fw_preroll;
  private string fw_loading;
  private string fw_loadingSword;

  /// <summary>
  /// Set by the first Init call; a later instance's Init destroys its own component.
  /// </summary>
  public static FreeWheelController instance = null;

  public void Init()
  {
    if (instance == null) {
      instance = this;
    } else if (instance != this) {
      Destroy(this);
    }

    // Must come before SetServerInfo, because production server info passes fw_preroll as the site
    // section.
    SetProfileIDs();

    FreeWheel.Init(gameObject.name, "OnFreeWheelMessage");

    if (server.Equals(FreeWheelServer.DEMO)) {
      FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
    } else if (server.Equals(FreeWheelServer.PRODUCTION)) {
      FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);
    }
  }

  public void OnFreeWheelMessage(string msg)
  {
    Debug.LogFormat("<color=orange>FW: callback: </color>{0}", msg);
    // Listeners are invoked before the switch, so they also see messages that the switch only
    // logs.
    OnFreeWheelCallback.Invoke(msg);
    switch (msg) {
      case FreeWheel.kShowStarted: break;
      case FreeWheel.kShowEnded: break;
      case FreeWheel.kRequestStarted: break;
      case FreeWheel.kRequestEnded: break;
      case FreeWheel.kRequestFailed: break;
      case FreeWheel.kSlotLoaded:
        // A slot has finished loading after RequestAds, so it is shown straight away.
        FreeWheel.ShowAds();
        break;

      case FreeWheel.kError: break;
      default:
        Debug.LogError("Unknown FreeWheel callback: " + msg);
        break;
    }

  }

  /// <summary>
  /// Same flow as RequestLoadingAd, but with the sword loading slot in production; on the demo
  /// server both methods use the same loading section.
  /// </summary>
  public void RequestLoadingSwordAd()
  {
    if (FreeWheel.IsReadyToPlayAds()) {
      FreeWheel.ShowAds();
    } else {
      if (server.Equals(FreeWheelServer.DEMO)) {
        FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_LOADING, FW_DEMO_ASSET_ID);
      } else if (server.Equals(FreeWheelServer.PRODUCTION)) {
        FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_loadingSword, FW_PROD_ASSET_ID);
      }
      // Display is deferred to the SLOT_LOADED message handled in OnFreeWheelMessage.
      FreeWheel.RequestAds();
    }
  }

  public void RequestLoadingAd()
  {
    if (FreeWheel.IsReadyToPlayAds()) {
      FreeWheel.ShowAds();
    } else {
      if (server.Equals(FreeWheelServer.DEMO)) {
        FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_LOADING, FW_DEMO_ASSET_ID);
      } else if (server.Equals(FreeWheelServer.PRODUCTION)) {
        FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_loading, FW_PROD_ASSET_ID);
      }
      FreeWheel.RequestAds();
    }
  }

  public void RequestPrerollAd()
  {
    if (FreeWheel.IsReadyToPlayAds()) {
      FreeWheel.ShowAds();
    } else {
      if (server.Equals(FreeWheelServer.DEMO)) {
        FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
      } else if (server.Equals(FreeWheelServer.PRODUCTION)) {
        FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);
      }
      FreeWheel.RequestAds();
    }
  }

  /// <summary>
  /// Copies the Android slot IDs into the working fields read by Init and the Request methods.
  /// </summary>
  private void SetProfileIDs()
  {
    fw_preroll = androidProductionPrerollID;
    fw_loading = androidProductionLoadingID;
    fw_loadingSword = androidProductionLoadingSwordID;
  }

}
