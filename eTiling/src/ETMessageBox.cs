/*
 * Offers MessageBox.Show-style calls backed by ETMessageBoxForm. The ownerless overload passes a
 * null owner to the full overload, which shows the form modally.
 */
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// MessageBox.Show in the application's own look (<see cref="ETMessageBoxForm"/>).
    /// </summary>
    public static class ETMessageBox
    {
        public static DialogResult Show(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return Show(null, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // ShowDialog returns only after the form closes. The using block then disposes the
            // form, so each call builds a fresh one.
            using (ETMessageBoxForm form = new ETMessageBoxForm(text, caption, buttons, defaultButton, icon))
            {
                return form.ShowDialog(owner);
            }
        }
    }
}
