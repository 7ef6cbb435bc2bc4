/*
 * Declares the value types exchanged with a 3D mouse device and the codes that classify its
 * events, buttons and functions. Pack = 1 removes all padding, so the byte sizes are the sums of
 * the field sizes.
 */
namespace eTiling.OperationDevice.D3connexion {
  using System.Runtime.InteropServices;


  /// <summary>
  /// Values are explicit, so AppFit, AppDialog and AppPopupmenu stay at 31, 30 and 29 whatever
  /// order they are listed in.
  /// </summary>
  internal enum D3xMouseButtons {
    Undefined = -1,
    ResetDevice = 0,

    AppFit = 31,
    AppDialog = 30,
    AppPopupmenu = 29,
  }


  internal enum D3xMouseDeviceTypes {
    Unknown = 0,
  }


  /// <summary>
  /// Only Undefined is set explicitly; the rest count on from it, so ButtonPresse is 0,
  /// ButtonRelease 1, Zero 2 and Motion 3.
  /// </summary>
  internal enum D3xMouseEventTypes {
    Undefined = -1,
    ButtonPresse,
    ButtonRelease,
    Zero,
    Motion
  }


  internal enum D3xMouseFunctions {
    Undefined = -1,
    Application = 0,
    None,
  }


  /// <summary>
  /// The int-sized enum plus an int make 8 bytes.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  internal struct D3xMouseButtonData {
    public D3xMouseButtons Code;
    public int Number;
  }


  /// <summary>
  /// Uses the default Ansi character set, so Firmware is a 128-byte buffer holding at most 127
  /// characters, and the struct is 16 + 128 = 144 bytes.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  internal struct D3xMouseDeviceInformation {
    public int DeviceType;
    public int NumberOfButtons;
    public int MajorVersion;
    public int MinorVersion;

    [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
    public string Firmware;
  }


  /// <summary>
  /// 4 bytes of event type, 24 of motion data and 8 of button data, 36 bytes with no padding.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  internal struct D3xMouseEvent {
    public D3xMouseEventTypes EventType;

    public D3xMouseMotionData MotionData;

    public D3xMouseButtonData ButtonData;
  }


  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  public struct D3xMouseAxesState {
    public D3xMouseAxisState Tx;
    public D3xMouseAxisState Ty;
    public D3xMouseAxisState Tz;
    public D3xMouseAxisState Rx;
    public D3xMouseAxisState Ry;
    public D3xMouseAxisState Rz;
  }


  /// <summary>
  /// A bool field marshals by default as a 4-byte Win32 BOOL, so this struct is 8 bytes when
  /// marshaled (48 for the six axes of D3xMouseAxesState), even though the managed bool is smaller.
  /// </summary>
  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  public struct D3xMouseAxisState {
    public bool Active;
    public float Scale;
  }


  [StructLayout( LayoutKind.Sequential, Pack = 1 )]
  internal struct D3xMouseMotionData {
    public int Tx;
    public int Ty;
    public int Tz;
    public int Rx;
    public int Ry;
    public int Rz;
  }
}
