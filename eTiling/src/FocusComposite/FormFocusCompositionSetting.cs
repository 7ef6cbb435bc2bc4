using System;
using System.Windows.Forms;

namespace eTiling.FocusComposite
{
    /// <summary>
    /// Setting of the focus composition: the window over which the sharpness of each pixel is
    /// summed. OK keeps it for the compositions that start after it.
    /// </summary>
    public partial class FormFocusCompositionSetting : Form
    {
        public FormFocusCompositionSetting()
        {
            this.InitializeComponent();
            this.numericFocusWindow.Value = VsfFocusComposition.FocusWindowSize;
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        // The buttons close the window themselves, so that it works shown with or without a
        // modal loop.
        private void buttonOK_Click(object sender, EventArgs e)
        {
            VsfFocusComposition.FocusWindowSize = (int)this.numericFocusWindow.Value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
