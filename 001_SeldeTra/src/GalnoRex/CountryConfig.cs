namespace GalnoRex
{
    /// <summary>
    /// The server's settings for one country: the audio recognizer's access and the country's
    /// parental-permission rule and legal pages.
    /// </summary>
    public class CountryConfig
    {
        public string host;
        public string access_key;
        public string access_secret;
        public bool RequiresParentalPermission;
        public string PrivacyUrl;
        public string TermsOfUseUrl;
    }
}
