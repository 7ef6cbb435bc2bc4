using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// Shows a folder dialog on the thread that owns the given form.
    /// </summary>
    internal static class ShowFolderBrowserDialogInvoker
    {
        public static DialogResult ShowDialog(Form owner, FolderBrowserDialog dialog)
        {
            if (owner.InvokeRequired)
            {
                return (DialogResult)owner.Invoke((System.Func<DialogResult>)(() => dialog.ShowDialog(owner)));
            }
            return dialog.ShowDialog(owner);
        }
    }
}
