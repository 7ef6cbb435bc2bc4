using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// FRN 形式ファイルの読み込み時の依存情報です。ネイティブが読み込んだ値を受け取ります。
	/// </summary>
	public class FrnDependentData : IFormatDependentData
	{
		/// <summary>
		/// 先頭は FrnOldFileDependentData.JaldanixFrnOldDependentData と同じで、グレーキャリブレーションと Y 軸名が続きます。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
		internal struct JaldanixFrnDependentData
		{
			public double CalibrationValue;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FrnOldFileDependentData.FRN_UNIT_STRING_SIZE)]
			public string CalibrationUnitString;
			public VsRange DispRange;
			public JaldanixCalibration GCalibration;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] YAxisName;
		}

		internal JaldanixFrnDependentData fdd = new JaldanixFrnDependentData();
	}
}
