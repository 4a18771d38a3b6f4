/*
 * Accepts a code only when its length equals the serialized length, 10 by default; for example, 9
 * characters fail.
 */
using Common.Login;
using UnityEngine;

public class ValidationCodeValidator : TMP_InputFieldValidator
{
    [SerializeField]
    private int length = 10;
    protected override bool CheckValidity(string input)
    {
        Debug.Log(input.Length == length);
        return input.Length == length;
    }
}
