/*
 * Static bridge to a native Android ad controller through AndroidJavaClass, where each method logs
 * and forwards one static Java call. Init must run first, because it creates the Java class handle
 * that every other method uses. The k-constants are the message strings the native side reports
 * back, which FreeWheelController.OnFreeWheelMessage matches.
 */
using UnityEngine;

public static class FreeWheel {

  public const string kRequestStarted = "REQUEST_STARTED";
  public const string kRequestEnded = "REQUEST_ENDED";
  public const string kRequestFailed = "REQUEST_FAILED";
  public const string kShowStarted = "SHOW_STARTED";
  public const string kSlotLoaded = "SLOT_LOADED";
  public const string kShowEnded = "SHOW_ENDED";
  public const string kError = "ERROR";

  private static AndroidJavaClass freeWheel;
  private static AndroidJavaObject unityActivity;

  public static void Init(string freeWheelMessageObject = "",
      string freeWheelMessageCallback = "") {
    WWW www = new WWW ("http://tallavex.example");
    AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
    unityActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
    Debug.Log ("FW: Calling Init from Unity");
    freeWheel = new AndroidJavaClass ("com.tallavex.services.FreeWheelController");
    // The current activity and the names of the receiving object and method are handed to the
    // native init.
    freeWheel.CallStatic ("init", unityActivity, freeWheelMessageObject, freeWheelMessageCallback);
  }

  public static void RequestAds() {
    Debug.Log("FW: Calling RequestAds from Unity");
    freeWheel.CallStatic("requestAds");
  }

  public static void ShowAds() {
    Debug.Log("FW: Calling ShowAds from Unity");
    freeWheel.CallStatic("showAds");
  }

  public static bool IsReadyToPlayAds() {
    // Returns the native flag that callers use to decide whether to show an ad now or request one
    // first.
    return freeWheel.CallStatic<bool>("isReadyToPlayAds");
  }

  public static void SetServerInfo(string serverURL, int networkID, string profile, string siteSection, string videoAssetID) {
    Debug.Log(string.Format("FW: Calling setServerInfo from Unity ({0}. {1}, {2}, {3}, {4})", serverURL, networkID, profile, siteSection, videoAssetID));
    freeWheel.CallStatic("setServerInfo", serverURL, networkID, profile, siteSection, videoAssetID);
  }
}
