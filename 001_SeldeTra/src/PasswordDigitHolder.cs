/*
 * Fills a fixed row of PasswordDigit slots; a value n uses sprite n-1, so 3 shows _keySprites[2].
 */
using UnityEngine;

public class PasswordDigitHolder : MonoBehaviour
{
    [SerializeField] PasswordDigit[] _digits = null;
    [SerializeField] Sprite[] _keySprites = null;

    public void SetDigit(int index, int value)
    {
        _digits[index].SetNumber(value, _keySprites[value - 1]);
    }
}
