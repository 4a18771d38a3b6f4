/*
 * Validators that gate UI controls. BaseValidator mirrors its IsValid flag onto the interactable
 * state of its serialized Selectables. ConfirmValidator marks itself valid each time it is
 * enabled, and EmailValidator hands its input check to the injected LoginController.
 */
using GalnoRex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Common.Login
{
    public class BaseValidator : MonoBehaviour
    {
        [SerializeField]
        private Selectable[] _selectables;

        private bool _isValid;

        public bool IsValid
        {
            get{ return _isValid; }
            protected set
            {
                foreach (Selectable selectable in _selectables)
                {
                    // Writes interactable only when it differs from the new value, so controls
                    // already in that state are left untouched; the flag is stored after every
                    // control has been updated.
                    if(selectable.interactable != value)
                        selectable.interactable = value;
                }
                _isValid = value;
            }
        }
    }

    public class ConfirmValidator : BaseValidator
    {
        private void OnEnable()
        {
            IsValid = true;
        }
    }
    
    public class EmailValidator : TMP_InputFieldValidator
    {
        [Inject]
        private readonly LoginController _loginController; 
        
        protected override bool CheckValidity(string input)
        {
            return _loginController.IsValidEmail(input);
        }
    }
}
