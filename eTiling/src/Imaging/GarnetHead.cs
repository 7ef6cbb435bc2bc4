using System;

namespace Garnet.BusinessEntity.Common
{
	/// <summary>
	/// Header of an .fsx (multi-page TIFF) written by the Garnet camera software, stored
	/// BinaryFormatter-serialised in a TIFF tag. Only the fields Fsx100 reads are kept; a header
	/// written by the Garnet software itself does not deserialise into it, and Fsx100 then uses a
	/// calibration of 1.
	/// </summary>
	[Serializable]
	internal class GarnetHead
	{
		public GACAMImageSize ImageSize;
		public double ZoomValue;
		public ObjectiveLensData[] ObjectiveLensDataValue = new ObjectiveLensData[0];
	}

	[Serializable]
	internal class ObjectiveLensData
	{
		public bool IsObservationFlag;
		public GAMSObjective ObjectiveLensType;
	}

	internal enum GAMSObjective
	{
		Non,
		Peri,
		Plane,
		Bashokan,
		Fnan,
		ofm2,
		ofm3
	}

	internal enum GACAMImageSize
	{
		Standard,
		SizeX0_5,
		SizeX1_0,
		SizeX2_0,
		SizeX3_0,
		SizeX6_0
	}
}
