namespace eTiling
{
    /// <summary>
    /// Window messages that the panes of this namespace handle.
    /// </summary>
    internal static class Win32
    {
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
    }
}
