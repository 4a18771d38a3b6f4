namespace GalnoRex
{
    /// <summary>
    /// A returning player's sign-in: username and 4-digit PIN.
    /// </summary>
    public class LoginRequest
    {
        public string Username;
        public string Pin;
    }
}
