/*
 * Drives a CollapsingHeader from a ScrollRect's vertical scrolling. On each value change it
 * measures how far the content has moved since a stored stick position and passes that offset to
 * the header. The stick position is reset whenever the scroll direction flips, and is shifted by
 * the header's current delta at that moment. Awake caches the ScrollRect before OnEnable adds the
 * listener, and OnDisable removes it.
 */
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class CollapseDriver : MonoBehaviour
{
    private ScrollRect _scrollRect;

    [SerializeField] private CollapsingHeader _header;

    private Vector2 _scrollRectStickPosition;
    private int _currentScrollDirection;
    private bool _stickTo_scrollRect;
    
    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }
    private void Start()
    {
        _scrollRectStickPosition = _scrollRect.content.anchoredPosition;
    }

	private void OnEnable()
    {
		_scrollRect.onValueChanged.AddListener(HandleScroll);
	}

    private void OnDisable() 
    {
        _scrollRect.onValueChanged.RemoveListener(HandleScroll);
    }

    private void HandleScroll(Vector2 normalizedPosition)
    {
        // allow bouncing at the ends of the list
        if (_scrollRect.verticalNormalizedPosition <= 0 || _scrollRect.verticalNormalizedPosition >= 1) return;

        var nextVelocityY = _scrollRect.velocity.y;
        // Reduces the velocity to -1, 0 or 1; for example, a y velocity of -35.2 gives -1.
        var scrollDirection = (int)(nextVelocityY == 0 ? 0 : Mathf.Sign(nextVelocityY));
        
        if (scrollDirection != _currentScrollDirection)
        {
            // A stop (direction 0) records the new direction but keeps the old stick position.
            if (scrollDirection != 0)
                _scrollRectStickPosition = _scrollRect.content.anchoredPosition - new Vector2(0, _header.CurrentDelta);

            _currentScrollDirection = scrollDirection;
        }

        var deltaPosition = _scrollRect.content.anchoredPosition - _scrollRectStickPosition;
        
        // Skips movement below 0.0001 units, so the header is not called for negligible changes.
        if (Mathf.Abs(deltaPosition.y) < 0.0001f) return;

        _header.Scroll(deltaPosition);
    }
}
