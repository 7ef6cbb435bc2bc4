using System.Text;

namespace eTiling.Imaging
{
    /// <summary>
    /// Tells the encoding of a text file's bytes.
    /// </summary>
    internal static class TextFileEncoding
    {
        /// <summary>
        /// UTF-8 when the bytes are valid UTF-8 (with or without BOM), else the system's ANSI code page.
        /// </summary>
        public static Encoding GetCode(byte[] bytes)
        {
            try
            {
                new UTF8Encoding(false, true).GetString(bytes);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}
