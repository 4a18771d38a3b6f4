/*
 * One reel of the slot machine. Its child rows scroll downward each frame and wrap back up once
 * they fall below a border, while a state field (Wait, Move, SlowDown, Snap) decides how they
 * move. Initialize assigns the items, picks the child that must end at zero and starts the reel
 * moving. Stop switches a moving reel to Snap, which keeps scrolling until the target child
 * crosses zero from above, then shifts every row so the target sits exactly at zero. Clear blanks
 * the items and shows the lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class LorviVoSlotMachineColumn : MonoBehaviour {
  protected enum ColumnState {
    Wait,
    Move,
    SlowDown,
    Snap
  }

  [SerializeField]
  private LorviVoSounds _sounds;
  [SerializeField]
  protected List<RectTransform> _children;
  [SerializeField]
  private GameObject _lock;

  [SerializeField]
  private float _rectHeight = 319.7f;
  [SerializeField]
  private float _velocity = 200;
  [SerializeField]
  private float _drag = 50;
  [SerializeField]
  private float _snapTreshold = 200;

  protected LorviVoSlotMachineItem[] _items = new LorviVoSlotMachineItem[4];
  private float _itemHeight;
  private float _border;
  protected RectTransform _snapTransform;

  protected ColumnState _state;
  protected bool _isInitialized;

  private float _startSnapPosition;

  private void Awake() {
    var rect = GetComponent<RectTransform>();
    var height = _rectHeight;
    // With the default height of 319.7, an item is about 53.28 tall. With an anchored y of 0, the
    // border is -159.85 - 53.28, about -213.13.
    _itemHeight = height / 6;
    _border = rect.anchoredPosition.y - height / 2;
    _border -= _itemHeight;
  }

  private void OnEnable() {
    // Re-enabling resumes spinning only after Initialize has run; otherwise the reel waits.
    _state = _isInitialized ? ColumnState.Move : ColumnState.Wait;
  }

  private void Update() {
    HandleState();
  }

  public void Initialize(List<LorviVoItem> items, int targetIndex) {
    _lock.SetActive(false);
    // Reads items[i] for each child, so the list needs at least as many entries as there are
    // children, and _items holds at most four.
    for (int i = 0; i < _children.Count; i++) {
      _items[i] = _children[i].GetComponent<LorviVoSlotMachineItem>();
      _items[i].SetItem(items[i]);
    }

    _snapTransform = _children[targetIndex];
    _state = ColumnState.Move;
    _isInitialized = true;
  }

  public void Clear() {
    _lock.SetActive(true);
    for (int i = 0; i < _children.Count; i++) {
      _items[i] = _children[i].GetComponent<LorviVoSlotMachineItem>();
      _items[i].SetItem(null);
    }
  }

  public void Stop() {
    if (_state == ColumnState.Move) {
      TransitionToSnap();
    }
  }

  private void HandleState() {
    switch (_state) {
      case ColumnState.Wait:
        break;
      case ColumnState.Move:
        Move(_velocity * Time.deltaTime);
        break;
      case ColumnState.SlowDown:
        // This lowers the serialized _velocity field itself, so the slower speed carries on into
        // later states.
        _velocity -= _drag * Time.deltaTime;
        Move(_velocity * Time.deltaTime);
        if (_velocity < _snapTreshold) {
          _velocity = _snapTreshold;
          TransitionToSnap();
        }
        break;
      case ColumnState.Snap:
        Snap();
        break;
    }
  }

  private void TransitionToSnap() {
    _state = ColumnState.Snap;
    _startSnapPosition = _snapTransform.anchoredPosition.y;
  }

  private void Snap() {
    // Snapping ends only after the target moves from above zero to below it. Moving by its
    // negative y then lifts every row: a target at -3 gives Move(-3), which adds 3 to each y.
    if (_snapTransform.anchoredPosition.y < 0 && _startSnapPosition > 0) {
      _state = ColumnState.Wait;
      Move(_snapTransform.anchoredPosition.y);
      OnSnap();

    } else {
      Move(_velocity * Time.deltaTime);
      // If snapping began with the target below zero, the start keeps updating until the target
      // wraps above zero, which forces one more pass.
      if (_startSnapPosition < 0) {
        _startSnapPosition = _snapTransform.anchoredPosition.y;
      }
    }
  }

  protected virtual void OnSnap() {
    if (_sounds) {
      _sounds.Play(LorviVoSounds.SFX.SlotMachineReelLock);
    }
  }

  private void Move(float value) {
    for (int i = 0; i < _children.Count; i++) {
      var pos = _children[i].anchoredPosition;
      pos.y -= value;
      if (pos.y < _border) {
        // Wraps by four child heights, one per row in the reel.
        pos.y += _children[i].sizeDelta.y * 4;
      }
      _children[i].anchoredPosition = pos;

      // Refreshes each cell's fade and squash after it moves.
      _items[i].UpdateImage();
    }
  }
}
