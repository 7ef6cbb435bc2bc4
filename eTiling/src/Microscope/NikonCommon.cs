/*
 * Declares the managed mirrors of native microscope structures so that they can be passed through
 * platform invoke with sequential layout and UTF-16 strings. MIC_MetaData is the large record:
 * inline tables of eight objective, filter, condenser and eyepiece entries, then pairs of ints per
 * device, four control ints and two MIC_Optics blocks. MIC_Optics does not hold entries itself but
 * pairs each count with a raw pointer. MIC_Command joins a fixed 256-character command name to a
 * raw data pointer. Field order, SizeConst values and marshal types fix every native byte offset,
 * so each must stay as declared.
 */
namespace eTiling.Microscope {
  using System.Runtime.InteropServices;

  /// <summary>
  /// Every array and string here is embedded by value rather than referenced, so the struct is one
  /// contiguous block; changing any SizeConst or the order of fields moves the offsets of every
  /// field after it.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_MetaData {
    /// <summary>
    /// A 64-bit mask marshaled as an unsigned 8-byte value; MicMetaDataMask defines two of its bit
    /// values, 0x1 and 0x2000.
    /// </summary>
    [MarshalAs( UnmanagedType.U8 )] public ulong uiMetaDataUsageMask;

    /// <summary>
    /// ByValArray with SizeConst 8 places exactly eight MIC_Objective records inline; when
    /// converting from native memory the marshaler creates an eight-element array.
    /// </summary>
    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Objective[] sNosepieceObjective;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Filter[] sTurret1Filter;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Filter[] sTurret2Filter;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Condenser[] sCondenser;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Filter[] sExcFilterWheel;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Filter[] sBarFilterWheel;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
    public MIC_Eyepiece[] sEyepiece;

    /// <summary>
    /// Each RangePhys and RangeLog field is two ints stored inline, eight bytes, with no pointer
    /// involved.
    /// </summary>
    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iXYStage_XRangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iXYStage_YRangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iZDrive_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iZPiezoDrive_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iNosepiece_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iCondenser_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTurret1_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTurret1Shutter_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTurret2_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTurret2Shutter_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iExc_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iBar_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTirfMirror_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iTirfAngle_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iLightpath_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iPfsSwitch_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iPfsOffset_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iShutterEpi_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iShutterDia_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iShutterAux_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iDialampSwitch_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iDialampVoltage_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iIntensilightShutter_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iIntensilightPosition_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iApertureStop_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iDiaFieldStop_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iOptZoom_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iNDFilter_RangePhys;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iXYStage_XRangeLog;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iXYStage_YRangeLog;

    [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
    public int[] iZDrive_RangeLog;

    /// <summary>
    /// Four plain 4-byte ints that follow the last range pair directly.
    /// </summary>
    [MarshalAs( UnmanagedType.I4 )] public int iNosepieceControl;
    [MarshalAs( UnmanagedType.I4 )] public int iTurret1Control;
    [MarshalAs( UnmanagedType.I4 )] public int iTurret2Control;
    [MarshalAs( UnmanagedType.I4 )] public int iOptZoomControl;
    /// <summary>
    /// MIC_Optics is a struct field, so both optics blocks are embedded by value at the end of this
    /// record, not pointed to.
    /// </summary>
    public MIC_Optics sSystemOptics;
    public MIC_Optics sCustomOptics;
  }


  /// <summary>
  /// With CharSet.Unicode each ByValTStr is an inline UTF-16 buffer: a SizeConst of 16 takes 32
  /// bytes and holds at most 15 characters plus the terminator, and longer managed strings are cut
  /// short when marshaled; wszDescription at 256 takes 512 bytes.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Objective {
    [MarshalAs( UnmanagedType.I4 )] public int iCode;
    [MarshalAs( UnmanagedType.I4 )] public int iModify;
    [MarshalAs( UnmanagedType.I4 )] public int iIsChanged;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszProductCode;

    [MarshalAs( UnmanagedType.I4 )] public int iObjectiveModel;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszObjectiveModel;

    [MarshalAs( UnmanagedType.I4 )] public int iMagnification;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszMagnification;

    [MarshalAs( UnmanagedType.I4 )] public int iUsage;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszUsage;

    [MarshalAs( UnmanagedType.I4 )] public int iWDType;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszWDType;

    [MarshalAs( UnmanagedType.I4 )] public int iIsPFSEnabled;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszIsPFSEnabled;

    [MarshalAs( UnmanagedType.I4 )] public int iObjectiveType;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszObjectiveType;

    /// <summary>
    /// Three 8-byte doubles marshaled as R8; under the default sequential packing the marshaler may
    /// pad before them so that they sit on 8-byte boundaries.
    /// </summary>
    [MarshalAs( UnmanagedType.R8 )] public double dWorkingDistance;
    [MarshalAs( UnmanagedType.R8 )] public double dNumericalAperture;
    [MarshalAs( UnmanagedType.R8 )] public double dminNA;
    [MarshalAs( UnmanagedType.I4 )] public int iIdentifier;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
    public string wszDescription;
  }


  /// <summary>
  /// Seven count and pointer pairs; the marshaler copies only the pointer values and never the
  /// memory behind them, so reading entries has to walk each pointer by hand, using the count
  /// stored just before it.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Optics {
    [MarshalAs( UnmanagedType.U4 )] public uint uiObjectiveCount;
    /// <summary>
    /// On a 64-bit process each uint is padded to 8 bytes ahead of its pointer, giving 16 bytes per
    /// pair and 112 bytes in all; on 32-bit each pair is 8 bytes, 56 in all.
    /// </summary>
    public System.IntPtr sObjectiveArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiFilterCount;
    public System.IntPtr sFilterArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiExcitationCount;
    public System.IntPtr sExcitationArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiBarrierCount;
    public System.IntPtr sBarrierArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiDichroicMirrorCount;
    public System.IntPtr sDichroicMirrorArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiCondenserCount;
    public System.IntPtr sCondenserArray;
    [MarshalAs( UnmanagedType.U4 )] public uint uiEyepieceCount;
    public System.IntPtr sEyepieceArray;
  }


  // Filter, condenser and eyepiece entries of the metadata tables, laid out like MIC_Objective
  // (only code, product code and description are taken).
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Filter {
    [MarshalAs( UnmanagedType.I4 )] public int iCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszProductCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
    public string wszDescription;
  }


  /// <summary>
  /// Has the same field sequence as MIC_Filter: 4 bytes of code, 32 of product code and 512 of
  /// description, 548 bytes per entry, so eight inline entries take 4384 bytes.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Condenser {
    [MarshalAs( UnmanagedType.I4 )] public int iCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszProductCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
    public string wszDescription;
  }


  /// <summary>
  /// Same 548-byte layout as MIC_Condenser and MIC_Filter.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Eyepiece {
    [MarshalAs( UnmanagedType.I4 )] public int iCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
    public string wszProductCode;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
    public string wszDescription;
  }


  // Argument of MIC_DedicatedCommand: the command name and a pointer to its data.
  [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
  internal struct MIC_Command {
    /// <summary>
    /// Fixed 512-byte UTF-16 buffer, holding at most 255 characters before the terminator.
    /// </summary>
    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
    public string wszCommandString;

    /// <summary>
    /// Passed as a bare address, so the caller must keep the memory it points to allocated for as
    /// long as the native side uses it.
    /// </summary>
    public System.IntPtr pCommandData;
  }
}
