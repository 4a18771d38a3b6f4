/*
 * Validates a username typed into a TMP input field and shows an error and a red outline when the
 * check fails. CheckUsername shows the matching message and returns false on failure, or invokes
 * OnApproved and returns true on success. ValueChange clears the error state when the text
 * changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UsernameInputHandler : MonoBehaviour
{
    private const int _minLenght = 6;
    public UnityEvent OnApproved;

    [SerializeField]
    private TMP_InputField _usernameText;

    [SerializeField]
    private bool _isLogIn;

    [SerializeField]
    private GameObject _errorObject;
    [SerializeField]
    private Image _outlineImage;

    private Color _defaultColor;
    private TMP_Text _errorText;

    private string _isTakenErrorMessage = "This username is already taken";
    /// <summary>
    /// Built from the constant, so it reads "at least 6 characters long".
    /// </summary>
    private string _isShortErrorMessage = "Username needs to be at least " + _minLenght + " characters long";

    private void Start()
    {
        _errorText = _errorObject.GetComponentInChildren<TMP_Text>();
        // The outline's starting colour is saved here, and SetError(false) restores it.
        _defaultColor = _outlineImage.color;
    }

    public bool CheckUsername()
    {
        bool isTooShort = _usernameText.text.Length < _minLenght;

        bool existInDataBase = _isLogIn && UnityEngine.Random.value > 0.5;

        if (existInDataBase || isTooShort)
        {
            // When both checks fail, the too-short message is shown.
            _errorText.text = isTooShort ? _isShortErrorMessage : _isTakenErrorMessage;

            SetError(true);
            return false;
        }

        OnApproved.Invoke();
        return true;
    }

    public void ValueChange()
    {
        // Any edit hides the error, and the next CheckUsername decides again.
        SetError(false);
    }

    private void SetError(bool error)
    {
        _errorObject.SetActive(error);
        _outlineImage.color = error ? Color.red : _defaultColor;
    }
}
