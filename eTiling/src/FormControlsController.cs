/*
 * Temporarily disables every control on a form except one. It walks from that control up through
 * its parents to the form, disabling each sibling met on the way and recording its previous
 * Enabled state. ReleaseDisableControl puts those states back and empties the record, so each
 * disable should be followed by a release before the next.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace eTiling
{
    class FormControlsController
    {
        private Form form = null;

        private Dictionary<Control, bool> backupControlEnable = new Dictionary<Control, bool>();

        public FormControlsController(Form _form)
        {
            this.form = _form;
        }

        public void DisableControl( Control _enableControl)
        {
            // Clearing here discards any record not yet released, whose states could then no
            // longer be restored.
            this.backupControlEnable.Clear();

            DisableControl(_enableControl.Parent, _enableControl);
        }

        public void ReleaseDisableControl()
        {
            foreach (KeyValuePair<Control,bool> kvp in this.backupControlEnable)
            {
                kvp.Key.Enabled = kvp.Value;
            }

            this.backupControlEnable.Clear();
        }


        public void DisableControl(Control _parentControl, Control _enableControl)
        {
            foreach (Control ctrl in _parentControl.Controls)
            {
                if (ctrl != _enableControl)
                {
                    this.backupControlEnable.Add(ctrl, ctrl.Enabled);
                    ctrl.Enabled = false;
                }
            }

            if (_parentControl == this.form)
            {
                return;
            }
            DisableControl(_parentControl.Parent, _parentControl);
        }

    }
}
