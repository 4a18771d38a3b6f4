/*
 * Turns touch, mouse and editor key input into slashes across the trunk and runs each accepted
 * slash as a cut. Update samples the pointer each frame while the controller is playable, not game
 * over and not in slow motion. It passes candidate strokes to Swipe, which checks length, speed,
 * angle and the vertical trunk band. An accepted stroke starts the DoCut coroutine, which draws
 * the swipe line, triggers an attack animation, then runs the object, trunk and clearing cuts on
 * the controller in order before scoring. The _cutInProgress flag lets only one cut run at a time.
 */
using UnityEngine;
using SeldeTra.BigBroccoliBashApp;
using System.Collections;
using DG.Tweening;

public class LorviVoSwipe : MonoBehaviour {

    [SerializeField] LorviVoMinigameController _controller;
    [SerializeField, Space(15)] Camera _camera;
    [SerializeField] LineRenderer _swipeLine;

    [SerializeField] float _touchSwipeVelocityThreshold = 10.0f;
    [SerializeField] float _mouseSwipeVelocityThreshold = 30.0f;
    [SerializeField] float _minimumTouchSwipeLength = 1.0f;
    [SerializeField] SwipeRule _swipeRule;

	[SerializeField] Vector2 _trunkTopLeft;
    [SerializeField] Vector2 _trunkBotRight;

    [SerializeField] float _maxAngle;
    [SerializeField] GameObject _swipeTutorial;

    Vector2 _swipeStartPoint;
    Vector2 _swipeEndPoint;
    float _swipePrevDelta = 0;
    float _swipeStartTime;

    [SerializeField] float _cutSize = 1;
    [SerializeField] float _sliceSizeModifier = 0.8f;
    [SerializeField] float _swipeLineWidthMax = 1;
    [SerializeField] float _sliceDelay = 1f;

    float _swipeLineWidth;

    bool _mouseDrag;
    bool _cutInProgress;
    Vector2 _prevMousePosition;

    public float CutSize {
        get { return _cutSize; }
        set { _cutSize = value; }
    }

    public Vector2 FingerPosition { get; set; }
    public Vector2 FingerEndPosition { get; set; }

    void Awake() {
        CutSize = _cutSize;
        // A high render queue and the Overlay sorting layer make the swipe line draw over the
        // scene.
        _swipeLine.material.renderQueue = 9999;
        _swipeLine.sortingLayerName = "Overlay";
    }

