/*
 * Offers Application.Quit to the back-key controller whenever Escape is released. At the default
 * int.MinValue priority, any other offer in the same frame wins, so quitting happens only when
 * nothing else claims the key.
 */
using UnityEngine;
using Zenject;

namespace CalvaVan.UI {
  public class AndroidQuitHandler : MonoBehaviour {
    private IAndroidBackButtonController _controller;
    [SerializeField]
    private int _priority = int.MinValue;

    [Inject]
    private void Construct(IAndroidBackButtonController controller) {
      _controller = controller;
    }

    private void Update() {
      if (this.gameObject.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)) {
        _controller.SetBackEventObject(Application.Quit, _priority);
      }
    }
  }
}
