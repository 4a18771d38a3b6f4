/*
 * Full-screen blocker that fades its graphic to 0.9 alpha and routes its button click to one
 * caller-supplied action; Hide fades it out and deactivates it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalBlocker : MonoBehaviour {
    private Graphic _graphic;
    private Button _button;

    public void Show(UnityEngine.Events.UnityAction onClick) {
        gameObject.SetActive(true);
        // Every fade shares the "blocker" id, so this stops an in-progress Hide before its
        // completion could deactivate the object again.
        DOTween.Kill("blocker");
        GetGraphic().DOFade(0.9f, 0.3f).SetId("blocker");
        GetButton().onClick.RemoveAllListeners();
        GetButton().onClick.AddListener(onClick);
    }

    public void Hide() {
        if (gameObject.activeSelf) {
            GetButton().onClick.RemoveAllListeners();
            DOTween.Kill("blocker");
            GetGraphic().DOFade(0f, 0.3f).SetId("blocker").OnComplete(() => gameObject.SetActive(false));
        }
    }

    private Graphic GetGraphic() {
        if (_graphic == null) {
            _graphic = GetComponent<Graphic>();
        }
        return _graphic;
    }

    private Button GetButton() {
        if (_button == null) {
            _button = GetComponent<Button>();
        }
        return _button;
    }
}
