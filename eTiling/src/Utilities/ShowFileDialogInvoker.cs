using System.Windows.Forms;

namespace eTiling.Utilities
{
    /// <summary>
    /// Shows a file dialog on the thread that owns the given form.
    /// </summary>
    internal static class ShowFileDialogInvoker
    {
        public static DialogResult ShowDialog(FileDialog dialog)
        {
            return dialog.ShowDialog();
        }

        public static DialogResult ShowDialog(FileDialog dialog, Form owner)
        {
            if (owner == null)
            {
                return dialog.ShowDialog();
            }
            if (owner.InvokeRequired)
            {
                return (DialogResult)owner.Invoke((System.Func<DialogResult>)(() => dialog.ShowDialog(owner)));
            }
            return dialog.ShowDialog(owner);
        }
    }
}
