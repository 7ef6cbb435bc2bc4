/*
 * Connects through the CiMic driver's simulator instead of a device; availability uses the same
 * DLL check.
 */
namespace eTiling.Microscope
{
    internal class CiMicSimulator : CiMic
    {
        public CiMicSimulator()
            : base(true)
        {
        }

        public static new bool Enabled
        {
            get { return CiMic.Enabled; }
        }
    }
}
