/*
 * Enumerates microscope models, native device codes and native result codes; each MicroscopeType
 * member carries an attribute naming its implementing class, a simulator flag and an Order value.
 */
namespace eTiling.Microscope {
  /// <summary>
  /// The numeric values do not follow Order, for example Ci is 2 with Order 30 and Dummy is 100
  /// with Order 999, so neither number can stand in for the other; None has no class type.
  /// </summary>
  internal enum MicroscopeType {
    [MicroscopeType( Order = 0 )]
    None = -1,

    [MicroscopeType( IsSimulator = true, MicroscopeClassType = typeof( DummyMicroscope ), Order = 999 )]
    Dummy = 100,

    [MicroscopeType( MicroscopeClassType = typeof( LV100 ), Order = 20 )]
    LV100 = 1,

    [MicroscopeType( MicroscopeClassType = typeof( CiMic ), Order = 30 )]
    Ci = 2,

    [MicroscopeType( IsSimulator = true, MicroscopeClassType = typeof( CiMicSimulator ), Order = 40 )]
    Ci_Simulator = 101,
  }


  internal enum NikonMicDeciceType {
    Ni_E = 101,
    Ni_U = 102,
    Ci_E = 103,
    SH_Con = 104
  }


  /// <summary>
  /// Zero means success and every error is negative; Success is an alias of LX_OK, so both names
  /// have the value 0.
  /// </summary>
  internal enum NikonMicResult {
    LX_OK = 0,
    Success = LX_OK,
    LX_ERR_UNEXPECTED = -1,
    LX_ERR_NOTIMPL = -2,
    LX_ERR_OUTOFMEMORY = -3,
    LX_ERR_INVALIDARG = -4,
    LX_ERR_NOINTERFACE = -5,
    LX_ERR_POINTER = -6,
    LX_ERR_HANDLE = -7,
    LX_ERR_ABORT = -8,
    LX_ERR_FAIL = -9,
    LX_ERR_ACCESSDENIED = -10,
  }
}
