/*
 * Gives the shareware build its own window title and inherits every other setting from
 * StandardTilingConfig.
 */
namespace eTiling.ApplicationConfig
{
    class SharewareTilingConfig : StandardTilingConfig
    {
        public override string ApplicationTitle
        {
            get { return "e-Tiling Shareware"; }
        }
    }
}
