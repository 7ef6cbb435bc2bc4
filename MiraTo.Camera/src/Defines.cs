namespace MiraTo.Camera
{
    /// <summary>
    /// Names shared by the camera declarations.
    /// </summary>
    internal static class Defines
    {
        /// <summary>The camera host module (stubs/VsCamera on Linux).</summary>
        public const string Module = "VsCamera.dll";
    }
}
