/*
 * Styles a tab button from its page group state. While enabled, it listens to the
 * PageGroupObserver's activated and deactivated events and swaps the sprite and label colour.
 * IsLocked disables the Button and switches to the locked look. The button's height follows the
 * chosen sprite.
 */
using CalvaVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PageGroupObserver))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Button))]
public class TabButton : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private TMP_Text _labelText;

    [Header("Active"), SerializeField]
    private Sprite _activeSprite;
    [SerializeField]
    private Color _activeTextColor = Color.white;

    [Header("Inactive"), SerializeField]
    private Sprite _inactiveSprite;
    [SerializeField]
    private Color _inactiveTextColor = Color.gray;

    [Header("Locked"), SerializeField]
    private Sprite _lockedSprite;
    [SerializeField]
    private Color _lockedTextColor = Color.gray;

    [SerializeField]
    private GameObject _lockIcon;

    private PageGroupObserver _groupObserver;
    private RectTransform _rectTransform;
    private Button _button;

    /// <summary>
    /// Locked state lives in Button.interactable, so anything else that toggles interactable also
    /// changes what this reports.
    /// </summary>
    public bool IsLocked
    {
        get { return !_button.interactable; }
        set
        {
            _button.interactable = !value;
            UpdateVisuals();
        }
    }

    /// <summary>
    /// Editor default: picks up the Image on the same object when the component is added or reset.
    /// </summary>
    void Reset()
    {
        _image = GetComponent<Image>();
    }

    void Awake()
    {
        _groupObserver = GetComponent<PageGroupObserver>();
        _rectTransform = GetComponent<RectTransform>();
        _button = GetComponent<Button>();
    }

    void OnEnable()
    {
        // Awake runs before the first OnEnable, so the observer is set here. OnDisable removes the
        // listeners so a disabled tab stops reacting.
        if (_groupObserver != null)
        {
            _groupObserver.ActivatedEvent.AddListener(SetActive);
        }
        if (_groupObserver != null)
        {
            _groupObserver.DeactivatedEvent.AddListener(SetInactive);
        }
    }

    void OnDisable()
    {
        if (_groupObserver != null)
        {
            _groupObserver.ActivatedEvent.RemoveListener(SetActive);
        }
        if (_groupObserver != null)
        {
            _groupObserver.DeactivatedEvent.RemoveListener(SetInactive);
        }
    }

    public void SetActive()
    {
        SetVisuals(_activeSprite, _activeTextColor);
    }

    public void SetInactive()
    {
        SetVisuals(_inactiveSprite, _inactiveTextColor);
    }

    private void UpdateVisuals()
    {
        // While locked, SetVisuals replaces the passed sprite and colour with the locked ones, so
        // either branch gives the locked look.
        if (IsLocked)
        {
            SetActive();
        }
        else
        {
            SetInactive();
        }
    }

    private void SetVisuals(Sprite sprite, Color textColor)
    {
        if (_lockIcon != null)
        {
            _lockIcon.SetActive(IsLocked);
        }

        _image.sprite = IsLocked ? _lockedSprite : sprite;
        _labelText.color = IsLocked ? _lockedTextColor : textColor;
        SetButtonHeight(_image.sprite);
    }

    private void SetButtonHeight(Sprite sprite)
    {
        var size = _rectTransform.sizeDelta;
        // Height comes from the sprite's rect, so a 120-pixel-tall sprite sets sizeDelta.y to 120;
        // width is kept.
        size.y = sprite.rect.height;
        _rectTransform.sizeDelta = size;
    }
}
