using System.Collections.Generic;

namespace GalnoRex
{
    /// <summary>
    /// The server's app configuration: the lowest app version it accepts, where uploads and videos
    /// live, and the languages the app offers.
    /// </summary>
    public class BackendConfig
    {
        public int AppVersion;
        public UrlConfig Urls = new UrlConfig();
        public List<LanguageOptionVO> AppLanguages = new List<LanguageOptionVO>();

        public class UrlConfig
        {
            public string base_url_uploads;
            public string base_url_video;
        }
    }

    public class LanguageOptionVO
    {
        public string code;
        public string name;
    }
}
