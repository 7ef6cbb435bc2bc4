namespace eTiling
{
    /// <summary>
    /// Selects whether the window scale is chosen automatically or taken from the size settings
    /// panel.
    /// </summary>
    public enum ApplicationScaleMode
    {
        /// <summary>
        /// Window Scale을 Auto로 Setting한다
        /// </summary>
        Auto,

        /// <summary>
        /// Size Setting Panel Size에 의거하여 Window Scale을 Setting한다.
        /// </summary>
        Manual
    }
}
