/*
 * Wheel entry that fades and shrinks with its vertical distance from the centre of the parent
 * ScrollRect. Start finds that ScrollRect and takes half its height as the reference distance.
 * Each LateUpdate measures the entry's offset from the centre and feeds the ratio through the
 * curve. It then blends the text colour, background colour and scale between their highlight and
 * lowlight values.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenNameWheelLetter : EnhancedScrollerCellView
{
    [SerializeField]
    private AnimationCurve _curve;

    [Header("Letter")]
    [SerializeField]
    private TMP_Text _letter;

    [SerializeField]
    private Color _highlightLetterColor;

    [SerializeField]
    private Color _lowlightLetterColor;

    [SerializeField]
    private float _minScale;

    [SerializeField]
    [Header("Background")]
    private Image _background;

    [SerializeField]
    private Color _highlightBGColor;

    [SerializeField]
    private Color _lowlightBGColor;

    private ScrollRect _scrollRect;

    /// <summary>
    /// Half the scroll view's height, which UpdateAppearance uses as the reference distance.
    /// </summary>
    private float _distance;

    public TMP_Text Text
    {
        get
        {
            return _letter;
        }
    }

    private void Start()
    {
        // The entry must sit under a ScrollRect. Start runs before the first LateUpdate, so
        // _scrollRect and _distance are set before they are used.
        _scrollRect = GetComponentInParent<ScrollRect>();

        _distance = _scrollRect.GetComponent<RectTransform>().rect.height * 0.5f;
        UpdateAppearance();
    }

    private void LateUpdate()
    {
        UpdateAppearance();
    }

    private void UpdateAppearance()
    {
        // The entry's position is converted into the scroll view's local space and compared with
        // the centre of its rect, giving an unsigned vertical offset.
        float y = Mathf.Abs(_scrollRect.GetComponent<RectTransform>().rect.center.y - _scrollRect.transform.InverseTransformPoint(transform.position).y);
        // Example: a view 400 high gives a reference distance of 200, so an entry 100 from the
        // centre gives d = 0.5 before the curve.
        float d = y / _distance;
        float evaluate = _curve.Evaluate(d);
        _letter.color = Color.Lerp(_highlightLetterColor, _lowlightLetterColor, evaluate);
        // A curve value of 0 keeps full size and highlight colours, and 1 gives _minScale and
        // lowlight colours.
        _letter.transform.localScale = Vector3.one * Mathf.Lerp(1f, _minScale, evaluate);
        _background.color = Color.Lerp(_highlightBGColor, _lowlightBGColor, evaluate);
    }
}
