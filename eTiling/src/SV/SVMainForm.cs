namespace eTiling.SV
{
    /// <summary>
    /// Main form of the SV edition; it differs from the standard one only in the forms its
    /// factory makes.
    /// </summary>
    class SVMainForm : FormMain
    {
    }
}
