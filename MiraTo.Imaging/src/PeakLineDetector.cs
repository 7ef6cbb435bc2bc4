/*
 * Detects peak lines along a segment of an image through native code and keeps the native result
 * (segment array pointer and count) in a field. Detect frees any earlier result before the call,
 * so Count and GetSegment reflect only the latest detection. Dispose frees the result and resets
 * both fields, and Detect reuses Dispose for that.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
	public class PeakLineDetector : IDisposable
	{
		/// <summary>
		/// Mirrors the native result layout: a pointer to an array of segments plus the number of
		/// entries.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct JaldanixPeakLineDetectionResult
		{
			public IntPtr Segments;
			public int Count;
		}
		
		[DllImport("VSImaging.dll", EntryPoint="JaldanixDetectPeakLine")]
		private static extern void JaldanixDetectPeakLine(IntPtr pImageData,
													ref VsSegment pSegment,
													ref PeakLineDetectionParameter.JaldanixPeakDetectionParameter pParameter,
													out JaldanixPeakLineDetectionResult pResult);

		[DllImport("VSImaging.dll", EntryPoint="JaldanixFreePeakLineDetectionResult")]
		private static extern void JaldanixFreePeakLineDetectionResult(ref JaldanixPeakLineDetectionResult pResult);
		
		JaldanixPeakLineDetectionResult result = new JaldanixPeakLineDetectionResult();
		public void Dispose()
		{
			// This is also reached before the first detection, with a zeroed result; the fields
			// are cleared afterwards so Count reads 0.
			JaldanixFreePeakLineDetectionResult(ref result);
			result.Count = 0;
			result.Segments = IntPtr.Zero;
		}

		public int Count {
			get { return result.Count; }
		}

		/// <summary>
		/// The pointer is read directly as a VsSegmentD array, so index must lie in 0..Count-1
		/// after a Detect that produced a result.
		/// </summary>
		public unsafe D2SegmentD GetSegment(int index) {
			VsSegmentD* ptr = (VsSegmentD*)result.Segments;
			return new D2SegmentD(ptr[index]);
		}

		public void Detect(IJaldanixImage image, D2Segment segment, PeakLineDetectionParameter parameter)
		{
			IntPtr imageData = ImageDataUtil.GetJaldanixImageData(image);
			if (imageData == IntPtr.Zero) {
				throw new NotSupportedException();
			}
			// Copies the two endpoints into the native segment type the detector expects.
			VsSegment seg = new VsSegment();
			seg.Point1 = segment.Start.VsPoint;
			seg.Point2 = segment.End.VsPoint;
			
			// Releases the previous native result before the out parameter overwrites the field
			// and its pointer.
			Dispose();
			JaldanixDetectPeakLine(imageData, ref seg, ref parameter.parameter, out result);
		}
	}
}
