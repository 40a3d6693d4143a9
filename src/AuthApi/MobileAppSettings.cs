using System.Collections.Generic;

namespace DorviVel.AuthApi
{
    /// <summary>
    /// The account's mobile settings: the logo as a data URL, or "401" for an unknown account, and
    /// the colours as name/value items.
    /// </summary>
    public class MobileAppSettings
    {
        public string logo { get; set; }
        public List<MobileSetting> setttings { get; set; }
    }

    public class MobileSetting
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
