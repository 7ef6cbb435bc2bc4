namespace Win32API
{
    /// <summary>Raster operation codes of BitBlt/StretchDIBits.</summary>
    public enum RasterOperations : uint { SRCCOPY = GDI32.RasterOperation.SRCCOPY }

    /// <summary>The same codes under the name LiveDibImage uses.</summary>
    public enum ROP3 : uint { SRCCOPY = GDI32.RasterOperation.SRCCOPY }

    /// <summary>Modes of SetStretchBltMode.</summary>
    public enum StretchMode { STRETCH_DELETESCANS = GDI32.StretchBltMode.STRETCH_DELETESCANS }
}
