/*
 * Drives an on/off switch from a Slider whose value ends at 0 or 1. Update polls the slider
 * through CheckFlip. Whenever the rounded value disagrees with the state, CheckFlip flips the
 * state, swaps the knob sprite and raises onFlipped. The pointer handlers only tween the slider
 * and leave it to CheckFlip to pick up the change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

public class FlipSwitch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
    [SerializeField]
    [Header("Slider setup")]
    Slider _slider;
    [SerializeField]
    Transform _base;
    [SerializeField]
    Transform _knob;
    [SerializeField]
    Image _knobImage;
    [SerializeField]
    Sprite _knobOn;
    [SerializeField]
    Sprite _knobOff;
    [SerializeField]
    public OnFlipped onFlipped = new OnFlipped();

    [Serializable] public class OnFlipped : UnityEvent<bool> { }

    [SerializeField]
    bool _on = true;
    public bool On {get {return _on;}}

    [SerializeField]
    bool _interactable = true;
    public bool Interactable{
      get{
        return _interactable;
      }
      set{
        _interactable = value;
      }
    }

    void OnValidate(){
        SetToggle(_on);
        _base.localScale = new Vector3(_on ? 1 : -1, 1, 1);
    }

    void Awake(){
        SetToggle(_on);
        _base.localScale = new Vector3(_on ? 1 : -1, 1, 1);
    }

    /// <summary>
    /// Sets the state and the slider together, so the next CheckFlip sees no mismatch and onFlipped
    /// is not raised.
    /// </summary>
    public void SetToggle(bool b){
        _on = b;
        _slider.value = b ? 1 : 0;
        _knobImage.sprite = _on?_knobOn:_knobOff;
    }

    void Update(){
        CheckFlip();
    }

    void CheckFlip(){
        // Example: while on, dragging the slider to 0.4 rounds to 0 and the switch turns off.
        int _roundedValue = Mathf.RoundToInt(_slider.value);
        if(_on && _roundedValue == 0 || !_on && _roundedValue == 1){
            _on = !_on;
            _knobImage.sprite = _on?_knobOn:_knobOff;
            if (onFlipped != null){
                onFlipped.Invoke(_on);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData){
      if(Interactable){
        DOTween.Kill(_slider, false);
        if(!_slider.interactable){
              // With a non-interactable slider, a tap animates the slider to the other end. The
              // tween is tagged with the slider, so a new tap kills an unfinished one, and
              // SetUpdate(true) keeps it running regardless of time scale.
              DOTween.To(value => _slider.value = value, _slider.value, _on ? 0 : 1, 0.5f).SetEase(Ease.OutBounce).SetId(_slider).SetUpdate(true).OnComplete(CheckFlip);
        }
      }
    }

    public void OnPointerUp(PointerEventData eventData){
        if(_slider.interactable){
            DOTween.To(value => _slider.value = value, _slider.value, Mathf.RoundToInt(_slider.value), 0.5f).SetEase(Ease.OutBounce).SetId("snap").SetUpdate(true).OnComplete(CheckFlip);
        }
        // The previous punch is killed and the scale reset first, so repeated taps don't compound
        // the distortion.
        DOTween.Kill(_knob, false);
        _knob.localScale = Vector3.one;
        _knob.DOPunchScale(new Vector3(0.1f, -0.1f, 0f), 0.3f, 10, 1f).SetId(_knob);
    }
}
