/*
 * Renders a stored digit string, such as a PIN, with one digit view per character.
 */
using UnityEngine;

namespace Common.Login
{
    public class PasswordDigitHolder : MonoBehaviour
    {
        [SerializeField]
        private PasswordDigit[] _digits;
        [SerializeField]
        private Sprite[] _keySprites;

        public void SetPassword(string password)
        {
            for (int i = 0; i < password.Length; i++)
            {
                // Subtracting '0' turns a character into its value; for example, '7' gives 7,
                // which selects sprite index 6.
                SetDigit(i, password[i] - '0');
            }
        }

        private void SetDigit(int index, int value)
        {
            _digits[index].SetNumber(value, _keySprites[value - 1]);
        }
    }
}
