/*
 * Store-level settings read through C.BaseInfo; AdsCreator switches on StoreName to pick the ads
 * implementation.
 */
using lanraro.scripts.logic;

namespace lanraro.scripts.platform
{
    public struct BaseInfo
    {
        public string XmlUrl { get; set; }
        public string XmlImg1 { get; set; }
        public string XmlImg2 { get; set; }
        public string XmlFeatImg { get; set; }
        public StoreName StoreName { get; set; }
        public string[] WalkthroughLinks { get; set; }
    }
}
