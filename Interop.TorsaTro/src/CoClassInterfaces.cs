// Declarations tlbimp emits beside the coclasses that these interop files lack. A coclass
// interface carries the IID of its class's default interface.
using System.Runtime.InteropServices;

namespace TorsaTro {

	[ComImport, Guid("aacce357-70d3-4a64-b693-61ade12faf55"), CoClass(typeof(NosepieceClass))]
	public interface Nosepiece : INosepiece { }

	[ComImport, Guid("712EC5D6-4EFA-4D5E-B5B3-01D8D2437DF7"), CoClass(typeof(NikonLvClass))]
	public interface NikonLv : INikonLv { }

	[ComImport, Guid("e30e636b-da15-4cfa-8b91-61877484f743"), CoClass(typeof(PresetsClass))]
	public interface Presets : IPresets { }

	[ComImport, Guid("42DCE3AB-488B-490A-83C2-00153CD925B2"), CoClass(typeof(NDFilterClass))]
	public interface NDFilter : INDFilter { }

	[ComImport, Guid("21cbb8ee-2998-4e75-be4e-b3d13969a9a8"), CoClass(typeof(ObjectivesClass))]
	public interface Objectives : IObjectives { }

	[ComImport, Guid("5ab19f95-28de-425f-835b-46f3db18e34c"), CoClass(typeof(ObjectiveClass))]
	public interface Objective : IObjective { }

	[ComImport, Guid("3d33843a-7bfe-4f92-bd68-5dcb9dc2d754"), CoClass(typeof(NikonLvDevicesClass))]
	public interface NikonLvDevices : IBellerioLvDevices, _IDevicesEvents_Event { }

	[ComImport, Guid("482F57C3-6D2F-43F2-BAB9-3B4AA2FF4ED6"), CoClass(typeof(DiaLampClass))]
	public interface DiaLamp : IDiaLamp { }

	[ComImport, Guid("A5E747EF-C28B-4A9E-B3E9-BAC50A39227E"), CoClass(typeof(EpiApertureStopClass))]
	public interface EpiApertureStop : IEpiApertureStop { }

	[ComImport, Guid("05952D05-F83A-49CB-8BB8-DE0E625284BD"), CoClass(typeof(EpiLampClass))]
	public interface EpiLamp : IEpiLamp { }

	[ComImport, Guid("0C3DB625-1025-4E8B-B563-8D085C27C704"), CoClass(typeof(EpiShutterClass))]
	public interface EpiShutter : IEpiShutter { }

	[ComImport, Guid("D2695568-651D-4AA8-9D88-B74FC2E878B5"), CoClass(typeof(FilterBlockCassetteClass))]
	public interface FilterBlockCassette : IFilterBlockCassette { }

	[ComImport, Guid("64BF7A79-8CF0-44E8-89A9-D0F8A3799FBA"), CoClass(typeof(FilterBlockClass))]
	public interface FilterBlock : IFilterBlock { }

	[ComImport, Guid("BBF77FB4-8F04-425E-87AD-985B4B9481DF"), CoClass(typeof(FilterBlocksClass))]
	public interface FilterBlocks : IFilterBlocks { }

	[ComImport, Guid("962d3580-f901-4ac4-9cf3-49a1ce779e45"), CoClass(typeof(ZDriveClass))]
	public interface ZDrive : IZDrive { }

	/// <summary>
	/// Managed face of the _IDevicesEvents source interface. Nothing subscribes, so no event is declared.
	/// </summary>
	[ComVisible(false)]
	public interface _IDevicesEvents_Event { }

	/// <summary>
	/// Record nested in FilterBlockData. Its fields are in no source here and nothing reads them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CompositionData { }
}
