/*
 * Animates one slot-machine reel as a strip of child rectangles that scroll downward and wrap back
 * to the top, driven each frame by a small state machine. Initialize fills the children with
 * items, picks the child to land on and starts the Move state. Stop switches a moving reel to
 * Snap, which keeps scrolling until the target child crosses y = 0 from above, then aligns it
 * there exactly and calls OnSnap. Clear shows the lock and empties the items instead. Every Move
 * call also refreshes each item's scale and tint from its new position.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using System.Collections.Generic;
    using UnityEngine;

    public class LorviVoSlotMachineColumn : MonoBehaviour
    {
        [SerializeField]
        private LorviVoSounds _sounds;

        protected enum ColumnState
        {
            Wait,
            Move,
            SlowDown,
            Snap
        }
 
        [SerializeField]
        private float _rectHeight = 319.7f;
        [SerializeField]
        private float _velocity = 200f;
        [SerializeField]
        private float _drag = 50f;
        [SerializeField]
        private float _snapTreshold = 200f;
        [SerializeField]
        protected List<RectTransform> _children;
        [SerializeField]
        private GameObject _lock;
 
        private float _itemHeight;
        private float _border;
        protected RectTransform _snapTransform;
        protected LorviVoSlotMachineItem[] _items = new LorviVoSlotMachineItem[4];
        protected ColumnState _state;
 
        protected bool _isInitialized;
        private float _startSnapPosition;
 
        private void Awake()
        {
            var rt = GetComponent<RectTransform>();
            var height = _rectHeight;
            // Example with the default height of 319.7 and an anchored y of 0: one item slot is
            // about 53.3, and the border sits near -159.9 - 53.3 = -213.1.
            _itemHeight = height / 6f;
            _border = rt.anchoredPosition.y - height / 2f;
            _border -= _itemHeight;
        }

        private void OnEnable()
        {
            // Re-enabling an initialized reel starts it spinning again, while an uninitialized one
            // waits.
            _state = _isInitialized ? ColumnState.Move : ColumnState.Wait;
        }
 
        private void Update()
        {
            HandleState();
        }
 
        public void Initialize(List<LorviVoItem> items, int targetIndex)
        {
            _lock.SetActive(false);
            // Child i shows items[i], so the list needs at least as many entries as there are
            // children; _items holds four slots.
            for (var i = 0; i < _children.Count; i++)
            {
                _items[i] = _children[i].GetComponent<LorviVoSlotMachineItem>();
                _items[i].SetItem(items[i]);
            }
            _snapTransform = _children[targetIndex];
            _state = ColumnState.Move;
            _isInitialized = true;
        }

        public void Clear()
        {
            _lock.SetActive(true);
            for (var i = 0; i < _children.Count; i++)
            {
                _items[i] = _children[i].GetComponent<LorviVoSlotMachineItem>();
                _items[i].SetItem(null);
            }
        }

        /// <summary>
        /// Only a moving reel can be stopped; calls in Wait or while already snapping are ignored.
        /// </summary>
        public void Stop()
        {
            if (_state == ColumnState.Move)
            {
                TransitionToSnap();
            }
        }
 
        private void HandleState()
        {
            switch (_state)
            {
                case ColumnState.Wait:
                    break;
                case ColumnState.Move:
                    Move(_velocity * Time.deltaTime);
                    break;
                // SlowDown lowers the velocity by _drag per second until it falls below
                // _snapTreshold, then clamps it there and starts snapping.
                case ColumnState.SlowDown:
                    _velocity -= _drag * Time.deltaTime;
                    Move(_velocity * Time.deltaTime);
                    if (_velocity < _snapTreshold)
                    {
                        _velocity = _snapTreshold;
                        TransitionToSnap();
                    }
                    break;
                case ColumnState.Snap:
                    Snap();
                    break;
            }
        }
 
        private void TransitionToSnap()
        {
			_state = ColumnState.Snap;
            // The target's y at the moment of stopping decides how Snap waits for the crossing.
            _startSnapPosition = _snapTransform.anchoredPosition.y;
		}
 
        private void Snap()
        {
            // Landing requires the target to have been above 0 and now be below it, meaning it has
            // just passed the centre moving down; Move with its own negative y shifts every child
            // up by that amount and leaves the target exactly at 0.
            if (_snapTransform.anchoredPosition.y < 0f && _startSnapPosition > 0f)
			{
				_state = ColumnState.Wait;
				Move(_snapTransform.anchoredPosition.y);
				OnSnap();
			}
			else
			{
                Move(_velocity * Time.deltaTime);
                // If the target started below 0, the start value keeps tracking it until it wraps
                // above 0, and only then can the crossing test pass.
                if (_startSnapPosition < 0f)
                {
                    _startSnapPosition = _snapTransform.anchoredPosition.y;
                }
			}
        }

        protected virtual void OnSnap()
        {
            // The lock sound plays only when a sounds component is assigned.
            if (_sounds)
            {
                _sounds.Play(LorviVoSounds.SFX.SlotMachineReelLock);
            }
        }
 
        private void Move(float value)
        {
            for (var i = 0; i < _children.Count; i++)
            {
                var position = _children[i].anchoredPosition;
                position.y -= value;
                // A child that passes below the border jumps up by four of its own heights, which
                // keeps a loop of four children continuous.
                if (position.y < _border)
                {
                    position.y += _children[i].sizeDelta.y * 4f;
                }
                _children[i].anchoredPosition = position;
                _items[i].UpdateImage();
            }
        }
    }
}
