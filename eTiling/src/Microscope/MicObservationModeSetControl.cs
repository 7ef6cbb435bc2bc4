/*
 * User control that lists a device's observation modes in a drop-down, shows which mode the device
 * is in, and sets the device's mode when the user picks another. A caller attaches the device with
 * SetDevice, subscribes with SetDeviceEventHandller(false), fills the list with
 * UpdateObservationModeInformation, then selects the current mode with
 * UpdateObservationModeStatus. Mode changes made on the device arrive through its
 * ObservationModeChanged event and resync the selection. The isUpdating flag keeps selections made
 * by code from being written back to the device.
 */
using System;
using System.Windows.Forms;

using eTiling.CustomControls;

namespace eTiling.Microscope
{
    public partial class MicObservationModeSetControl : UserControl
    {
        #region ObservationModeItem class

        /// <summary>
        /// Wraps one ObservationMode, so the combo shows its Name and the handler can get the mode
        /// back. A null mode shows as an empty string.
        /// </summary>
        class ObservationModeItem
        {
            private ObservationMode mode;

            public ObservationModeItem(ObservationMode _mode)
            {
                mode = _mode;
            }

            public ObservationMode ObservationMode
            {
                get
                {
                    return mode;
                }
            }

            public override string ToString()
            {
                if (mode == null)
                {
                    return "";
                }

                return mode.Name;
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// True while code changes the combo. It is saved and restored, so nested updates keep the
        /// guard.
        /// </summary>
        private bool isUpdating = false;

        #endregion

        #region Private Properties

        private IObservationModeSet ObservationModeSet { get; set; }

        #endregion

        #region Constructor
        public MicObservationModeSetControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public/Internal Methods

        internal void SetDevice(IObservationModeSet device)
        {
            this.ObservationModeSet = device;
        }

        /// <summary>
        /// Pass false to subscribe and true to unsubscribe. Nothing happens until SetDevice has
        /// given a device.
        /// </summary>
        public void SetDeviceEventHandller(bool _isDelete)
        {
            if (ObservationModeSet != null)
            {
                if (_isDelete == false)
                {
                    ObservationModeSet.ObservationModeChanged += new EventHandler(ObservationModeChanged);
                }
                else
                {
                    ObservationModeSet.ObservationModeChanged -= new EventHandler(ObservationModeChanged);
                }
            }
        }

        /// <summary>
        /// With no device or a null mode list, the group is disabled and the old items are kept. An
        /// empty array gives an enabled group with no items.
        /// </summary>
        public void UpdateObservationModeInformation()
        {
            bool bak = isUpdating;
            try
            {
                isUpdating = true;

                ObservationMode[] modeList = (ObservationModeSet != null) ?
                    ObservationModeSet.ObservationModeList : null;
                if (modeList == null)
                {
                    grpObservationMode.Enabled = false;
                    return;
                }

                cmbObservationMode.Items.Clear();

                foreach (ObservationMode mode in modeList)
                {
                    ObservationModeItem item = new ObservationModeItem(mode);
                    cmbObservationMode.Items.Add(item);
                }

                grpObservationMode.Enabled = true;
            }
            finally
            {
                isUpdating = bak;
            }
        }

        /// <summary>
        /// Matches each item's mode Value against the device's integer mode and selects the first
        /// match. If no item matches, the current selection stays.
        /// </summary>
        public void UpdateObservationModeStatus()
        {
            IObservationModeSet modeSet = ObservationModeSet;
            if (modeSet == null)
            {
                return;
            }

            bool bak = isUpdating;
            try
            {
                isUpdating = true;

                int mode = modeSet.ObservationMode;
                for (int i = 0; i < cmbObservationMode.Items.Count; i++)
                {
                    ObservationMode itemMode = ((ObservationModeItem)cmbObservationMode.Items[i]).ObservationMode;
                    if (itemMode != null && itemMode.Value == mode)
                    {
                        cmbObservationMode.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                isUpdating = bak;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Exceptions are swallowed, so a failed resync does not reach the code raising the device
        /// event.
        /// </summary>
        private void ObservationModeChanged(object sender, System.EventArgs e)
        {
            try
            {
                UpdateObservationModeStatus();
            }
            catch { }
        }

        private void cmbObservationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            IObservationModeSet modeSet = ObservationModeSet;
            if (modeSet == null)
            {
                return;
            }

            // Only user changes reach the device; changes made by the update methods stop here.
            if (isUpdating)
            {
                return;
            }

            Cursor bak = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ObservationModeItem item = (ObservationModeItem)cmbObservationMode.SelectedItem;
                // The device gets the mode's Value, not the combo index.
                modeSet.ObservationMode = item.ObservationMode.Value;
            }
            catch (Exception ex)
            {
                // Shows the error, then reselects the device's actual mode. That reselect has its
                // own catch, so a second failure does not escape the handler.
                ShowErrorMessage(ex.Message);
                try
                {
                    UpdateObservationModeStatus();
                }
                catch { }
            }
            finally
            {
                Cursor.Current = bak;
            }
        }

        private void ShowErrorMessage(string message)
        {
            Form form = this.FindForm();
            ETMessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #endregion
    }
}
