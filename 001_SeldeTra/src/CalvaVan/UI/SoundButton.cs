/*
 * Plays a click sound when the pointer clicks this object's Button. It takes a clip from the
 * SoundGroup when one is assigned, and otherwise plays the single serialized clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.UI
{
    public class SoundButton : MonoBehaviour, IPointerClickHandler {
                
        private SoundManager _soundManager;
        
        [SerializeField]
        [SoundFile("click")]
        private AudioClip _audioClip;

        [SerializeField]
        private SoundGroup _soundGroup;

        private Button _button;
        
        [Inject]
        private void Construct(SoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        private void Start()
        {
            _button = GetComponent<Button>();
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // Nothing plays if Start found no Button or the button is not interactable. The group
            // takes precedence, so _audioClip only plays while _soundGroup is unset.
            if (_button && _button.IsInteractable()) {
                if (_soundGroup != null) {                    
                    _soundManager.PlaySfx(_soundGroup.GetClip());
                    return;
                }
                _soundManager.PlaySfx(_audioClip);
            }
        }
    }
}
