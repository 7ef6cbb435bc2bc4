/*
 * Reads the cameras that VsCamera.dll finds in a folder and keeps a private copy of each one's
 * description. VsCameraInfoList.Load asks the DLL for the native list and builds one VsCameraInfo
 * per entry. Each VsCameraInfo copies its fixed-size native block into unmanaged memory of its own
 * and decodes one field from that copy on every property read.
 */
namespace MiraTo.Camera {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using MiraTo.Win32;
    using VSAPI=MiraTo.Camera.VsCameraDLL;

    /// <summary>
    /// カメラリスト を表します。
    /// </summary>
    public class VsCameraInfoList {
        /// <summary>
        /// Load appends to this list and never clears it.
        /// </summary>
        private List<VsCameraInfo> list = new List<VsCameraInfo>();

        public VsCameraInfoList() {
        }

        /// <summary>
        /// カメラ情報リストを取得します。
        /// </summary>
        public List<VsCameraInfo> List {
            get { return this.list; }
        }

        /// <summary>
        /// カメラ情報リストを読み込みます。
        /// </summary>
        /// <param name="folderName">カメラ DLL が格納されているフォルダを指定します。</param>
        /// <returns>カメラ情報数</returns>
        public unsafe int Load(string folderName) {
            // UTF-16 copy of the folder name, freed in the finally block even when the DLL call or
            // a copy throws.
            IntPtr pFolderName = Marshal.StringToHGlobalUni(folderName);
            try {
                VsCameraDLL.VsCameraInfoList infoList;
                // The DLL fills the struct, and its Count bounds the loop below, so a zero count
                // leaves the list unchanged.
                VsCameraDLL.VsCamGetCameraInfoList(pFolderName, &infoList);
                for(int i = 0; i < infoList.Count; i++) {
                    VsCameraInfo item = new VsCameraInfo(VsCameraDLL.VsCamGetCameraInfoByIndex(&infoList, i));
                    this.list.Add(item);
                }
                // The total after appending, not the number just read: loading three cameras twice
                // returns 6.
                return this.list.Count;
            }
            finally {
                Marshal.FreeHGlobal(pFolderName);
            }
        }
    }

    /// <summary>
    /// カメラ情報を表します。
    /// </summary>
    public class VsCameraInfo : IDisposable {
        /// <summary>
        /// The field initialiser runs before either constructor body, so the copy in the internal
        /// constructor always has a target.
        /// </summary>
        private IntPtr cameraInfo = Marshal.AllocHGlobal(VSAPI.VsCameraInfoSize);   // C++参照

        /// <summary>
        /// VsCameraInfoクラスのインスタンスを初期化します。
        /// </summary>
        public VsCameraInfo() {
        }

        /// <summary>
        /// 使用されたリソースを解放します。
        /// </summary>
        public void Dispose() {
            // Zeroing the pointer makes a second Dispose do nothing; the properties read this
            // block, so they can only be used before Dispose.
            if(this.cameraInfo != IntPtr.Zero) {
                Marshal.FreeHGlobal(this.cameraInfo);
                this.cameraInfo = IntPtr.Zero;
            }
        }

        internal VsCameraInfo(IntPtr p) {
            // Copies exactly VsCameraInfoSize bytes, so p must point at a full native info block.
            Kernel32.CopyMemory(this.cameraInfo, p, (uint)VSAPI.VsCameraInfoSize);
        }

        /// <summary>
        /// カメラ対応タイプを取得します。
        /// </summary>
        public VsCameraTypes Type {
            get {
                // Each property marshals the whole struct again and keeps one field.
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                return info.Type;
            }
        }

        /// <summary>
        /// カメラの属するドキュメントファイルのパスを取得します。
        /// </summary>
        public string FilePath {
            get {
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                // FileName is decoded as UTF-16, while the other text fields are decoded as ASCII.
                return ByteUtil.UnicodeBytesToString(info.FileName);
            }
        }

        /// <summary>
        /// カメラの対応デバイス名を取得します。
        /// </summary>
        public string DeviceName {
            get {
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                return ByteUtil.AsciiBytesToString(info.DeviceName);
            }
        }

        /// <summary>
        /// カメラのドライババージョンを取得します。
        /// </summary>
        public string DllVersion {
            get {
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                return ByteUtil.AsciiBytesToString(info.DllVersion);
            }
        }

        /// <summary>
        /// VsCamera API の対応バージョンを文字列で取得します。
        /// </summary>
        public string ApiVersionStr {
            get {
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                return ByteUtil.AsciiBytesToString(info.ApiVersionStr);
            }
        }

        /// <summary>
        /// VsCamera API の対応バージョンを整数値で取得します。
        /// </summary>
        public int ApiVersionNum {
            get {
                VSAPI._VsCameraInfo info = (VSAPI._VsCameraInfo)Marshal.PtrToStructure(cameraInfo, typeof(VSAPI._VsCameraInfo));
                return info.ApiVersionNum;
            }
        }
    }
}
