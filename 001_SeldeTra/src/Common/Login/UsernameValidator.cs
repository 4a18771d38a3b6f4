/*
 * Validates the attached text field's content as a username by delegating to the injected login
 * controller.
 */
using GalnoRex;
using Zenject;

namespace Common.Login
{
    public class UsernameValidator : TMP_InputFieldValidator
    {
        [Inject]
        private readonly LoginController _loginController;

        protected override bool CheckValidity(string input)
        {
            return _loginController.IsValidUserName(input);
        }
    }
}
