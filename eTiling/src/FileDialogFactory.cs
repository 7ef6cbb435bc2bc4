/*
 * Builds a new OpenFileDialog on every access of OpenProject for choosing a project file. The
 * filter and title come from localized resources, and both the file and its path must exist.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using eTiling.Resources;

namespace eTiling
{
    internal static class FileDialogFactory
    {
        /// <summary>
        /// プロジェクトを開くためのファイルオープンダイアログを取得します。
        /// </summary>
        public static OpenFileDialog OpenProject
        {
            get
            {
                return new OpenFileDialog()
                {
                    FileName = "",
                    Filter = MessageResource.ProjectFilter,
                    FilterIndex = 1,
                    Title = MessageResource.SelectProect,
                    RestoreDirectory = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                };
            }
        }
    }
}
