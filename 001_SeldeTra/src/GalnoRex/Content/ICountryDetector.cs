using RSG;

namespace GalnoRex.Content
{
    public interface ICountryDetector
    {
        /// <summary>
        /// The player's two-letter country code.
        /// </summary>
        IPromise<string> DetectCountry();
    }
}
