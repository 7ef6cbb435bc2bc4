/*
 * Controls a microscope through the native CiMic driver and exposes its nosepiece as a lens list
 * and a current position. Connect opens either the driver's simulator or the listed device whose
 * type value is 103, marks the instance connected, reads the nosepiece metadata into a Lens array,
 * and only then registers a general callback with the driver. Position changes pushed through that
 * callback update a cached position and raise NosepiecePositionChanged. Outside a callback, reads
 * of NosepiecePosition query the driver directly. Disconnect closes the driver, and Dispose and
 * the finalizer call it only while IsConnecting is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using eTiling.Logging;

namespace eTiling.Microscope
{
    /// <summary>
    /// CiMicの制御インターフェースクラスです。
    /// </summary>
    internal class CiMic : IMicroscope, IDisposable, INosepiece
    {
        /// <summary>
        /// シミュレータに接続するかどうかを表します。
        /// </summary>
        private readonly bool isSimulator;

        /// <summary>
        /// The public constructor leaves isSimulator false, so Connect looks for a real device.
        /// </summary>
        public CiMic()
        {
        }

        /// <summary>
        /// シミュレータに接続するかどうかを指定してインスタンスを生成します。
        /// </summary>
        protected CiMic(bool isSimulator)
        {
            this.isSimulator = isSimulator;
        }

        /// <summary>
        /// CiMicのドライバファイルが存在するかどうかを取得します。
        /// </summary>
        public static bool Enabled
        {
            get
            {
                // Only the presence of the driver DLL in the application's startup folder is
                // checked, and the DLL is not loaded here, so true does not mean Connect will
                // succeed.
                return File.Exists(Path.Combine(Application.StartupPath, "Ci_Mic_Driver.dll"));
            }
        }

        /// <summary>
        /// CiMicが接続中かどうかを取得します。
        /// <see cref="Connect"/>を呼び出した時にtrue、
        /// <see cref="Disconnect"/>を呼び出した時にfalseに
        /// なります。
        /// </summary>
        public bool IsConnecting
        {
            // Dispose and the finalizer read this flag to decide whether the driver still has to
            // be closed.
            get;
            private set;
        }

        /// <summary>
        /// CiMicと通信する場合に、はじめに呼び出します。
        /// この呼び出しを行うことで、位置情報の通知を受けられるようになります。
        /// </summary>
        public void Connect()
        {
            // Filled by MIC_SimulatorOpen or MIC_Open with the accessory bit mask that
            // InitializeNosepiece later tests.
            ulong deviceInfoMask = 0;

            if (this.isSimulator)
            {
                // The capacity 256 matches the buffer length passed to the driver in the same
                // call, so the two numbers must change together.
                StringBuilder errorReport = new StringBuilder(256);
                NikonMicResult ret = CiMicAPI.MIC_SimulatorOpen(103, ref deviceInfoMask, 256, errorReport);
                if (ret == NikonMicResult.Success)
                {
                    CiMicAPI.ShowSimulationWindow(true);
                }
                else
                {
                    // The exception message puts the driver's error text first, then a newline,
                    // then the result code.
                    throw new MicroscopeException(string.Format("{0}\nMIC_SimulatorOpen failure. {1}",
                        errorReport.ToString(), ret));
                }
            }
            else
            {
                int deviceIndex = -1;

                // CiMicに接続可能な機器の取得
                uint nDeviceCount = 0;                          // Number of devices in device list
                IntPtr pnDeviceList = new IntPtr(0);            // Pointer to the array of device types
                // The driver returns a count and a pointer to an unmanaged int array of device
                // types; a failing result throws before that pointer is read.
                NikonMicResult ret = CiMicAPI.MIC_GetDeviceList(ref nDeviceCount, ref pnDeviceList);

                if (ret != NikonMicResult.Success)
                {
                    throw new MicroscopeException(string.Format("MIC_GetDeviceList failure. {0}", ret));
                }

                int[] availableDevice = new int[(int)nDeviceCount];
                // Copies nDeviceCount ints out of the driver's array; with a count of 0 the copy
                // is empty and IndexOf below gives -1.
                Marshal.Copy(pnDeviceList, availableDevice, 0, (int)nDeviceCount);

                // Keeps the index of 103 in the list and passes it to MIC_Open as the device index.
                deviceIndex = Array.IndexOf(availableDevice, 103);
                
                // 接続可能な機器がなければ、Exceptionをスローする
                if (deviceIndex < 0)
                {
                    // When no entry equals 103, the count and the list are written to the trace
                    // log before throwing; an error while joining the list is swallowed so the
                    // MicroscopeException is still thrown.
                    TraceLog.WriteLine(string.Format("[CiMic] Decive type count {0}", availableDevice.Length));
                    if (availableDevice.Length != 0)
                    {
                        try
                        {
                            TraceLog.WriteLine(string.Join(",", availableDevice));
                        }
                        catch { }
                    }
                    throw new MicroscopeException("No device type.");
                }

                StringBuilder errorReport = new StringBuilder(256);
                // deviceIndex is a position in the list, not the type value: for a list {5, 103}
                // MIC_Open receives 1.
                ret = CiMicAPI.MIC_Open(deviceIndex, ref deviceInfoMask, 256, errorReport);
                if (ret != NikonMicResult.Success)
                {
                    throw new MicroscopeException(string.Format("{0}\nMIC_Open failure. {1}",
                        errorReport.ToString(), ret));
                }
            }

            // Set before InitializeNosepiece, so if reading the metadata throws, the driver is
            // still marked open and Dispose or the finalizer will still call MIC_Close.
            this.IsConnecting = true;

            this.InitializeNosepiece(deviceInfoMask);

            // デリゲートが回収されないようにフィールドに格納しておいて、
            //  それをもとにポインタを作成してCiMicにコールバック関数として登録する
            this.fMIC_GeneralCallbackDelegate = new FMIC_GeneralCallback(this.fMIC_GeneralCallback);
            this.pFMIC_GeneralCallback = Marshal.GetFunctionPointerForDelegate(this.fMIC_GeneralCallbackDelegate);
            // Registration comes last, so no position callback can reach UpdateNosepiece before
            // NosepieceEnabled and the lens array are set up.
            CiMicAPI.MIC_GeneralCallbackSet(this.pFMIC_GeneralCallback);
        }

        /// <summary>
        /// CiMicとの通信を終了します。
        /// </summary>
        public void Disconnect()
        {
            // The result of MIC_Close is not checked; IsConnecting becomes false whatever it
            // returns.
            CiMicAPI.MIC_Close();

            //呼ばれないので格納したフィールドを破棄
            this.fMIC_GeneralCallbackDelegate = null;
            this.pFMIC_GeneralCallback = IntPtr.Zero;

            this.IsConnecting = false;
        }

        /// <summary>
        /// Closes the driver on collection only if the instance is still connected, just as Dispose
        /// does.
        /// </summary>
        ~CiMic()
        {
            if (this.IsConnecting)
                this.Disconnect();
        }

        /// <summary>
        /// A second call does nothing because Disconnect clears IsConnecting.
        /// </summary>
        public void Dispose()
        {
            if (this.IsConnecting)
                this.Disconnect();
        }

        #region Nosepiece

        /// <summary>
        /// Holds the managed delegate whose function pointer Connect registers with the driver.
        /// </summary>
        private FMIC_GeneralCallback fMIC_GeneralCallbackDelegate;

        /// <summary>
        /// Runs when the driver reports a general event; only the two position-changed event types
        /// reach UpdateNosepiece, and every other type is ignored.
        /// </summary>
        private void fMIC_GeneralCallback(EMicGeneralCallbackEventType eEventType, ref MIC_Data sDataChanged)
        {
            switch (eEventType)
            {
                case EMicGeneralCallbackEventType.eEventType_DataSet_PositionChanged:
                case EMicGeneralCallbackEventType.eEventType_RemCtrl_PositionChanged:
                    UpdateNosepiece(ref sDataChanged);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// レボルバの位置が変わった時に発生します。
        /// </summary>
        public event EventHandler NosepiecePositionChanged;

        private IntPtr pFMIC_GeneralCallback = IntPtr.Zero;
        /// <summary>
        /// Last known nosepiece position: -1 until the first successful read or callback, then
        /// refreshed by the getter or by UpdateNosepiece.
        /// </summary>
        private int nosepiecePosition = -1;

        /// <summary>
        /// CiMicでレボルバ機能が利用可能かどうかを取得します。
        /// </summary>
        public bool NosepieceEnabled { get; private set; }

        /// <summary>
        /// レボルバの操作が可能かどうかを取得します。
        /// </summary>
        public bool NosepieceControllable { get; private set; }

        /// <summary>
        /// レボルバの位置を取得します。
        /// </summary>
        public int NosepiecePosition
        {
            get
            {
                // Without a nosepiece accessory the getter answers -1 and never calls the driver.
                if (!this.NosepieceEnabled)
                {
                    return -1;
                }

                // While UpdateNosepiece is raising NosepiecePositionChanged, handlers get the
                // value just received from the callback instead of a fresh driver query.
                if (false == this.isNosepiecePositionUpdating)
                {
                    MIC_Data data = new MIC_Data();
                    // Only the nosepiece bit is set in the request mask, asking the driver for
                    // just that field.
                    data.uiDataUsageMask |= (int)MicDataMask.MIC_DATA_MASK_NOSEPIECE;
                    NikonMicResult ret = CiMicAPI.MIC_DataGet(ref data);
                    if (ret == NikonMicResult.Success)
                    {
                        this.nosepiecePosition = data.iNOSEPIECE;
                    }
                    else
                    {
                        //情報の取得ができなかった場合は前回値を返すように動作させる
                        TraceLog.WriteLine(string.Format("MIC_DataGet failure. {0}", ret));
                    }
                }
                return this.nosepiecePosition;
            }
            set
            {
                if (!this.NosepieceControllable)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// One Lens per physical nosepiece slot, built by InitializeNosepiece; it stays null until
        /// a connection finds a nosepiece.
        /// </summary>
        private Lens[] lenses;
        /// <summary>
        /// 現在装着されているレンズの情報を取得します。
        /// </summary>
        public Lens Lens
        {
            get
            {
                if (!this.NosepieceEnabled || this.lenses == null)
                {
                    return null;
                }

                // Reads the position once through NosepiecePosition, which may query the driver,
                // then takes the lens whose No matches; a position with no lens, such as -1, gives
                // null.
                int no = this.NosepiecePosition;
                return this.lenses.Where(l => l.No == no).FirstOrDefault();
            }
        }

        /// <summary>
        /// 利用可能なレンズの情報の配列を取得します。
        /// </summary>
        public Lens[] Lenses
        {
            // Returns null when no nosepiece is present, even if the array was filled by an
            // earlier connection.
            get { return this.NosepieceEnabled ? this.lenses : null; }
        }

        /// <summary>
        /// レボルバの正転をします。
        /// </summary>
        public void ForwardNosepiece()
        {
            if (!this.NosepieceControllable)
            {
                return;
            }
        }

        /// <summary>
        /// レボルバの逆転をします。
        /// </summary>
        public void ReverseNosepiece()
        {
            if (!this.NosepieceControllable)
            {
                return;
            }
        }

        /// <summary>
        /// True only while UpdateNosepiece is running the position-changed handlers; the
        /// NosepiecePosition getter checks it.
        /// </summary>
        private bool isNosepiecePositionUpdating;

        private void InitializeNosepiece(ulong uiAccesory)
        {
            // The accessory bit from the open call decides whether any nosepiece setup happens;
            // without it the lens array is left as it was.
            this.NosepieceEnabled = (uiAccesory & (int)MicAccesoryMask.MIC_ACCESSORY_MASK_NOSEPIECE) != 0;

            if (!this.NosepieceEnabled)
            {
                return;
            }

            MIC_MetaData meta = new MIC_MetaData();
            // Objective descriptions and the physical slot range are requested together in one
            // metadata call.
            meta.uiMetaDataUsageMask |= (uint)MicMetaDataMask.MIC_METADATA_MASK_NosepieceObjective;
            meta.uiMetaDataUsageMask |= (uint)MicMetaDataMask.MIC_METADATA_MASK_Nosepiece_RangePhys;

            NikonMicResult ret = CiMicAPI.MIC_MetadataGet(ref meta);

            if (ret != NikonMicResult.Success)
            {
                throw new MicroscopeException(string.Format("MIC_MetadataGet failure. {0}", ret));
            }

            // NosepieceControllable is only ever set to false in this class.
            this.NosepieceControllable = false;

            // RangePhys holds the first and last physical slot numbers: with first = 1 and last =
            // 5 the array gets 5 entries, and slot no is stored at index no - 1.
            int first = meta.iNosepiece_RangePhys[0];
            int last = meta.iNosepiece_RangePhys[1];

            this.lenses = new Lens[last - first + 1];
            for (int no = first; no <= last; no++)
            {
                int index = no - first;
                // sNosepieceObjective is indexed from 0, so slot number no maps to entry no -
                // first.
                MIC_Objective obj = meta.sNosepieceObjective[index];

                string name = obj.wszProductCode;

                int magnification;
                // A magnification text that is not a plain integer, such as "10x" or an empty
                // string, is recorded as 0.
                if (!int.TryParse(obj.wszMagnification, out magnification))
                {
                    magnification = 0;
                }

                this.lenses[index] = new Lens(no, name, magnification);
            }
        }

        private void UpdateNosepiece(ref MIC_Data sData)
        {
            if (!this.NosepieceEnabled)
            {
                return;
            }

            // Callback data may carry other fields; the cached position changes only when the
            // nosepiece bit is set in the usage mask.
            if ((sData.uiDataUsageMask & (int)MicDataMask.MIC_DATA_MASK_NOSEPIECE) != 0)
            {
                // The flag is cleared in finally, so an exception thrown by a handler does not
                // leave the getter returning the cached value from then on.
                this.isNosepiecePositionUpdating = true;
                try
                {
                    this.nosepiecePosition = sData.iNOSEPIECE;
                    this.NosepiecePositionChanged?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    this.isNosepiecePositionUpdating = false;
                }
            }
        }

        #endregion
    }
}
