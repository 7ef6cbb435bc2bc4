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
	}
	public partial class NikonLvClass {
		public virtual extern NikonLvDevice Device { get; }
		public virtual extern int IsLocked { get; }
		public virtual extern Presets Presets { get; }
		public virtual extern IZDrive ZDrive { get; }
	}

	public partial interface IEpiApertureStop { object IsMounted { get; } }
	public partial class EpiApertureStopClass { public virtual extern object IsMounted { get; } }

	public partial interface INDFilter { object IsMounted { get; } }
	public partial class NDFilterClass { public virtual extern object IsMounted { get; } }

	public partial interface IZDrive {
		object IsMounted { get; }
		object IsZEscape { get; }
	}
	public partial class ZDriveClass {
		public virtual extern object IsMounted { get; }
		public virtual extern object IsZEscape { get; }
	}

	public partial interface IEpiLamp { int Value { get; set; } }
	public partial class EpiLampClass { public virtual extern int Value { get; set; } }

	public partial interface INosepiece {
		IObjectives Objectives { get; }
		int IsNosepieceControlError { get; }
	}
	public partial class NosepieceClass {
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
