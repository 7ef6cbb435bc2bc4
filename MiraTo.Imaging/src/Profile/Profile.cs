/*
 * Represents a one-dimensional series of doubles in native memory, described by a JaldanixProfile
 * struct held by value in the profile field. Constructors build the struct in a zeroed unmanaged
 * scratch block, let native code fill it, copy it into the field and free the scratch block, while
 * the data buffer stays reachable through Data. Measurement methods and Reverse hand native code a
 * fresh unmanaged copy of the struct. OffsetAverage, Copy and Dispose pin the field itself so
 * native changes land in it. Dispose frees the data only when Length is positive and Data is
 * non-null.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Win32;
using MiraTo.Imaging;

namespace MiraTo.Imaging.Profile
{
	public class Profile : IDisposable, ICloneable
	{
		/// <summary>
		/// Sequential layout with Pack = 1 must match the native profile struct, because pointers
		/// to it go directly to native code.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixProfile
		{
			public IntPtr Data;
			public int Length;
			public JaldanixSimpleCalibration Calibration;
			public double Min;
			public double Max;
			public int MinIndex;
			public int MaxIndex;
		}

		internal JaldanixProfile profile;

		/// <summary>
		/// Yields an empty profile with Length 0 and a null Data pointer, so Dispose does nothing.
		/// The calibration is then set to coefficient 1.0 in Um.
		/// </summary>
		public Profile()
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Kernel32.ZeroMemory((void*)p, (uint)sizeof(JaldanixProfile));
				// This copies the struct by value into the field. The scratch block can be freed
				// right away because Data points to the native buffer, not into the scratch block.
				profile = *p;
				Marshal.FreeHGlobal((IntPtr)p);
			}
			profile.Calibration.Coefficient = 1.0f;
			profile.Calibration.Unit = JaldanixCalibrationUnit.Um;
		}

		/// <summary>
		/// Uses a coefficient of 1.0 in Pixel units.
		/// </summary>
		public Profile(double[] data) : this(data, 1.0f, JaldanixCalibrationUnit.Pixel)
		{
		}

		public Profile(double[] data, double clb, JaldanixCalibrationUnit unit)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Kernel32.ZeroMemory((void*)p, (uint)sizeof(JaldanixProfile));
				JaldanixProfile* pp = p;
				// The calibration lives on the stack and is passed by address for native code to
				// store in the profile.
				JaldanixSimpleCalibration clbl;
				clbl.Coefficient = clb;
				clbl.Unit = unit;
				// Native code fills the struct from the array's contents and length.
				JaldanixSetProfile(pp, data, data.Length, &clbl);
				profile = *p;
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}
		public Profile(JaldanixSection section, double xClb, double yClb, JaldanixCalibrationUnit unit, double[] gClbTable)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Kernel32.ZeroMemory((void*)p, (uint)sizeof(JaldanixProfile));
				JaldanixProfile* pp = p;
				// The section's inner native struct is passed by reference; the X and Y
				// calibrations and the table go through as given.
				JaldanixSetProfileFromSection(pp, ref section.section, xClb, yClb, unit, gClbTable);
				profile = *p;
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}

		public Profile(int[] section, double clb, JaldanixCalibrationUnit unit, double[] gClbTable)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Kernel32.ZeroMemory((void*)p, (uint)sizeof(JaldanixProfile));
				JaldanixProfile* pp = p;
				// The array length tells native code how many section values to read.
				JaldanixSetProfileFromSectionArray(pp, section, section.Length, clb, unit, gClbTable);
				profile = *p;
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}

		public void Dispose()
		{
			unsafe {
				fixed (JaldanixProfile* p = &profile) {
					// A profile that is empty or already disposed skips the free.
					if (0 < p->Length && p->Data != IntPtr.Zero) {
						JaldanixFreeProfile(p);
						// Zeroing after the free resets Length to 0, so a repeated Dispose skips
						// the free.
						Kernel32.ZeroMemory((void*)p, (uint)sizeof(JaldanixProfile));
					}
				}
			}
		}

		public object Clone()
		{
			// Starts from an empty profile with Length 0, so Copy reallocates whenever the source
			// has a nonzero length.
			Profile clone = new Profile();
			clone.Copy(this);
			return clone;
		}

		[DllImport("VSImaging.dll", EntryPoint = "JaldanixAllocProfile")]
		private static extern unsafe void JaldanixAllocProfile(JaldanixProfile* pProfile, int length);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixFreeProfile")]
		private static extern unsafe void JaldanixFreeProfile(JaldanixProfile* pProfile);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixCopyProfile")]
		private static extern unsafe void JaldanixCopyProfile(JaldanixProfile* dest, JaldanixProfile* src, int destIndex, int srcIndex, int length);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixSetProfile")]
		private static extern unsafe void JaldanixSetProfile(JaldanixProfile* pProfile, double[] data, int length, JaldanixSimpleCalibration* pCalibration);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixSetProfileFromSection")]
		private static extern unsafe void JaldanixSetProfileFromSection(JaldanixProfile* pProfile, ref JaldanixSection._JaldanixSection pSection, double xClb, double yClb, JaldanixCalibrationUnit unit, double[] gClbTable);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixSetProfileFromSectionArray")]
		private static extern unsafe void JaldanixSetProfileFromSectionArray(JaldanixProfile* pProfile, int[] pSection, int numOfSectionData, double clb, JaldanixCalibrationUnit unit, double[] gClbTable);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixOffsetProfileAverage")]
		private static extern unsafe void JaldanixOffsetProfileAverage(JaldanixProfile* pProfile);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixMeasureProfileRoughness")]
		private static extern unsafe void JaldanixMeasureProfileRoughness(JaldanixProfile* pProfile, double cutoff, RoughnessMeasurementResult.JaldanixRoughnessMeasurementResult* pResult);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixMeasureProfileRoughness2")]
		private static extern unsafe void JaldanixMeasureProfileRoughness2(JaldanixProfile* pProfile, double cutoff, RoughnessMeasurementResult2.JaldanixRoughnessMeasurementResult2* pResult);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixMeasureProfileRoughness3")]
		private static extern unsafe void JaldanixMeasureProfileRoughness3(JaldanixProfile* pProfile, double dCutoff, RoughnessMeasurementResult3.JaldanixRoughnessMeasurementResult3* pResult);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixMeasureProfileRoughnessRPc")]
		private static extern unsafe void JaldanixMeasureProfileRoughnessRPc(JaldanixProfile* pProfile, int deadZone, out int rpc);
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixMeasureProfileRoughnessRHSC")]
		private static extern unsafe int JaldanixMeasureProfileRoughnessRHSC(JaldanixProfile* pProfile, int cutLevel);
		
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixCalcBearingAreaCurve")]
		private static extern unsafe void JaldanixCalcBearingAreaCurve(JaldanixProfile* pProfile, BearingAreaCurve.JaldanixBearingAreaCurve* pBac);
		
		public int Length {
			get { return profile.Length; }
		}
		public JaldanixSimpleCalibration Calibration {
			get { return this.profile.Calibration; }
		}
		public double Min {
			get { return profile.Min;}
			internal set { profile.Min = value; }
		}
		public double Max {
			get { return profile.Max; }
			internal set { profile.Max = value; }
		}
		public int MinIndex {
			get { return profile.MinIndex; }
		}
		public int MaxIndex {
			get { return profile.MaxIndex; }
		}
		/// <summary>
		/// Returns double.MinValue when the index is outside 0..Length-1 or there is no data. For
		/// example, with Length 5, index 5 or -1 gives MinValue. Otherwise the value is read
		/// through the Data pointer of an unmanaged copy of the struct.
		/// </summary>
		public double GetProfile(int index) {
			double ret = double.MinValue;
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				if (0 <= index && index < p->Length && p->Data != IntPtr.Zero) {
					ret = ((double*)p->Data)[index];
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
			return ret;
		}
		public void OffsetAverage()
		{
			unsafe {
				// Pinning the field lets native changes to the struct's fields persist in this
				// object.
				fixed (JaldanixProfile* p = &profile) {
					JaldanixOffsetProfileAverage(p);
				}
			}
		}
		public void Copy(Profile prof)
		{
			unsafe {
				// Reallocates only when the lengths differ. For example, a clone of Length 0
				// copying a 100-sample profile frees its empty buffer and allocates 100 samples.
				if (profile.Length != prof.profile.Length) {
					fixed (JaldanixProfile* fp = &profile) {
						JaldanixFreeProfile(fp);
						JaldanixAllocProfile(fp, prof.profile.Length);
					}
				}
				fixed (JaldanixProfile* p = &profile) {
					fixed (JaldanixProfile* d = &prof.profile) {
						// Copies all of the source's samples, starting at index 0 in both
						// profiles.
						JaldanixCopyProfile(p, d, 0, 0, prof.profile.Length);
					}
				}
			}
		}
		public void Measure(double cutoff, RoughnessMeasurementResult result)
		{
			unsafe {
				// Native code works on a scratch copy of the struct, so any change it makes to the
				// struct's fields is discarded with the block. The result struct is pinned so the
				// outputs land in the result object.
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				fixed (RoughnessMeasurementResult.JaldanixRoughnessMeasurementResult* r = &(result.result)) {
					JaldanixMeasureProfileRoughness(p, cutoff, r);
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}

		public void Measure(double cutoff, RoughnessMeasurementResult2 result)
		{
			unsafe {
				// Same pattern as the first overload, filling a RoughnessMeasurementResult2
				// instead.
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				fixed (RoughnessMeasurementResult2.JaldanixRoughnessMeasurementResult2* r = &(result.result)) {
					JaldanixMeasureProfileRoughness2(p, cutoff, r);
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}
		public void Measure(double cutoff, RoughnessMeasurementResult3 result)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				// Same pattern again, filling a RoughnessMeasurementResult3.
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				fixed (RoughnessMeasurementResult3.JaldanixRoughnessMeasurementResult3* r = &(result.result)) {
					JaldanixMeasureProfileRoughness3(p, cutoff, r);
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}
		
		public int MeasureRPc(int deadZone)
		{
			int rpc = 0;
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				// The native routine supplies rpc through the out parameter; the 0 above only
				// satisfies definite assignment.
				JaldanixMeasureProfileRoughnessRPc(p, deadZone, out rpc);
				Marshal.FreeHGlobal((IntPtr)p);
			}
			return rpc;
		}

		public int MeasureRHSC(int cutLevel)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				// Returns the native result directly after the scratch copy is freed.
				int rhsc = JaldanixMeasureProfileRoughnessRHSC(p, cutLevel);
				Marshal.FreeHGlobal((IntPtr)p);
				return rhsc;
			}
		}

		public void Reverse()
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				// Swapping only the first half leaves the middle element in place for odd lengths.
				// For example, with Length 5, half is 2, so indices 0 and 4 swap, then 1 and 3.
				int half = profile.Length /2;

				for (int i = 0; i < half ; i++ ) {
					double val = ((double*)p->Data)[i];
					((double*)p->Data)[i] = ((double*)p->Data)[p->Length-1-i];
					((double*)p->Data)[p->Length - 1 - i] = val;
				}
				// Mirrors the extreme indices to follow the reversed data. For example, with
				// Length 5, MinIndex 1 becomes 3. Min and Max are unchanged, and an empty profile
				// leaves its indices untouched.
				if (0 < profile.Length) {
					profile.MinIndex = profile.Length - 1 - profile.MinIndex;
					profile.MaxIndex = profile.Length - 1 - profile.MaxIndex;
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}
		public void CalcBearingAreaCurve(BearingAreaCurve bac)
		{
			unsafe {
				JaldanixProfile* p = (JaldanixProfile*)Marshal.AllocHGlobal(sizeof(JaldanixProfile));
				Marshal.StructureToPtr(profile, (IntPtr)p, false);
				// The bearing-area curve struct is pinned so the native results are written into
				// the passed object.
				fixed (BearingAreaCurve.JaldanixBearingAreaCurve* vbac = &(bac.bac)) {
					JaldanixCalcBearingAreaCurve(p, vbac);
				}
				Marshal.FreeHGlobal((IntPtr)p);
			}
		}
	}
}
