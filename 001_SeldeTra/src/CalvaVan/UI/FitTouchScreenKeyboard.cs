using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CalvaVan.UI {
  public class FitTouchScreenKeyboard : UIBehaviour {
    RectTransform _rectTransform;
    Canvas _canvas;

    int _currentKeyboardHeight;

    protected override void Awake() {
      base.Awake();
      _rectTransform = transform as RectTransform;
      _canvas = GetComponentInParent<Canvas>();
    }

    #if UNITY_ANDROID
    protected override void OnRectTransformDimensionsChange() {
      base.OnRectTransformDimensionsChange();
      UpdateSizeDelta();
    }

    void LateUpdate() {
      var keyboardHeight = GetKeyboardHeight();
      //must update position because calling UIBehaviour.OnRectTransformDimensionsChange will cause it to reset
      if (keyboardHeight != _currentKeyboardHeight) {
        UpdateSizeDelta();
      }
      _currentKeyboardHeight = keyboardHeight;
    }

    void UpdateSizeDelta() {
      if (_rectTransform == null || _canvas == null) {
        return;
      }
      var sizeDelta = _rectTransform.sizeDelta;
      sizeDelta.y = -GetKeyboardHeight() / _canvas.scaleFactor;
      _rectTransform.sizeDelta = sizeDelta;
    }
    #else
    void UpdateSizeDelta() { }
    #endif

    int GetKeyboardHeight() {
      #if UNITY_ANDROID
      using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
        var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer");
        var view = currentActivity.Call<AndroidJavaObject>("getView");
        using (var rect = new AndroidJavaObject("android.graphics.Rect")) {
          view.Call("getWindowVisibleDisplayFrame", rect);
          return Screen.height - rect.Call<int>("height");
        }
      }

      #else
      return 0;
      #endif
    }
  }
}