    void Update() {
        if (!_controller.IsPlayable) {
            return;
        }
        // The width is re-applied every frame because DrawSwipeLine only tweens the
        // _swipeLineWidth field, not the renderer itself.
        _swipeLine.SetWidth(_swipeLineWidth, _swipeLineWidth);
        if (!_controller.GameOver.IsGameOver && !_controller.SlowMo.enabled) {
            // Gestures handling
            if (Input.GetKeyDown(KeyCode.Space) && Application.isEditor) {
                // Space in the editor fakes a stroke from the trunk's left edge to its right edge
                // at random heights, with velocity 100 checked against the mouse threshold.
                Vector2 start = new Vector2(_trunkTopLeft.x, Random.Range(_trunkTopLeft.y, _trunkBotRight.y));
                Vector2 end = new Vector2(_trunkBotRight.x, Random.Range(_trunkTopLeft.y, _trunkBotRight.y));
                Swipe(start, end, 100, false);
            } else if (Input.touchCount > 0) {
                // Only the first touch is tracked, and positions are converted to world space so
                // lengths compare with world-unit thresholds.
                Touch touch = Input.GetTouch(0);
                FingerPosition = _camera.ScreenToWorldPoint(touch.position);
                if (touch.phase == TouchPhase.Began) {
                    OnStartSwipe(FingerPosition);
                } else if (touch.phase == TouchPhase.Moved) {
                    _swipeEndPoint = FingerPosition;
                    FingerEndPosition = FingerPosition;
                    float touchSwipeLength = Vector2.Distance(_swipeStartPoint, _swipeEndPoint);

                    if (touchSwipeLength > _minimumTouchSwipeLength) {
                        // Velocity is in world units per second since the touch began or since the
                        // last accepted cut. For example, 2 units in 0.1 s gives 20, which is
                        // above the default threshold of 10.
                        float swipeTime = Time.time - _swipeStartTime;
                        float velocity = touchSwipeLength / swipeTime;
                        if (Swipe(_swipeStartPoint, _swipeEndPoint, velocity)) {
                            // Re-anchoring after an accepted swipe lets one continued drag trigger
                            // further cuts.
                            OnStartSwipe(FingerPosition);
                        }
                    }
                }
            } else { // Kind of a mouse-gesture test initially, but works really nicely on mobile too! :D
                FingerPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
                if (Input.GetMouseButtonDown(0)) {
                    _mouseDrag = true;
                    _swipeStartPoint = FingerPosition;
                    _prevMousePosition = Input.mousePosition;
                    _swipePrevDelta = 0;
                }

                if (Input.GetMouseButton(0) && _mouseDrag) {
                    Vector2 mousePosition = Input.mousePosition;
                    // Mouse velocity is in screen pixels per frame, averaged over this frame and
                    // the previous one: deltas of 20 and 50 give 35, which is above the default
                    // threshold of 30.
                    float delta = (mousePosition - _prevMousePosition).magnitude;
                    _prevMousePosition = mousePosition;
                    float velocity = (delta + _swipePrevDelta) / 2;
                    _swipePrevDelta = delta;
                    // A near-still pointer (under 1 pixel) drags the start point along, so a
                    // stroke is measured from where the fast motion begins.
                    if (velocity < 1) {
                        _swipeStartPoint = FingerPosition;
                    } else if (velocity > _mouseSwipeVelocityThreshold) {
                        _swipeEndPoint = FingerPosition;
                        FingerEndPosition = FingerPosition;
                        // An accepted swipe ends the drag, so another cut needs a fresh press.
                        _mouseDrag = !Swipe(_swipeStartPoint, _swipeEndPoint, velocity, false);
                    }
                } else if (!Input.GetMouseButton(0) && _mouseDrag) {
                    _mouseDrag = false;
                } 
            }
        }
    }

    public void Restart() {
        _swipeTutorial.SetActive(true);
    }

    private void OnStartSwipe(Vector3 position) {
        _swipeStartPoint = position;
        _swipeStartTime = Time.time;
    }

    private bool Swipe(Vector3 start, Vector3 end, float velocity, bool touch = true) {
        float distance = Vector3.Distance(start, end);
        // The direction is always taken left to right, so the angle stays between -90 and 90
        // degrees and is positive when the stroke rises to the right. A stroke passes only within
        // plus or minus _maxAngle.
        Vector3 direction = (start.x < end.x ? (end - start) : (start - end)).normalized;
        Vector3 horizontal = Vector3.right;
        float angle = Mathf.Atan2(Vector3.Dot(-Vector3.forward, Vector3.Cross(direction, horizontal)), Vector3.Dot(direction, horizontal)) * Mathf.Rad2Deg;

        // Under the area rule, StartsInArea checks only the start point, EndsInArea only the end
        // point, and StartsAndEndsInArea both. Mouse strokes also use the touch minimum length.
        bool swiped = (distance > _minimumTouchSwipeLength && velocity > (touch ? _touchSwipeVelocityThreshold : _mouseSwipeVelocityThreshold) && angle <= _maxAngle && angle >= -_maxAngle && (_swipeRule == SwipeRule.EndsInArea || WithinSwipeArea(start)) && (_swipeRule == SwipeRule.StartsInArea || WithinSwipeArea(end)));
        if (swiped && !_cutInProgress) {
            if (_swipeTutorial.activeSelf)
            {
                _swipeTutorial.SetActive(false);
                _controller.HasTutorial = false;
            }
            StartCoroutine(DoCut(start, end, angle));
        }
        // True is returned for any passing stroke, even while a cut is running and none is
        // started, so Update still re-anchors or ends the drag.
        return swiped;
    }

