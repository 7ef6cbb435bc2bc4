// Licence stand-in for the HASP dongle and network licence: it always refuses.
namespace MiraTo.Imaging
{
    public partial class JaldanixCommon
    {
        /// <summary>Returns 0 when the application type is licensed; here never.</summary>
        public static int chk_hasp(int appType, int platform)
        {
            return -1;
        }

        /// <summary>Returns 1 when the option is licensed; here never.</summary>
        public static int chk_option(int option, int platform)
        {
            return 0;
        }
    }
}
