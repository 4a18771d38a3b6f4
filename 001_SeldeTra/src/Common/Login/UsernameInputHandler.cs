/*
 * Shows or hides an error marker for a username field and turns an outline red while the error is
 * shown. Start caches the error's text component and the outline's original colour. ValueChange
 * clears the error and restores that colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Common.Login
{
    public class UsernameInputHandler : MonoBehaviour
    {
        private const int _minLenght = 6;
        public UnityEvent OnApproved;
        [SerializeField]
        private TMP_InputField _usernameText;

        [SerializeField]
        private bool _isLogIn = false;

        [SerializeField]
        private GameObject _errorObject = null;
        [SerializeField]
        private Image _outlineImage = null;
        private Color _defaultColor;
        private TMP_Text _errorText;

        private void Start()
        {
            Debug.Log($"<color=green>is this still used?</color>");
            _errorText = _errorObject.GetComponentInChildren<TMP_Text>();
            _defaultColor = _outlineImage.color;
        }

        public void ValueChange()
        {
            SetError(false);
        }

        private void SetError(bool error)
        {
            _errorObject.SetActive(error);
            // Restoring relies on the colour cached in Start, so ValueChange must not run before
            // Start.
            _outlineImage.color = error ? Color.red : _defaultColor;
        }
    }
}
