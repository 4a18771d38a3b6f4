namespace GalnoRex
{
    /// <summary>
    /// A new account: username, the parent's e-mail and the 4-digit PIN.
    /// </summary>
    public class RegistrationRequest
    {
        public string Username;
        public string Email;
        public string Password;
    }
}