    public enum SwipeRule { StartsInArea, EndsInArea, StartsAndEndsInArea };

    IEnumerator DoCut(Vector2 start, Vector2 end, float angle) {
        _cutInProgress = true; // No concurrent cuts allowed!
        _controller.Sounds.Play(LorviVoSounds.SFX.SwordSwipe);

        // Segment intersections
        Vector2 leftIntersect = LineUtils.LineIntersectionPoint(start, end, _trunkTopLeft, new Vector2(_trunkTopLeft.x, _trunkBotRight.y));
        // The points where the stroke meets the trunk's left and right edges become the cut's ends
        // for every later step.
        Vector2 rightIntersect = LineUtils.LineIntersectionPoint(start, end, new Vector2(_trunkBotRight.x, _trunkTopLeft.y), _trunkBotRight);

        // Swipe FX
        DrawSwipeLine(leftIntersect, rightIntersect, start.x < end.x);

        // The cut size is read once, so a CutSize change during the coroutine only affects later
        // cuts. A left-to-right stroke animates ProhyasAnimator, otherwise VambreAnimator, with
        // AttackAnim 0, 1 or 2.
        float cutSize = _cutSize;
        (start.x < end.x ? _controller.ProhyasAnimator : _controller.VambreAnimator).SetInteger("AttackAnim", Random.Range(0, 3));
        (start.x < end.x ? _controller.ProhyasAnimator : _controller.VambreAnimator).SetTrigger("Attack");
        // Each step waits for the previous coroutine. Objects are cut at 0.8 of the cut size by
        // default, then the trunk is cut, then objects are cleared, and only then come the bounce
        // and score.
        yield return StartCoroutine(_controller.ObjectManager.CutObjects(leftIntersect, rightIntersect, cutSize * _sliceSizeModifier));
        yield return StartCoroutine(_controller.Trunk.CutTrunk(leftIntersect, rightIntersect, cutSize, angle, _sliceDelay));
        yield return StartCoroutine(_controller.ObjectManager.ClearObjects(leftIntersect, rightIntersect, cutSize));
        _controller.Trunk.BounceTrunk();
        _controller.Score.Add(Mathf.RoundToInt(cutSize));
        yield return new WaitForSeconds(0.1f);
        // The 0.1 s wait keeps the lock briefly after the bounce starts.
        _cutInProgress = false;
    }

    private void DrawSwipeLine(Vector2 leftIntersect, Vector2 rightIntersect, bool leftToRight) {
        Vector2 delta = (leftToRight ? (rightIntersect - leftIntersect) : (leftIntersect - rightIntersect)).normalized;
        // The line extends one world unit past each trunk edge along the stroke direction.
        Vector2 start = (leftToRight ? leftIntersect : rightIntersect) - delta;
        Vector2 end = (leftToRight ? rightIntersect : leftIntersect) + delta;
        FingerEndPosition = end;
        DOTween.Kill("SwipeLineWidth");
        // Width scales with the combo count, for example 1 × 0.8 × 3 = 2.4, and a zero combo gives
        // an invisible line. The tween waits 0.1 s plus _sliceDelay, then shrinks the width to
        // zero in 0.1 s. Killing the tween by id restarts it on each slash.
        _swipeLineWidth = _swipeLineWidthMax * _sliceSizeModifier * _controller.Combo.Count;
        DOTween.To(() => _swipeLineWidth, x => _swipeLineWidth = x, 0.0f, 0.1f).SetId("SwipeLineWidth").SetDelay(0.1f + _sliceDelay);
        _swipeLine.SetPositions(new Vector3[]{new Vector3(end.x, end.y, -5), new Vector3(start.x, start.y, -5)});
    }

    private bool WithinSwipeArea(Vector3 point) {
        // Only y is checked, and the band assumes _trunkTopLeft.y is above _trunkBotRight.y.
        return point.y <= _trunkTopLeft.y && point.y >= _trunkBotRight.y;
    }
}
