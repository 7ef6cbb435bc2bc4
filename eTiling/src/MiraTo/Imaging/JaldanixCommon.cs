/*
 * Declares the P/Invoke entry points of VSImagingET.dll for allocating, converting, copying,
 * loading and saving images, DIBs, block images and several 3D and calibration file formats, and
 * adds managed helpers on top of them. Many externs hand back raw IntPtr values whose memory stays
 * native, so a caller pairs those allocations with the matching release call. The save helpers
 * wrap a caller-owned image pointer in JaldanixImageData without taking ownership and pass it to a
 * Persister class for JPEG, BMP or TIFF output. The remaining helpers are overloads that supply
 * default string buffers or an empty JaldanixRect and then reach the extern versions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Logging;


namespace MiraTo.Imaging
{
    /// <summary>
    /// VSImagingET.DLL을 C#에서 개별적으로 사용하기 위한 DLLImport class
    /// </summary>
    public partial class JaldanixCommon
	{
        #region ---------- Dependency DLLImport

        #region 구조체

        /// <summary>
        /// Sequential layout with Unicode charset matches the native struct field by field.
        /// Reordering or retyping fields breaks JaldanixGetFrnData and JaldanixSaveFrn.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct JaldanixFrnCalibration
        {
            /// <summary>
            /// Field order and size here must match the native layout exactly; Type is internal, so
            /// code outside this assembly cannot set it, but it is still marshalled with the other
            /// fields.
            /// </summary>
            internal JaldanixEquationTypes Type;
            public VsmCoefficient Coefficient;
            public JaldanixCalibrationUnit Unit;
            /// <summary>
            /// A plain bool field in a marshalled struct defaults to the 4-byte Win32 BOOL form, so
            /// it takes four bytes in the native layout, not one.
            /// </summary>
            public bool IsEnableMinus;
            /// <summary>
            /// ByValArray embeds exactly 32 bytes inline in the struct. When the struct goes to
            /// native code, the marshaller requires the managed array to match that declared
            /// length, so callers allocate new byte[32] before filling in a name.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] YAxisName;
        }
        #endregion

        #region 도형

		/// <summary>
		/// ExactSpelling makes the runtime look up this exact export name, without trying an A or W
		/// suffix, so a renamed export fails at the first call with EntryPointNotFoundException
		/// rather than at load.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFindDIBBits")]
		public static extern IntPtr JaldanixFindDIBBits(IntPtr pSrcDIBHdr);

		/// <summary>
		/// Takes a pointer, not a handle, so the caller must keep the source memory alive for as
		/// long as the returned pointer is used.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFindDIBHeader")]
		public static extern IntPtr JaldanixFindDIBHeader(IntPtr pSrcDIBFileHdr);

		/// <summary>
		/// Returns a native DIB handle that must be released with JaldanixFreeDIB. It is not freed by
		/// the garbage collector.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocDIB")]
		public static extern IntPtr JaldanixAllocDIB(Int32 nWidth, Int32 nHeight, Int32 nPixelFormat);
        /// <summary>
        /// Takes a separate type argument, unlike JaldanixAllocDIB's pixel format; the value is
        /// passed through unchanged as an Int32.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocColorDIB")]
        public static extern IntPtr JaldanixAllocColorDIB(Int32 width, Int32 height, Int32 type);

		/// <summary>
		/// The Int32 result is returned to the caller unchanged; it is not turned into an exception
		/// here.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeDIB")]
		public static extern Int32 JaldanixFreeDIB(IntPtr hDIB);

		/// <summary>
		/// The returned image must be released with JaldanixFreeImageData. SetLastError lets
		/// Marshal.GetLastWin32Error report the failure cause on a zero return.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocImageData")]
		public static extern IntPtr JaldanixAllocImageData(Int32 nWidth, Int32 nHeight, JaldanixPixelFormat format);
		/// <summary>
		/// The Ex variant adds Origin and MemMode arguments; images from either allocator are
		/// released through JaldanixFreeImageData or JaldanixFreeImageDataHeader as their kind
		/// requires.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocImageDataEx")]
		public static extern IntPtr JaldanixAllocImageDataEx(Int32 nWidth, Int32 nHeight, JaldanixPixelFormat format, Origin origin, MemMode memmode);
        /// <summary>
        /// SetLastError is set here, so Marshal.GetLastWin32Error can be read right after this
        /// call, before any other P/Invoke overwrites the value.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeImageData")]
        public static extern IntPtr JaldanixFreeImageData(IntPtr pImageData);
        /// <summary>
        /// This is a separate release path from JaldanixFreeImageData, intended for images created with
        /// a header.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeImageDataHeader")]
        public static extern IntPtr JaldanixFreeImageDataHeader(IntPtr pImageData);
        /// <summary>
        /// Converts from a DIB pointer to a new image pointer; the source DIB and the result are
        /// separate native objects, and each keeps its own release call.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixDibToImageData")]
		public static extern IntPtr JaldanixDibToImageData(IntPtr pDIB);

		/// <summary>
		/// The header returned must be released with JaldanixFreeDibHeader.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocDibHeaderFromImageData")]
		public static extern IntPtr JaldanixAllocDibHeaderFromImageData(IntPtr pImageData);
		/// <summary>
		/// Same signature as the non-Ex call; its header is released with JaldanixFreeDibHeader
		/// like the other.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocDibHeaderFromImageDataEx")]
		public static extern IntPtr JaldanixAllocDibHeaderFromImageDataEx(IntPtr pImageData);
        [DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeDibHeader")]
        public static extern IntPtr JaldanixFreeDibHeader(IntPtr pDibHeader);

		/// <summary>
		/// The data returned must be released with JaldanixFreeDibData. rangeMin and rangeMax are passed
		/// through to the native conversion as given.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocDibDataFromImageData")]
		public static extern IntPtr JaldanixAllocDibDataFromImageData(IntPtr pImageData, Int32 rangeMin, Int32 rangeMax);
		/// <summary>
		/// Paired with JaldanixAllocDibDataFromImageData; the Int32 result is handed back to the
		/// caller as is.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeDibData")]
		public static extern Int32 JaldanixFreeDibData(IntPtr pData);
		/// <summary>
		/// Unlike the Alloc variants, the name gives no release partner, so a caller should not
		/// free this pointer with JaldanixFreeDibData unless the native side documents that.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetDibData")]
		public static extern IntPtr JaldanixGetDibData(IntPtr pImageData);

		/// <summary>
		/// ref, not out, means the four Int32 values travel both ways: the caller's initial values
		/// are sent in and the native writes replace them.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetDIBProperty")]
		public static extern Int32 JaldanixGetDIBProperty(IntPtr hSrcDIB, ref Int32 nWidth, ref Int32 nHeight, ref Int32 nBitCount, ref Int32 nDIBWidthBytes);

		/// <summary>
		/// pPalette is a caller-supplied buffer pointer; the caller allocates and frees it, and it
		/// must be large enough for the DIB's palette.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetDIBPalette")]
		public static extern Int32 JaldanixGetDIBPalette(IntPtr hSrcDIB, IntPtr pPalette);

		/// <summary>
		/// Mirrors JaldanixGetDIBPalette, reading palette entries from the caller's buffer into the
		/// DIB.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSetDIBPalette")]
		public static extern Int32 JaldanixSetDIBPalette(IntPtr hSrcDIB, IntPtr pPalette);
		/// <summary>
		/// Copies between two existing DIB handles, so both must already be allocated and neither
		/// changes owner.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixCopyDibPalette")]
		public static extern Int32 JaldanixCopyDibPalette(IntPtr hSrcDIB, IntPtr hDestDIB);

		/// <summary>
		/// Both images are supplied by the caller, so the destination is allocated beforehand;
		/// nothing is allocated for the result.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixCopyImageData")]
		public static extern Int32 JaldanixCopyImageData(IntPtr pSrcImage, IntPtr pDstImage);
		/// <summary>
		/// roi is a JaldanixRect passed by value, so the native side receives a copy and cannot
		/// change the caller's rectangle.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixCopyImageDataRect")]
		public static extern Int32 JaldanixCopyImageDataRect(IntPtr pSrcImage, IntPtr pDstImage, JaldanixRect roi);
		/// <summary>
		/// PreserveSig is left out here, but for DllImport its default is true, so the Int32 result
		/// is returned the same way as for the neighbouring calls.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixCopyImageDataPalette")]
		public static extern Int32 JaldanixCopyImageDataPalette(IntPtr pSrcImage, IntPtr pDstImage);

		/// <summary>
		/// Works on the single image pointer it is given rather than returning a new one.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFlipVertical")]
		public static extern Int32 JaldanixFlipVertical(IntPtr pImage);

		/// <summary>
		/// The file path is marshalled as UTF-16 because of CharSet.Unicode. A palette pointer may
		/// come back through pPalette, and JaldanixFreePalette is the matching release.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetImageInfoTiff")]
		public static extern Int32 JaldanixGetImageInfoTiff(string strFilePath, ref Int32 width, ref Int32 height, ref JaldanixPixelFormat format, ref IntPtr pPalette, ref Int32 stride);

		/// <summary>
		/// strFilePath is marshalled as UTF-16 through CharSet.Unicode, so paths outside the ANSI
		/// code page pass through intact.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveImageDataToVim")]
		public static extern Int32 JaldanixSaveImageDataToVim(IntPtr pSrcImage, string strFilePath);

		/// <summary>
		/// Returns a new image pointer; the caller owns it and releases it like other image data.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadImageDataFromVim")]
		public static extern IntPtr JaldanixLoadImageDataFromVim(string strFilePath);

        /// <summary>
        /// Width and height are unsigned here but signed for ordinary images, which lets a block
        /// image exceed Int32 dimensions. Release it with JaldanixFreeBlockImageData.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixAllocBlockImageData")]
		public static extern IntPtr JaldanixAllocBlockImageData(UInt32 nWidth, UInt32 nHeight, Int32 nBlockWidth, Int32 nBlockHeight, JaldanixPixelFormat format, string pszFolderPath, string pszFileNamePrefix);
        /// <summary>
        /// Release partner for JaldanixAllocBlockImageData; ordinary image release calls are not
        /// used for block images.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreeBlockImageData")]
        public static extern Int32 JaldanixFreeBlockImageData(IntPtr pBlockImage);

		/// <summary>
		/// x and y are UInt32 to reach the full unsigned block-image width and height; val is a
		/// single Int32 value.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSetBlockPixelData")]
		public static extern IntPtr JaldanixSetBlockPixelData(IntPtr pBlockImageData, UInt32 x, UInt32 y, Int32 val);
		/// <summary>
		/// val is ref, so the native call writes the pixel value into the caller's variable.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetBlockPixelData")]
		public static extern IntPtr JaldanixGetBlockPixelData(IntPtr pBlockImageData, UInt32 x, UInt32 y, ref Int32 val);

		/// <summary>
		/// RGB variant of the block setter; each channel is passed as its own Int32.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSetBlockPixelDataRGB")]
		public static extern IntPtr JaldanixSetBlockPixelDataRGB(IntPtr pBlockImageData, UInt32 x, UInt32 y, Int32 r, Int32 g, Int32 b);
		/// <summary>
		/// All three channels come back through ref arguments in the caller's variables.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetBlockPixelDataRGB")]
		public static extern IntPtr JaldanixGetBlockPixelDataRGB(IntPtr pBlockImageData, UInt32 x, UInt32 y, ref Int32 r, ref Int32 g, ref Int32 b);
        
		/// <summary>
		/// row and col are signed Int32 while the pixel coordinates above are UInt32, so they
		/// address a different grid than single pixels.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetImageDataFromBlockImage")]
		public static extern IntPtr JaldanixGetImageDataFromBlockImage(IntPtr pBlockImageData, Int32 row, Int32 col);
        #endregion

        #region Lext
        /// <summary>
        /// JaldanixGetLextProperties reports an imageCount, which a caller can use to bound index
        /// before loading.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadLextImage")]
        public static extern IntPtr JaldanixLoadLextImage(string pszFileName, int index);
        /// <summary>
        /// I1 tells the marshaller the native return is a one-byte bool; without it the default
        /// 4-byte BOOL read would take in three extra bytes. imageDesc must be created with enough
        /// capacity, since the native side writes into that buffer.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetLextProperties")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool JaldanixGetLextProperties(string pszFileName, out int imageCount, out int width, out int height, StringBuilder imageDesc);
        /// <summary>
        /// The IntPtr array is marshalled as a native pointer array, and imageCount is passed apart
        /// from it, so it should not exceed pImages.Length.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveLext")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool JaldanixSaveLext(IntPtr[] pImages, int imageCount, string pszOriginalFile, string pszImageDescription, string pszFileName);
        /// <summary>
        /// Same signature and marshalling as JaldanixSaveLext, including the one-byte bool return.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveLext2")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool JaldanixSaveLext2(IntPtr[] pImages, int imageCount, string pszOriginalFile, string pszImageDescription, string pszFileName);
        #endregion

        #region TDV
        /// <summary>
        /// Takes a texture image and a height-map image together with XY and Z unit strings and
        /// three calibration doubles; the int result is returned to the caller unchanged.
        /// </summary>
        [DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveTDV")]
		public static extern int JaldanixSaveTDV(IntPtr pTextureImage, IntPtr pHeightMapImage, string UnitXY, string UnitZ, double dCalib, double dGCalib, double dOffset, string pszFilePath);

		/// <summary>
		/// clippingRect is passed by value; the managed overload further down supplies an empty
		/// JaldanixRect when a caller has no clipping rectangle.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoad3DDataVK1")]
		public static extern int JaldanixLoad3DDataVK1(string pszFilePath, IntPtr pTextureImage, IntPtr pHeightImage, out int iTextureMin, out int iTextureMax, out int iHeightMin, out int iHeightMax, out double dRealLowPos,
													  out double dCalibXY, out double dCalibZ, JaldanixRect clippingRect);

		/// <summary>
		/// The pixel format comes back as the JaldanixPixelFormat enum, so a caller can use it
		/// directly when allocating the image that JaldanixLoad3DDataVK3 fills.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGet3DDataInfoVK3")]
		public static extern int JaldanixGet3DDataInfoVK3(string pszFilePath, int iImageType, out int iImageWidth, out int iImageHeight, out JaldanixPixelFormat pixelFormat);

		/// <summary>
		/// pImageData is filled, not allocated, so the caller allocates it beforehand; the two
		/// StringBuilders receive the unit strings and need enough capacity for them.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoad3DDataVK3")]
		public static extern int JaldanixLoad3DDataVK3(string pszFilePath, int nImageType, IntPtr pImageData, out double dRawMin, out double dRawMax, out double dRealLowPos, out double dCalibXY,
													  out double dCalibZ, out int lDepth, StringBuilder strXYCalibUnit, StringBuilder strZCalibUnit, JaldanixRect clippingRect);

		/// <summary>
		/// Returns a handle for the loaded file; the file name is marshalled as UTF-16.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadBitmapHandle")]
		public static extern IntPtr JaldanixLoadBitmapHandle(string pszFileName);
		#endregion

		#region FRN
		/// <summary>
		/// gcalibration is an out struct, so the marshaller copies every field back, including
		/// YAxisName as a fresh 32-byte array; calibrationUnit must be created with enough capacity
		/// for the unit text.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetFrnData")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixGetFrnData(string pszFileName, out int iWidth, out int iHeight, out JaldanixPixelFormat pixelFormat, out double calibration, StringBuilder calibrationUnit, 
													out JaldanixFrnCalibration gcalibration);
		/// <summary>
		/// pImage is an existing image that the native call fills, so its size and format come from
		/// JaldanixGetFrnData first.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadFrn")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixLoadFrn(string pszFileName, IntPtr pImage);
		/// <summary>
		/// gcalibration is passed by value, so the native side gets a copy; YAxisName must still be
		/// exactly 32 bytes long for marshalling to succeed.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveFrn")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixSaveFrn(string pszFileName, IntPtr pImage, double dCalib, string pszCalibUnit, JaldanixFrnCalibration gcalibration);

		/// <summary>
		/// Reports only the raw image's pixel format, which a caller can use to allocate an image
		/// before JaldanixLoadFrnRawImage.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGetFrnRawImageFormat")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixGetFrnRawImageFormat(string pszFileName, out JaldanixPixelFormat pixelFormat);
		/// <summary>
		/// Fills a caller-allocated image, for example one made by JaldanixAllocImageData with the
		/// format reported by JaldanixGetFrnRawImageFormat.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadFrnRawImage")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixLoadFrnRawImage(string pszFileName, IntPtr pImage);
		/// <summary>
		/// Same argument shape as JaldanixSaveFrn, with the calibration struct also passed by
		/// value.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveFrnRawData")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool JaldanixSaveFrnRawData(string pszFileName, IntPtr pImage, double dCalib, string pszCalibUnit, JaldanixFrnCalibration gcalibration);
		#endregion

		/// <summary>
		/// Converts between two caller-supplied images; iDispMin and iDispMax are passed through as
		/// given, with no range check on this side.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, PreserveSig = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixConvertImageData8to16")]
		public static extern Int32 JaldanixConvertImageData8to16(IntPtr pSrcImage, IntPtr pDstImage, Int32 iDispMin, Int32 iDispMax);

		/// <summary>
		/// The two pixel formats come back as plain ints, not JaldanixPixelFormat, so callers cast
		/// them; the three unit StringBuilders need capacity for the native text.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixGet3DDataInfoTDV")]
		public static extern int JaldanixGet3DDataInfoTDV(string strFilePath, out int iWidth, out int iHeight, out int pixelFormatTexture, out int pixelFormatHeight, out double dZMin, out double dZax,
														 out double dRealLowPos, out double dXClb, out double dYClb, out double dZClb, StringBuilder pszXUnit, StringBuilder pszYUnit, StringBuilder pszZUnit);

		/// <summary>
		/// Unlike the VK1 and VK3 loaders, this call takes no clipping rectangle, and both target
		/// images are caller-allocated.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoad3DDataTDV")]
		public static extern int JaldanixLoad3DDataTDV(string strFilePath, IntPtr pTextureImage, IntPtr pHeightMapImage, out int iTextureMin, out int iTextureMax, out int iHeightMin, out int iHeightMax);

		/// <summary>
		/// Returns a new native pointer for the loaded bitmap; the file name is marshalled as
		/// UTF-16.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadBmpFile")]
		public static extern IntPtr JaldanixLoadBmpFile(string fileName);

		/// <summary>
		/// Takes a block image and returns a separate image pointer; the block image is still
		/// released with JaldanixFreeBlockImageData.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixBlockImageDataToImageData")]
		public static extern IntPtr JaldanixBlockImageDataToImageData(IntPtr pBlockImageData);

		/// <summary>
		/// nType is forwarded unchanged as an Int32.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixLoadBmpFileDIB")]
		public static extern IntPtr JaldanixLoadBmpFileDIB(string fileName, Int32 nType);

		/// <summary>
		/// The result is a 16-bit value, narrower than the Int32 results of most other calls here.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixSaveBmpFileDIB")]
		public static extern Int16 JaldanixSaveBmpFileDIB(IntPtr hDib, string fileName);

		/// <summary>
		/// Without a MarshalAs on the return, this bool is marshalled as the 4-byte Win32 BOOL,
		/// unlike the I1 returns above.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixUnzip")]
		public static extern bool JaldanixUnzip(string fileName, string destFolder);

		/// <summary>
		/// This bool return also uses the default 4-byte BOOL marshalling.
		/// </summary>
		[DllImport("VSImagingET.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, EntryPoint = "JaldanixFreePalette")]
		public static extern bool JaldanixFreePalette(IntPtr pPalette);
        #endregion
        
        #region ---------- Common Function

        /// <summary>
        /// VSImagingDotNET.DLL에 정의된 JaldanixSaveImageDataToJpeg 함수를 간략화
		/// Set save control information
		/// Save as jpeg
        /// </summary>
        /// <param name="pSrcImageData">        ImageData </param>
        /// <param name="saveFilePath">         저장할 Jpg Full path </param>
        /// <param name="quality">              Q 값 (0 ~ 100) 이미지의 품질을 설정 </param>
        /// <returns>   저장에 성공하면 1, 실패하면 0. </returns>
        public static int JaldanixSaveImageDataToJpeg(IntPtr pSrcImageData, String saveFilePath, int quality)
        {
            // The using sits outside the try, so an exception from the JaldanixImageData
            // constructor is not caught and reaches the caller, while one from the save is turned
            // into 0.
            using (var imageData = new JaldanixImageData(pSrcImageData, false))
            {
                try
                {
                    // A fresh persister is created on every call, so no state carries over between
                    // saves.
                    var persister = new Persister.JpegFilePersister();
                    using (var jpegFileSaveDependentData = new JpegFileSaveDependentData())
                    {
                        // quality is forwarded without a range check, so a value outside 0 to 100
                        // goes straight to the persister.
                        jpegFileSaveDependentData.Quality = quality;                                                // jpeg 품질 파라미터 입력
                        persister.Save(saveFilePath, imageData, jpegFileSaveDependentData);
                    }
                    // Reached only when Save returned without throwing; the settings object is
                    // already disposed by then.
                    return 1;
                }
                catch (Exception e)
                {
                    // Every exception from the save is logged and converted to 0, so the caller
                    // sees only the return code and must look in the trace log for the cause.
                    TraceLog.WriteExceptionInfo(e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// VSImagingDotNET.DLL에 정의된 JaldanixSaveImageDataToBmp 함수를 간략화
		/// Set save control information
		/// Save as bmp
        /// </summary>
        /// <param name="pSrcImageData">        ImageData </param>
        /// <param name="saveFilePath">         저장할 Bmp Full path </param>
        /// <returns>   저장이 성공하면 1. </returns>
        public static int JaldanixSaveImageDataToBmp(IntPtr pSrcImageData, String saveFilePath)
        {
			// Removes any existing file first, so the save always writes a fresh file instead of
			// onto an old one.
			if (System.IO.File.Exists(saveFilePath))
			{
				// There is no try block in this method, so an IOException here, for example from a
				// locked file, reaches the caller rather than returning 0.
				System.IO.File.Delete(saveFilePath);
			}

            // The wrapper does not own pSrcImageData, so the caller still frees the image after
            // this returns.
            using (var imageData = new JaldanixImageData(pSrcImageData, false))
            {
                var persister = new Persister.BitmapFilePersister();
                persister.Save(saveFilePath, imageData);
            }
            // This method has no failure return: it returns 1 whenever the save finishes, and
            // failures surface as exceptions, unlike the JPEG and TIFF helpers that return 0.
            return 1;
        }

        /// <summary>
        /// VSImagingDotNET.DLL에 정의된 JaldanixSaveImageDataToTiff 함수를 간략화
		/// Save as tiff
        /// </summary>
        /// <param name="pSrcImageData">    ImageData </param>
        /// <param name="saveFilePath">     저장할 Tiff Full path </param>
        /// <returns>   저장에 성공하면 1, 실패하면 0. </returns>
        public static int JaldanixSaveImageDataToTiff(IntPtr pSrcImageData, String saveFilePath)
        {
			// ushort.MaxValue as resUnit alone fails the check in the overload, so no resolution
			// tags are written whatever the two fractions hold.
			return JaldanixSaveImageDataToTiff(pSrcImageData, saveFilePath, new VsUFraction(), new VsUFraction(), ushort.MaxValue);
        }

		public unsafe static int JaldanixSaveImageDataToTiff(IntPtr pSrcImageData, String saveFilePath, VsUFraction xRes, VsUFraction yRes, ushort resUnit)
		{
			try
			{
				using (var fileSaveDependentData = new TiffFileDependentData())
				{
					// All three must hold before any tag is set. With denominators 1 and 1 and
					// resUnit 2 the X, Y and unit tags are written; with resUnit 65535, or with
					// either denominator 0, none are, which also keeps a zero-denominator fraction
					// out of the file.
					if (xRes.Denominator > 0 && yRes.Denominator > 0 && resUnit != ushort.MaxValue)
					{
						// X and Y are set together with the unit, so the file never gets a
						// resolution without its unit or the other way round.
						fileSaveDependentData.Exif.SetXResolution(xRes);
						fileSaveDependentData.Exif.SetYResolution(yRes);
						fileSaveDependentData.Exif.SetResolutionUnit(resUnit);
					}

					// The wrapper is created with false and does not take ownership, so disposing
					// it leaves pSrcImageData allocated. The caller still frees the image, for
					// example with JaldanixFreeImageData.
					using (var imageData = new JaldanixImageData(pSrcImageData, false))
					{
						// The persister receives the settings object while it is still inside its
						// using block, before it is disposed.
						var persister = new Persister.TiffFilePersister();
						persister.Save(saveFilePath, imageData, fileSaveDependentData);
					};
				}
				// Returned only after both using blocks have closed without an exception.
				return 1;
			}
			catch (Exception e)
			{
				// Logged and mapped to 0, the same failure handling as the JPEG helper.
				TraceLog.WriteExceptionInfo(e);
				return 0;
			}
		}

		/// <summary>
		/// Loads VK1 3D data without clipping. The empty JaldanixRect passed in place of a clipping
		/// rectangle is what the native call receives.
		/// </summary>
		public static int JaldanixLoad3DDataVK1(string pszFilePath, IntPtr pTextureImage, IntPtr pHeightImage, out int iTextureMin, out int iTextureMax, out int iHeightMin, out int iHeightMax, out double dRealLowPos, out double dCalibXY, out double dCalibZ)
		{
			// Overload resolution picks the extern because of its extra JaldanixRect parameter, so this
			// call does not recurse.
			return JaldanixLoad3DDataVK1(pszFilePath, pTextureImage, pHeightImage, out iTextureMin, out iTextureMax, out iHeightMin, out iHeightMax, out dRealLowPos, out dCalibXY, out dCalibZ, new JaldanixRect());
		}

		/// <summary>
		/// Calls the eleven-argument managed overload below, which then adds the empty JaldanixRect
		/// and reaches the extern, so a call here passes through two steps.
		/// </summary>
		public static int JaldanixLoad3DDataVK3(string pszFilePath, int nImageType, IntPtr pImageData, out double dRawMin, out double dRawMax, out double dRealLowPos, out double dCalibXY, out double dCalibZ, out int lDepth)
		{
			// Each buffer holds up to 255 characters for the native code to write a unit string
			// into; both builders are local, so the units are dropped after the call.
			StringBuilder strXYCalibUnit = new StringBuilder(255);
			StringBuilder strZCalibUnit = new StringBuilder(255);

			// Overload resolution picks the eleven-argument method because of the two extra
			// StringBuilder arguments, so this method does not call itself.
			return JaldanixLoad3DDataVK3(pszFilePath, nImageType, pImageData, out dRawMin, out dRawMax, out dRealLowPos, out dCalibXY, out dCalibZ, out lDepth, strXYCalibUnit, strZCalibUnit);
		}

		/// <summary>
		/// Same as the extern but without a clipping rectangle; an empty JaldanixRect is passed in its
		/// place.
		/// </summary>
		public static int JaldanixLoad3DDataVK3(string pszFilePath, int nImageType, IntPtr pImageData, out double dRawMin, out double dRawMax, out double dRealLowPos, out double dCalibXY, out double dCalibZ, out int lDepth, StringBuilder strXYCalibUnit, StringBuilder strZCalibUnit)
		{
			// Resolves to the extern through the trailing JaldanixRect argument, so it does not call
			// itself.
			return JaldanixLoad3DDataVK3(pszFilePath, nImageType, pImageData, out dRawMin, out dRawMax, out dRealLowPos, out dCalibXY, out dCalibZ, out lDepth, strXYCalibUnit, strZCalibUnit, new JaldanixRect());
		}
		#endregion
	}
}
