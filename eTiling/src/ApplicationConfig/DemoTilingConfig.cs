/*
 * Gives the demonstration build its own window title and inherits every other setting from
 * StandardTilingConfig.
 */
namespace eTiling.ApplicationConfig
{
    class DemoTilingConfig : StandardTilingConfig
    {
        public override string ApplicationTitle
        {
            get { return "e-Tiling Demonstration"; }
        }
    }
}
