// Properties that eTiling's LV100 reads or writes and that the interop files were generated without
// (their DispIds and vtable order are not in the sources). Parameters come back as object
// (MIPPARAMLib.IMipParameter) so this assembly needs no reference to MIPPARAMLib.
namespace TorsaTro {

	/// <summary>
	/// Device link of NikonLv: the port calls plus its state. Connected and IsSimulation are COM BOOLs.
	/// The IID is IPort's, the only device interface here that has Connect/Disconnect.
	/// </summary>
	[System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("514dcb75-df97-4dfa-8407-ce33d6d558f4")]
	public interface NikonLvDevice : IPort {
		int Connected { get; }
		int IsSimulation { get; }
		object LvDeviceType { get; }
	}

	public partial interface INikonLv {
		NikonLvDevice Device { get; }
		int IsLocked { get; }
		Presets Presets { get; }
		IZDrive ZDrive { get; }
		IEpiLamp EpiLamp { get; }
		IDiaLamp DiaLamp { get; }
		IEpiApertureStop EpiApertureStop { get; }
		IFilterBlockCassette FilterBlockCassette { get; }
		INosepiece Nosepiece { get; }
		IEpiShutter EpiShutter { get; }
		INDFilter NDFilter { get; }
		object ObservationMode { get; }
		object AfObservationMode { get; }
	}
	public partial class NikonLvClass {
		public virtual extern NikonLvDevice Device { get; }
		public virtual extern int IsLocked { get; }
		public virtual extern Presets Presets { get; }
		public virtual extern IZDrive ZDrive { get; }
		public virtual extern IEpiLamp EpiLamp { get; }
		public virtual extern IDiaLamp DiaLamp { get; }
		public virtual extern IEpiApertureStop EpiApertureStop { get; }
		public virtual extern IFilterBlockCassette FilterBlockCassette { get; }
		public virtual extern INosepiece Nosepiece { get; }
		public virtual extern IEpiShutter EpiShutter { get; }
		public virtual extern INDFilter NDFilter { get; }
		public virtual extern object ObservationMode { get; }
		public virtual extern object AfObservationMode { get; }
	}

	public partial interface IEpiApertureStop { object IsMounted { get; } object Value { get; } }
	public partial class EpiApertureStopClass { public virtual extern object IsMounted { get; } public virtual extern object Value { get; } }

	public partial interface INDFilter { object IsMounted { get; } object Position { get; } }
	public partial class NDFilterClass { public virtual extern object IsMounted { get; } public virtual extern object Position { get; } }

	public partial interface IZDrive {
		object IsMounted { get; }
		object IsZEscape { get; }
	}
	public partial class ZDriveClass {
		public virtual extern object IsMounted { get; }
		public virtual extern object IsZEscape { get; }
	}

	// Value is the voltage parameter; LV100 also writes a raw value to it.
	public partial interface IEpiLamp { object Value { get; set; } object IsMounted { get; } object IsOn { get; } object LampType { get; } }
	public partial class EpiLampClass { public virtual extern object Value { get; set; } public virtual extern object IsMounted { get; } public virtual extern object IsOn { get; } public virtual extern object LampType { get; } }

	public partial interface IDiaLamp { object Value { get; } object IsMounted { get; } object IsOn { get; } }
	public partial class DiaLampClass { public virtual extern object Value { get; } public virtual extern object IsMounted { get; } public virtual extern object IsOn { get; } }

	public partial interface IEpiShutter { object IsMounted { get; } object IsOpened { get; } }
	public partial class EpiShutterClass { public virtual extern object IsMounted { get; } public virtual extern object IsOpened { get; } }

	public partial interface IFilterBlockCassette { object IsMounted { get; } object Position { get; } IFilterBlocks FilterBlocks { get; } }
	public partial class FilterBlockCassetteClass { public virtual extern object IsMounted { get; } public virtual extern object Position { get; } public virtual extern IFilterBlocks FilterBlocks { get; } }

	public partial interface INosepiece {
		object IsMounted { get; }
		object Position { get; }
		IObjectives Objectives { get; }
		int IsNosepieceControlError { get; }
	}
	public partial class NosepieceClass {
		public virtual extern object IsMounted { get; }
		public virtual extern object Position { get; }
		public virtual extern IObjectives Objectives { get; }
		public virtual extern int IsNosepieceControlError { get; }
	}

	public partial interface IObjectives { IObjective this[int Index] { get; } }
	public partial class ObjectivesClass { public virtual extern IObjective this[int Index] { get; } }

	public partial interface IObjective {
		int Code { get; }
		int DICPrismPosition { get; }
	}
	public partial class ObjectiveClass {
		public virtual extern int Code { get; }
		public virtual extern int DICPrismPosition { get; }
	}
}
