/*
 * Uses a title given by the caller in place of the standard one; every other setting is inherited.
 */
using eTiling.ApplicationConfig;

namespace eTiling.ApplicationConfig
{
    class WinROOFTilingConfig : StandardTilingConfig
    {
        readonly string applicationTitle;

        public WinROOFTilingConfig(string applicationTitle)
        {
            this.applicationTitle = applicationTitle;
        }

        public override string ApplicationTitle
        {
            get { return applicationTitle; }
        }
    }
}
