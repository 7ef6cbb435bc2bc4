/*
 * Wraps a JaldanixFrnDrawingTextProperty structure that holds all text settings, and exposes them
 * as .NET-friendly properties. The font name is kept as UTF-16 bytes in a fixed-size byte buffer
 * that is zeroed before each write. The colour is stored as a COLORREF, so only red, green and
 * blue are kept. Bold, Italic, UnderLine and Edge each map to one bit of the Modifier value
 * through BitUtil. The parameterless constructor writes defaults through these same setters, and
 * the copy constructor and Copy move values one property at a time.
 */
using System;
using System.Drawing;

namespace MiraTo.D2Figure
{
    /// <summary>
    /// 文字描画まわりのパラメータ
    /// </summary>
    public class TextDrawingProperty
    {
        /// <summary>
        /// The only state in this class; every property reads or writes this structure directly.
        /// </summary>
        private JaldanixFileIOFrn.JaldanixFrnDrawingTextProperty property;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextDrawingProperty()
        {
            // Defaults are written through the setters, so the font-name buffer is set up by
            // AllocFontName before the first use.
            this.FontName = "MS UI Gothic";
            this.FontSize = 14;
            this.Color = Color.Black;
            this.Bold = false;
            this.Italic = false;
            this.UnderLine = false;
            this.Edge = false;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value"></param>
        public TextDrawingProperty(TextDrawingProperty value)
        {
            // Copy goes through the setters, so the FontName setter sets up this instance's
            // font-name buffer before writing.
            this.Copy(value);
        }


        /// <summary>
        /// フォント名を設定または取得する
        /// </summary>
        public string FontName
        {
            // Decodes the stored UTF-16 bytes back into a string.
            get { return ByteUtil.UnicodeBytesToString(property.FontName); }
            set
            {
                // Called before the buffer's length is read and before it is written.
                this.property.AllocFontName();
                // UTF-16 uses two bytes per character, so "MS UI Gothic" (12 characters) needs 24
                // bytes.
                byte[] unicode = System.Text.Encoding.Unicode.GetBytes(value);
                int getLength = unicode.Length;
                // A name longer than the buffer is cut to the buffer length minus 2. Because the
                // buffer was zeroed first, the final two bytes stay zero. Example: a 64-byte
                // buffer and an 80-byte name copy 62 bytes.
                if (this.property.FontName.Length < getLength)
                    getLength = this.property.FontName.Length - 2;
                // Zeroing first means a shorter new name leaves no bytes from the previous one
                // behind.
                System.Array.Clear(this.property.FontName, 0, this.property.FontName.Length);
                System.Array.Copy(unicode, this.property.FontName, getLength);
            }
        }
        /// <summary>
        /// フォントサイズを設定または取得する
        /// </summary>
        public int FontSize
        {
            get { return this.property.FontSize; }
            set { this.property.FontSize = value; }
        }
        /// <summary>
        /// フォントの色を設定または取得する
        /// </summary>
        public Color Color
        {
            // Alpha is not stored, so the colour read back is always fully opaque.
            get { return Color.FromArgb(this.property.Color.Red, this.property.Color.Green, this.property.Color.Blue); }
            set
            {
                // Only R, G and B are copied; the alpha of the assigned Color is dropped.
                MiraTo.Win32.Gdi32.COLORREF col;
                col = new MiraTo.Win32.Gdi32.COLORREF();
                col.Red = value.R;
                col.Green = value.G;
                col.Blue = value.B;
                this.property.Color = col;
            }
        }
        /// <summary>
        /// フォントを太字にするかどうかを設定または取得する
        /// </summary>
        public bool Bold
        {
            // Each style flag is one bit of Modifier, selected by its
            // JaldanixFrnDataDrawingModifierFlags value.
            get { return BitUtil.GetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Bold); }
            set { BitUtil.SetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Bold, value); }
        }
        /// <summary>
        /// フォントを斜体にするかどうかを設定または取得する
        /// </summary>
        public bool Italic
        {
            get { return BitUtil.GetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Italic); }
            set { BitUtil.SetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Italic, value); }
        }
        /// <summary>
        /// フォントの下線を引くかどうかを設定または取得する
        /// </summary>
        public bool UnderLine
        {
            get { return BitUtil.GetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Underline); }
            set { BitUtil.SetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Underline, value); }
        }
        /// <summary>
        /// フォントを縁取り表示するかどうかを設定または取得する
        /// </summary>
        public bool Edge
        {
            get { return BitUtil.GetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Edge); }
            set { BitUtil.SetBitValue(this.property.Modifier, (uint)JaldanixFrnDataDrawingModifierFlags.Edge, value); }
        }
        /// <summary>
        /// JaldanixFrnDrawingTextPropertyを設定または取得する
        /// </summary>
        public JaldanixFileIOFrn.JaldanixFrnDrawingTextProperty Property
        {
            get { return this.property; }
            // Assigning replaces the font name, size, colour and modifier bits all at once.
            set { this.property = value; }
        }


        /// <summary>
        /// 設定値をコピーする
        /// </summary>
        /// <param name="value"></param>
        public void Copy(TextDrawingProperty value)
        {
            // Goes property by property, so the font name is re-encoded by this instance's setter,
            // and the colour's alpha is not carried over.
            this.FontName = value.FontName;
            this.FontSize = value.FontSize;
            this.Color = value.Color;
            this.Bold = value.Bold;
            this.Italic = value.Italic;
            this.UnderLine = value.UnderLine;
            this.Edge = value.Edge;
        }
    }
}
