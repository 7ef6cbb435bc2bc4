// Enums and small structs of the maker's imaging engine shared by the libraries (namespace
// MiraTo.Imaging). Numbers marked "native" cross into the native engines.
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>画素のチャンネル (native)。単一チャンネル画像は 0。Unknown は全チャンネル。</summary>
	public enum JaldanixChannel
	{
		Unknown = -1,
		/// <summary>
		/// Chanel0, Gray, Index and Blue all equal 0, so a switch cannot have separate cases for
		/// them, and ToString on 0 picks one of these names.
		/// </summary>
		Chanel0 = 0,
		Gray = Chanel0,
		Index = Chanel0,
		Blue = 0,
		/// <summary>
		/// Green 1 and Red 2 follow the Blue, Green, Red byte order, with Blue as channel 0.
		/// </summary>
		Green = 1,
		Red = 2
	}

	/// <summary>連結の種類 (native)。</summary>
	public enum JaldanixConnection
	{
		Four = 4,
		Eight = 8,
		/// <summary>
		/// All these aliases equal 8; the value is the neighbour count, so a cast to int gives 4 or
		/// 8.
		/// </summary>
		Connec8 = Eight,
		connection8 = Eight,
		EightConnection = Eight,
		Jaldanix8Connect = Eight
	}

	/// <summary>画像の原点 (native、MiraTo.Imaging.Origin と同じ番号)。</summary>
	public enum JaldanixOrigin
	{
		UpperLeft = 0,
		LowerLeft = 1,
		/// <summary>
		/// BottomLeft equals LowerLeft (1), so checks against either name match the same images.
		/// </summary>
		BottomLeft = LowerLeft
	}

	/// <summary>方程式の種類 (native、ファイルにも数値で保存される)。</summary>
	public enum JaldanixEquationTypes
	{
		/// <summary>１次方程式 A + B·x</summary>
		JaldanixEquationTypeLinearFunction,
		/// <summary>２次方程式</summary>
		JaldanixEquationTypeQuadraticFunction,
		/// <summary>３次方程式</summary>
		JaldanixEquationTypeCubicFunction,
		/// <summary>４次方程式</summary>
		JaldanixEquationTypeBiquadraticFunction,
		/// <summary>べき乗を使った方程式</summary>
		JaldanixEquationTypePowerFunction,
		/// <summary>
		/// The values are implicit: Linear 0 to Power 4, then Exponent 5 and Log 6. Because files
		/// store these numbers, inserting or reordering members would change how saved files are
		/// read.
		/// </summary>
		JaldanixEquationTypeExponentFunction,
		JaldanixEquationTypeLogFunction,
		/// <summary>
		/// These aliases all equal 0 and add no new value.
		/// </summary>
		Linear = JaldanixEquationTypeLinearFunction,
		JaldanixStandard = JaldanixEquationTypeLinearFunction,
		VisEquationTypesBasicArithmetic = JaldanixEquationTypeLinearFunction
	}

	/// <summary>係数定義構造体です。</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct VsmCoefficient {
		/// <summary>係数ｎ。</summary>
		public double A;

		/// <summary>係数ｎ－１。</summary>
		public double B;

		/// <summary>係数ｎ－２。</summary>
		public double C;

		/// <summary>係数ｎ－３。</summary>
		public double D;

		/// <summary>係数ｎ－４。</summary>
		public double E;
	}

	/// <summary>画素の色。グレー・インデックス画像は 3 つとも同じ値。</summary>
	public struct JaldanixColor { public double Blue, Green, Red; }

	/// <summary>画像処理ライブラリの例外です。</summary>
	public class JaldanixException : Exception
	{
		/// <summary>
		/// Members are numbered implicitly from 0; the exception message uses only their names.
		/// </summary>
		public enum Errors
		{
			Unknown, OperationFailer, IncongruentObjectType, ArgumentError, InvalidArgument, InvalidParameter,
			IllegalParameter, IllegalState, NullParameter, NotEqualArrayLength, NotEqualImageSize, InternalFailed,
			DifferentFromExpectedImageFormat, ProfileFilterExecutionError, JALDANIX_E_INVALIDPARAM,
			JALDANIX_E_INVALIDPOINTER, JALDANIX_E_FAILCALCULATE, JALDANIX_E_UNEXPECTED, VSIERR_INVALID_DIMENSIONS,
			VSIERR_OTHER_APPLICATION_EXECUTE, VSIERR_INVALID_PARAMTER, VsErrParticle, VsErrUnsupportedBits,
			IDS_E_FAIL, IDS_E_E_IMAGE_FROMAT_INVALID
		}

		/// <summary>
		/// The message is the enum name alone, for example "IDS_E_FAIL".
		/// </summary>
		public JaldanixException(Errors error) : base(error.ToString()) { }

		/// <summary>
		/// The message becomes "name: text", for example "InvalidParameter: text".
		/// </summary>
		public JaldanixException(Errors error, string message) : base(error + ": " + message) { }
	}
}
