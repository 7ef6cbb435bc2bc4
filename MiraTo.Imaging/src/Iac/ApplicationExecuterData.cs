/*
 * Plain holder for the details of launching an executable: path, command-line arguments, a class
 * name, a property name and a window handle. The properties store and return values as given, with
 * no checks.
 */
using System;

namespace MiraTo.Imaging.Iac
{
    /// <summary>
    /// アプリケーション情報クラス
    /// </summary>
    public partial class ApplicationExecuterData
    {
        private string applicationPath;
        private string commandArgs;
        private string className;
        private string propName;
        /// <summary>
        /// Starts as IntPtr.Zero, so RemoveHWnd reports no handle until it is assigned. The string
        /// fields start as null.
        /// </summary>
        private IntPtr removeHwnd = IntPtr.Zero;

        public ApplicationExecuterData()
        {
        }

        /// <summary>
        /// 実行ファイルのパス
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                return applicationPath;
            }
            set
            {
                applicationPath = value;
            }
        }

        /// <summary>
        /// コマンドライン引数
        /// </summary>
        public string CommandArgs
        {
            get
            {
                return commandArgs;
            }
            set
            {
                commandArgs = value;
            }
        }

        /// <summary>
        /// クラス名
        /// </summary>
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
            }
        }


        /// <summary>
        /// Stored and returned unchanged. Nothing in this class reads it.
        /// </summary>
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
            }
        }


        /// <summary>
        /// The handle value is only kept here. This class neither opens nor closes it.
        /// </summary>
        public IntPtr RemoveHWnd
        {
            get { return removeHwnd; }
            set { removeHwnd = value; }
        }

    }
}
