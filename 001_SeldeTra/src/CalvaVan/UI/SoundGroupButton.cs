/*
 * Plays a clip from the assigned SoundGroup when this object's Button is clicked while it is
 * interactable; with no group assigned, nothing plays.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.UI
{
    [RequireComponent(typeof(Button))]
    public class SoundGroupButton : MonoBehaviour, IPointerClickHandler {

        private SoundManager _soundManager;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private SoundGroup _soundGroup;
        
        [Inject]
        private void Construct(SoundManager soundManager)
        {
            _soundManager = soundManager;
        }
        
        private void Start()
        {
            // A serialized reference wins; otherwise it uses the Button that RequireComponent
            // guarantees on this GameObject.
            if (_button == null) {
                _button = GetComponent<Button>();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_button && _button.IsInteractable() && _soundGroup != null) {
                _soundManager.PlaySfx(_soundGroup.GetClip());
            }
        }
    }
}
