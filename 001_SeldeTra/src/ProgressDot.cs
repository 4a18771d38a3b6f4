/*
 * Draws one dot of the job progress row and drives the bar leading into it. Dots before the
 * current step appear completed with a full bar, and later dots appear inactive with an empty bar.
 * The current dot's bar fills with an animation, and only afterwards does the dot switch to its
 * active sprite with a pop. Every tween is tagged with this component, so OnDestroy can kill them
 * all when the row is rebuilt.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressDot : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _numberText;

    [SerializeField]
    private Image _dotImage;

    [SerializeField]
    private Sprite _inactiveSprite;

    [SerializeField]
    private Sprite _activeSprite;

    [SerializeField]
    private Sprite _completedSprite;

    /// <summary>
    /// number is this dot's zero-based index and step is the current zero-based task. With step 1,
    /// dot 0 is completed, dot 1 animates as current and dot 2 is inactive.
    /// </summary>
    public void Init(int number, int step, Slider bar)
    {
        if (_numberText != null)
        {
            _numberText.text = (number + 1).ToString();
            // Completed dots hide their number. The current dot's label sits at y 5.9 and future
            // dots' labels sit at 2.4.
            _numberText.enabled = (step <= number);

            if (_numberText.enabled)
            {
                _numberText.rectTransform.SetPositionY(step < number ? 2.4f : 5.9f);
            }
        }

        if (step == number)
        {
            bar.value = 0;
            // The bar fills from 0 to 1 over one second after a 0.3 second delay, and only then
            // does the dot update and pop.
            bar
                .DOValue(1, 1)
                .SetDelay(0.3f)
                .SetEase(Ease.InBack)
                .SetId(this)
                .OnComplete(() => UpdateImage(number, step, true));
        }
        else
        {
            bar.value = step > number ? 1 : 0;
            UpdateImage(number, step, false);
        }
    }

    private void UpdateImage(int number, int step, bool pop)
    {
        _dotImage.sprite = step > number ? _completedSprite : (step == number ? _activeSprite : _inactiveSprite);
        // Sprites may differ in size, so the image is resized to the sprite each time.
        _dotImage.SetNativeSize();

        if (pop)
        {
            // Scale is reset first so a punch always starts from normal size.
            _dotImage.rectTransform.localScale = Vector3.one;
            _dotImage.rectTransform.DOPunchScale(new Vector3(-0.2f, 0.5f, 0), 0.3f, 10, 1).SetId(this);
        }
    }

    void OnDestroy()
    {
        DOTween.Kill(this);
    }
}
