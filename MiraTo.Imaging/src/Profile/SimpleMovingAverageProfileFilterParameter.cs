/*
	単純移動平均プロファイルフィルタパラメータクラス
*/
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// 単純移動平均プロファイルフィルタのパラメータクラスです。
	/// </summary>
	public class SimpleMovingAverageProfileFilterParameter: IProfileFilterParameter
	{
		/// <summary>
		/// Pack=1 sequential layout must match the native moving-average parameter record.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixFilterProfileSimpleMovingAverageParameter
		{
			/// <summary>
			/// Unsigned window length.
			/// </summary>
			public uint	Section;
			public JaldanixFilterProfileSimpleMovingAverageTypes Type;
		}
		

		/// <summary>
		/// Passed to native code directly, so every property reads or writes this struct.
		/// </summary>
		internal JaldanixFilterProfileSimpleMovingAverageParameter parameter;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public SimpleMovingAverageProfileFilterParameter() {
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="section">区間</param>
		/// <param name="type">タイプ</param>
		public SimpleMovingAverageProfileFilterParameter(uint section,JaldanixFilterProfileSimpleMovingAverageTypes type) {
			// Goes through the property setters, which write straight into the struct.
			Section=section;
			Type=type;
		}
		/// <summary>
		/// 処理区間を設定／取得します。
		/// </summary>
		public uint Section
		{
			get
			{
				// Reads from the struct; the parameterless constructor leaves it at zero.
				return parameter.Section;
			}
			set
			{
				parameter.Section=value;
			}
		}
		/// <summary>
		/// フィルタタイプを設定／取得します。
		/// </summary>
		public JaldanixFilterProfileSimpleMovingAverageTypes Type
		{
			get
			{
				// Reads from the struct; it is zero unless set.
				return parameter.Type;
			}
			set
			{
				// Stored without validation.
				parameter.Type=value;
			}
		}
	}
}
