/*
 * Routes the Android back key (Escape) to one handler per frame. During Update, each visible
 * AndroidBackButton offers a click on its Button with its priority. The controller keeps the
 * highest offer, then in LateTick runs it once and clears it, so only the winning button is
 * clicked. NullAndroidBackButtonController accepts offers and does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.UI {
  [RequireComponent(typeof(Button))]
  public class AndroidBackButton : MonoBehaviour {
    [Tooltip("Optional renderer is used for visibility check, if left empty the button target graphic renderer will be used")]
    [SerializeField]
    private CanvasRenderer _renderer;
    [SerializeField]
    private int _priority;

    private Button _button;
    private IAndroidBackButtonController _controller;

    private void Awake() {
      _button = GetComponent<Button>();
      // Without an explicit renderer, visibility is judged by the button's target graphic, which
      // must then be assigned.
      if (_renderer == null) {
        _renderer = _button.targetGraphic.canvasRenderer;
      }
    }

    [Inject]
    private void Construct(IAndroidBackButtonController controller) {
      _controller = controller;
    }

    private void Update() {
      // A button counts only if its renderer has alpha above zero and is not culled, so faded-out
      // or hidden buttons ignore the key.
      if (this.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape) && _renderer.GetAlpha() > 0f && !_renderer.cull) {
        _controller.SetBackEventObject(_button.gameObject, _priority);
      }
    }
  }

  public class NullAndroidBackButtonController : IAndroidBackButtonController {
    public void SetBackEventObject(GameObject target, int priority) { }

    public void SetBackEventObject(Action action, int priority) { }
  }

  public class AndroidBackButtonController : ILateTickable, IAndroidBackButtonController {
    private int _currentPriority;
    private Action _currentAction;

    [Inject]
    public AndroidBackButtonController() {
      ClearAction();
    }

    public void LateTick() {
      if (_currentAction == null) {
        return;
      }

      _currentAction();
      ClearAction();
    }

    public void SetBackEventObject(GameObject target, int priority) {
      // An equal priority keeps the earlier offer, while a null current action accepts any
      // priority.
      if (priority <= _currentPriority && _currentAction != null) {
        return;
      }

      _currentPriority = priority;
        _currentAction = () => {
            DoPointerClick(target);
        };
    }

    public void SetBackEventObject(Action action, int priority) {
      if (priority <= _currentPriority && _currentAction != null) {
        return;
      }

      _currentPriority = priority;
      _currentAction = action;
    }

    private void ClearAction() {
      _currentPriority = int.MinValue;
      _currentAction = null;
    }

    private void DoPointerClick(GameObject gameObject) {
      // Sends a pointer click through the current event system, so the Button handles it as if it
      // had been tapped.
      var eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
      UnityEngine.EventSystems.ExecuteEvents.Execute(gameObject, eventData, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
    }
  }
}
