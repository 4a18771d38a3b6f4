/*
 * Builds a PIN from keypad digits in a StringBuilder and mirrors its length on a row of digit
 * views. AddDigit, RemoveDigit, Clear and the Password setter each change the builder, activate as
 * many leading digit views as there are characters, and then raise onValueChanged. AddDigit also
 * sets the new view's number and sprite.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Common.Login
{
    public class PasswordInput : MonoBehaviour
    {
        [SerializeField]
        private PasswordDigit[] _digits;
        [SerializeField]
        private Sprite[] _keySprites;

        public UnityEvent onValueChanged;
        private StringBuilder _passwordBuilder = new StringBuilder();

        public string Password
        {
            get { return _passwordBuilder.ToString(); }

            set
            {
                _passwordBuilder.Length = 0;
                _passwordBuilder.Append(value ?? string.Empty);
                UpdateDigits();
                onValueChanged.Invoke();
            }
        }

        /// <summary>
        /// Validity requires exactly four characters, regardless of how many digit views are
        /// configured.
        /// </summary>
        public bool IsValidPassword => _passwordBuilder != null && _passwordBuilder.Length == 4;

        private void OnEnable()
        {
            UpdateDigits();
        }

        public void AddDigit(int number)
        {
            int currentLength = _passwordBuilder.Length;
            // A press beyond the number of digit views is ignored; for example, a fifth press with
            // four views does nothing.
            if (currentLength < _digits.Length)
            {
                _passwordBuilder.Append(number);
                // The sprite index is the number minus one, so keypad numbers from 1 up to the
                // sprite count are expected.
                _digits[currentLength].SetNumber(number, _keySprites[number - 1]);
                UpdateDigits();
                onValueChanged.Invoke();
            }
        }

        public void RemoveDigit()
        {
            if (_passwordBuilder.Length > 0)
            {
                _passwordBuilder = _passwordBuilder.Remove(_passwordBuilder.Length - 1, 1);
                UpdateDigits();
                onValueChanged.Invoke();
            }
        }

        public void Clear()
        {
            // Clearing an already empty PIN raises no change event.
            if (_passwordBuilder.Length > 0)
            {
                _passwordBuilder.Length = 0;
                UpdateDigits();
                onValueChanged.Invoke();
            }
        }

        private void UpdateDigits()
        {
            for (int i = 0; i < _digits.Length; i++)
            {
                _digits[i].gameObject.SetActive(i < _passwordBuilder.Length);
            }
        }
    }
}
