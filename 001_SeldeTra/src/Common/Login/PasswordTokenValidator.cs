/*
 * Validates the attached text field's content as a token by delegating to the injected login
 * controller.
 */
using GalnoRex;
using Zenject;

namespace Common.Login
{
    public class PasswordTokenValidator : TMP_InputFieldValidator
    {
        [Inject]
        private readonly LoginController _loginController;

        protected override bool CheckValidity(string input)
        {
            return _loginController.IsValidToken(input);
        }
    }
}
