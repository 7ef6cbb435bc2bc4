/*
 * Sends an image file or in-memory image data to a running WinROOF or LuminaVision window through
 * MiraTo IAC transfers. Before each transfer it builds the executer data, choosing the window
 * class name from the executable path. Without a path, the WinROOF 8 class name is used. With a
 * path, a file name containing "luminavision" selects LuminaVision, and otherwise the class
 * depends on whether WRCore.dll sits beside the executable. Both SendImage overloads discard any
 * exception.
 */
using System;
using System.IO;
using MiraTo.Imaging;
using MiraTo.Imaging.Iac;

namespace eTiling
{
    /// <summary>
    /// WinRoofNChOpNXĝ߂̃NX
    /// </summary>
    internal class WinRoof
    {
        /// <summary>
        /// WinRoof8ĕiیҁjĂ邩𔻒
        /// </summary>
        private static readonly string WRCoreDllName = "WRCore.dll";

        /// <summary>
        /// WinRoof8̃NX
        /// </summary>
        private static readonly string WinROOF8ClassName = "WinROOF7";
        /// <summary>
        /// WinRoofJ̃NX
        /// </summary>
        private static readonly string WinROOFClassName = "WinROOF";

        /// <summary>
        /// WinRoofpX
        /// </summary>
        readonly string winRoofPath;

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="_winRoofPath">WinRoofpX</param>
        public WinRoof(string _winRoofPath)
        {
            this.winRoofPath = _winRoofPath;
        }

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <remarks>
        /// WinRoofɉׂ邶ȂďꍇɎgp
        /// </remarks>
        public WinRoof()
        {
            this.winRoofPath = null;
        }

        /// <summary>
        /// WinROOF邩tH_p𔻒肷B
        /// </summary>
        /// <param name="_fileName">t@C</param>
        /// <returns>WinROOFȂtrue;WinROOFȂfalse</returns>
        public static bool IsWinRoof(string _fileName)
        {
            // The check is a case-insensitive substring test on the file name only. For example,
            // "C:\\WinROOF\\app.exe" gives "app.exe" and returns false.
            return Path.GetFileName(_fileName).ToLower().Contains("winroof");
        }

        /// <summary>
        /// LuminaVision邩tH_p𔻒肷B
        /// </summary>
        /// <param name="_fileName">t@C</param>
        /// <returns>LuminaVisionȂtrue;WinROOFȂfalse</returns>
        public static bool IsLuminaVision(string _fileName)
        {
            return Path.GetFileName(_fileName).ToLower().Contains("luminavision");
        }

        /// <summary>
        /// WinROOFɉ摜f[^𑗂
        /// </summary>
        /// <param name="data">摜f[^</param>
        public void SendImage(Img2TransferApplicationData data)
        {
            // Any failure is discarded, so the caller gets no sign of whether the transfer
            // happened.
            try
            {
                // WinROOF̎sft@C擾
                ApplicationExecuterData appExecData = GetApplicationExecuterData(winRoofPath);

                Img2ApplicationDataTransfer transfer = new Img2ApplicationDataTransfer();
                transfer.Transfer(appExecData, data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// WINROOFɉ摜t@C𑗂
        /// </summary>
        /// <param name="fileName">t@CpX</param>
        public void SendImage(string fileName)
        {
            try
            {
                // IAC 
                FileTransferApplicationData data = new FileTransferApplicationData();
                data.FileName = fileName;
                // WinROOF̎sft@C擾
                ApplicationExecuterData appExecData = GetApplicationExecuterData(winRoofPath);
                FileApplicationDataTransfer transfer = new FileApplicationDataTransfer();
                transfer.Transfer(appExecData, data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// WinROOFNXC
        /// </summary>
        private string GetClassName(string appPath)
        {
            // Used as is whenever the object was built without a path.
            string className = WinROOF8ClassName;

            // WinROOF8̃NX
            if (winRoofPath != null)
            {
                if (WinRoof.IsLuminaVision(Path.GetFileName(appPath)))
                {
                    className = "LuminaVision";
                }
                else if (this.IsWinRoof8(appPath) == false)
                {
                    className = WinROOFClassName;
                }
            }

            return className;
        }

        /// <summary>
        /// v̎sҁifô̎scD
        /// </summary>
        /// <param name="exePath">WinROOF̎sft@CpX</param>
        /// <returns>̎sҔo</returns>
        private ApplicationExecuterData GetApplicationExecuterData(string exePath)
        {
            // @̃NXC 
            string className = this.GetClassName(exePath);

            return new ApplicationExecuterData()
            {
                ApplicationPath = exePath,
                ClassName = className,
                ShowWindow = true,
                Synchronize = false,
                WaitTime = 30000               // 30ba70bsj̒
            };
        }

        /// <summary>
        /// WinRoof8ɓĂtH_փpXw肵tϐ̃WinRoof@Çé
        /// </summary>
        /// <param name="winRoofFileName">WinRoofpX</param>
        private bool IsWinRoof8(string winRoofFileName)
        {
            // WinRoof̃fBNgEnCuyƃODLL ʒuł邱Ƃ𔻒肷磌 C͂Ȃ
            string dir = Path.GetDirectoryName(winRoofFileName);
            // The directory and the DLL name are joined with a backslash; the DLL's presence
            // selects the WinROOF 8 class, and its absence selects the older class.
            if (!File.Exists(string.Format("{0}\\{1}", dir, WRCoreDllName)))
            {
                // WinROOF8̃f@o[WCꍇ͏Ȃ
                return false;
            }

            return true;
        }
    }
}
