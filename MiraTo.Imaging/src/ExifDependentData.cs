/*
	Exif format file dependent data.
*/
using System;
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging
{
	/// <summary>
	/// Exif 依存情報を表すクラスです。
	/// </summary>
	public partial class ExifDependentData : IFormatDependentData, IDisposable
	{
		/// <summary>
		/// Pack=1 with sequential layout keeps the struct byte-compatible with the native Exif
		/// record; the three fields are IntPtr, so the struct holds pointers to native storage
		/// rather than the resolution values themselves.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixExifDependentData
		{
			public IntPtr XResolution;
			public IntPtr YResolution;
			public IntPtr ResolutionUnit;
		};
		
		/// <summary>
		/// Starts null and is set by one of the constructors; the struct it points to is passed by
		/// ref to the native getters, setters and release call.
		/// </summary>
		internal unsafe JaldanixExifDependentData* pData=null;
		
		//--------//////            DLL          ///////----------
		[DllImport("VSImaging.dll")]
		internal static extern void JaldanixReleaseExifDependentData(ref JaldanixExifDependentData pDependentData);

		/// <summary>
		/// Each getter returns a bool from the native call and fills value through ref, while each
		/// setter returns nothing.
		/// </summary>
		[DllImport("VSImaging.dll")]
		internal static extern bool JaldanixGetExifDependentDataXResolution(
			ref JaldanixExifDependentData pDependentData,
			ref VsUFraction value
			);

		[DllImport("VSImaging.dll")]
		internal static extern void JaldanixSetExifDependentDataXResolution(
			ref JaldanixExifDependentData pDependentData,
			ref VsUFraction value
			);
		
		[DllImport("VSImaging.dll")]
		internal static extern bool JaldanixGetExifDependentDataYResolution(
			ref JaldanixExifDependentData pDependentData,
			ref VsUFraction value
			);

		[DllImport("VSImaging.dll")]
		internal static extern void JaldanixSetExifDependentDataYResolution(
			ref JaldanixExifDependentData pDependentData,
			ref VsUFraction value
			);

		[DllImport("VSImaging.dll")]
		internal static extern bool JaldanixGetExifDependentDataResolutionUnit(
			ref JaldanixExifDependentData pDependentData,
			ref ushort value
			);

		/// <summary>
		/// Unlike its getter, this setter takes the unit by value, not by ref.
		/// </summary>
		[DllImport("VSImaging.dll")]
		internal static extern void JaldanixSetExifDependentDataResolutionUnit(
			ref JaldanixExifDependentData pDependentData,
			ushort value
			);
		//--------////////////////////////////////////----------

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe ExifDependentData()
		{
			// The block is allocated outside the managed heap, so the pointer stays valid without
			// pinning.
			pData=(JaldanixExifDependentData*)Marshal.AllocHGlobal(sizeof(JaldanixExifDependentData));
			// Zeroing sets all three pointers to IntPtr.Zero, so a new instance starts with no
			// native Exif buffers.
			Kernel32.ZeroMemory( (IntPtr)pData, (uint)sizeof(JaldanixExifDependentData) );
		}
		/// <summary>
		/// Wraps an existing native block instead of allocating one.
		/// </summary>
		internal unsafe ExifDependentData(JaldanixExifDependentData*p){
			pData=p;
			// The pointer-wrapping constructor is the only one that clears this flag.
			isNecessaryToDispose=false;
		}
		internal unsafe ExifDependentData(JaldanixExifDependentData p){
			pData=(JaldanixExifDependentData*)Marshal.AllocHGlobal(sizeof(JaldanixExifDependentData));
			Kernel32.ZeroMemory( (IntPtr)pData, (uint)sizeof(JaldanixExifDependentData) );
			
			// The bytes of p are copied into the new block, so the copy holds the same pointer
			// values as p and refers to the same native buffers.
			Kernel32.CopyMemory( (IntPtr)pData, (IntPtr)(&p), (uint)sizeof(JaldanixExifDependentData) );
		}

		/// <summary>
		/// Defaults to true for both allocating constructors.
		/// </summary>
		bool isNecessaryToDispose=true;
	}

}
