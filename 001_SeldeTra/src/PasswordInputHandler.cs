/*
 * Builds a PIN from keypad presses: AddDigit and RemoveDigit edit a StringBuilder, show one
 * PasswordDigit per entered character and raise onValueChanged so listeners can re-check
 * IsValidPassword. The password counts as valid only at exactly four characters, and disabling the
 * component clears it. Each accepted edit also removes the error styling and shows the instruction
 * again.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public class PasswordInputHandler : MonoBehaviour
{
    public UnityEvent onValueChanged;
    
    [SerializeField] PasswordDigit[] _digits = null;
    
    [SerializeField] Sprite[] _keySprites = null;

    [SerializeField] private GameObject _instruction = null;

    [SerializeField] private GameObject _error = null;
    
    StringBuilder _passwordBuilder;
    
    public string Password => _passwordBuilder.ToString();

    /// <summary>
    /// The null check covers reads before Awake has created the builder.
    /// </summary>
    public bool IsValidPassword => _passwordBuilder != null && _passwordBuilder.Length == 4;
    
    void Awake()
    {
        _passwordBuilder = new StringBuilder();
    }

    void OnEnable()
    {
        SetDigitsActive();
        SetErrorMessageVisible(false);
    }

    void OnDisable()
    {
        Clear();
    }

    public void AddDigit(int number)
    {
        var nextIndex = _passwordBuilder.Length;
        // Entry stops once every digit slot is filled; further presses are ignored and raise no
        // event.
        if (nextIndex < _digits.Length)
        {
            _passwordBuilder.Append(number);
            _digits[nextIndex].SetNumber(number, _keySprites[number - 1]);
            
            SetDigitsActive();

            if (nextIndex != _passwordBuilder.Length)
            {
                SetErrorMessageVisible(false);
            }
            onValueChanged.Invoke();
        }
    }
    
    public void RemoveDigit()
    {
        if (_passwordBuilder.Length > 0)
        {
            _passwordBuilder = _passwordBuilder.Remove(_passwordBuilder.Length - 1, 1);
            SetDigitsActive();
            SetErrorMessageVisible(false);
            onValueChanged.Invoke();
        }
    }

    void Clear()
    {
        if (_passwordBuilder.Length > 0)
        {
            _passwordBuilder.Length = 0;
            SetDigitsActive();
            SetErrorMessageVisible(false);
            onValueChanged.Invoke();
        }
    }

    void SetDigitsActive()
    {
        for (int i = 0; i < _digits.Length; i++)
        {
            // Slot i is visible only while i is below the length: with two characters entered,
            // slots 0 and 1 show.
            _digits[i].gameObject.SetActive(i < _passwordBuilder.Length);
        }
    }

    void SetErrorMessageVisible(bool visible)
    {
        foreach (var digit in _digits)
        {
            digit.SetError(visible);
        }

        // The instruction and error objects are optional; null references are skipped.
        if (_instruction != null)
        {
            _instruction.SetActive(!visible);
        }

        if (_error != null)
        {
            _error.SetActive(visible);
        }
    }
}
