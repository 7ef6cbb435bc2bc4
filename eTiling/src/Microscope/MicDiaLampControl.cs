/*
 * Binds a diascopic lamp device to a panel with an on/off check box, a voltage slider, a numeric
 * box, and step and preset buttons. After SetDevice, callers run UpdateDiaInformation to size the
 * slider and numeric box from the device's limits, then UpdateDiaLampStatus to show the current
 * state. SetDeviceEventHandller hooks the device events, and those events route back into
 * UpdateDiaLampStatus. User actions go the other way: each handler writes to the device or calls
 * one of its commands, and on failure shows a warning. For the check box, numeric box and slider
 * it also re-reads the device state. The isUpdating flag keeps values written by the refresh
 * methods from being sent back to the device.
 */
using eTiling.CustomControls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.Microscope
{
    public partial class MicDiaLampControl : UserControl
    {
        /// <summary>
        /// True while a refresh method is writing to the controls. Every user handler returns early
        /// while it is set, because setting Checked or Value raises CheckedChanged or ValueChanged
        /// just as a user edit would.
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// Lamp on and off icons are shared by all instances: the first constructor loads and
        /// scales them, and later instances reuse them.
        /// </summary>
        private static Bitmap onImage = null;
        private static Bitmap offImage = null;
        public MicDiaLampControl()
        {
            InitializeComponent();
            
            // Only onImage is tested, since both images are assigned together just below.
            if (onImage == null)
            {
                onImage = (Bitmap)ApplicationScale.ScaleImage(Properties.Resources.dia_on);
                offImage = (Bitmap)ApplicationScale.ScaleImage(Properties.Resources.dia_off);
            }            
        }
        /// <summary>
        /// Set by SetDevice and read once into a local by each method. Null means no device: the
        /// refresh methods disable or leave the panel, and the handlers return.
        /// </summary>
        IDiaLamp DiaLamp { get; set; }

        /// <summary>
        /// Assigns the device to use
        /// </summary>
        /// <param name="device"></param>
        internal void SetDevice(IDiaLamp device)
        {
            this.DiaLamp = device;
        }
        // After add the device's event,set it false.After delete the device event,set it as true.
        public void SetDeviceEventHandller(bool _isDelete)
        {
            // SetDevice must come first, or nothing is subscribed or removed. Each call with false
            // adds the handlers once more, so calls should pair a false with a later true.
            if (this.DiaLamp != null)
            {
                IDiaLamp device = this.DiaLamp;
                if (!_isDelete)
                {
                    device.DiaLampStateChanged += DiaLampStateChanged;
                    device.DiaVoltageChanged += DiaVoltageChanged;
                }
                else
                {
                    device.DiaLampStateChanged -= DiaLampStateChanged;
                    device.DiaVoltageChanged -= DiaVoltageChanged;
                }
            }

        }


        /// <summary>
        /// Updates the information of the part specific to the Diascopic light part
        /// </summary>
        public void UpdateDiaInformation()
        {
            // The previous flag is saved and restored in finally rather than cleared. A call made
            // inside another refresh therefore leaves that refresh's suppression on, including on
            // the early return below.
            bool bOldUpdateFlag = this.isUpdating;
            try
            {
                this.isUpdating = true;

                IDiaLamp device = this.DiaLamp;

                // A missing or disabled device disables the whole group and leaves the previous
                // ranges in place.
                if (device == null || !device.DiaEnabled)
                {
                    this.grpDiaLamp.Enabled = false;
                    return;
                }
                else
                {
                    this.grpDiaLamp.Enabled = true;
                }

                this.lblDiaVoltageUnit.Text = string.Format("({0})", device.DiaVoltageUnit);

                // The slider works in integer device units and the numeric box in real units.
                // These limits must be set before UpdateDiaLampStatus clamps the current value
                // into them.
                this.trcDiaVoltage.TickFrequency = device.DiaVoltageSliderTickFrequency;
                this.trcDiaVoltage.Minimum = device.DiaVoltageLower;
                this.trcDiaVoltage.Maximum = device.DiaVoltageUpper;
                this.nmrDiaVoltage.Minimum = device.DiaVoltageLowerReal;
                this.nmrDiaVoltage.Maximum = device.DiaVoltageUpperReal;
                this.nmrDiaVoltage.DecimalPlaces = device.DiaVoltageDecimalPlaces;
                // new decimal(10, 0, 0, false, 1) is 1.0 (10 at scale 1), so one numeric step
                // equals one slider unit. With DiaValuePerUnit 10 the increment is 0.1.
                this.nmrDiaVoltage.Increment = new decimal(10, 0, 0, false, 1) / device.DiaValuePerUnit;
            }
            finally
            {
                this.isUpdating = bOldUpdateFlag;
            }
        }

        /// <summary>
        /// Updates the status of the part specific to the Diascopic light part
        /// </summary>
        public void UpdateDiaLampStatus()
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;

            bool bOldUpdateFlag = this.isUpdating;
            try
            {
                this.isUpdating = true;

                // The group's enable state follows the device on each refresh. Unlike
                // UpdateDiaInformation, this method does not return when the device is disabled,
                // so the check box is still refreshed.
                this.grpDiaLamp.Enabled = device.DiaEnabled;

                bool isOn = device.IsDiaLampOn;
                this.chkDiaLamp.Checked = isOn;

                // When the lamp is on, every voltage control is enabled and filled from the
                // device. When it is off, they are disabled and keep their last values.
                if (isOn)
                {
                    this.chkDiaLamp.Checked = true;
                    this.chkDiaLamp.Image = onImage;
                    this.nmrDiaVoltage.Enabled = true;
                    this.lblDiaVoltageUnit.Enabled = true;
                    this.trcDiaVoltage.Enabled = true;
                    this.btnDiaVoltageDec.Enabled = true;
                    this.btnDiaVoltagePreset.Enabled = true;
                    this.btnDiaVoltageInc.Enabled = true;

                    int intDiaVoltage = device.DiaVoltage;
                    // The real value is raw units divided by DiaValuePerUnit: a DiaVoltage of 65
                    // at 10 per unit shows 6.5.
                    decimal nmrDiaVoltage = ((decimal)intDiaVoltage / device.DiaValuePerUnit);

                    // Both values are clamped, because setting NumericUpDown.Value or
                    // TrackBar.Value outside Minimum..Maximum throws ArgumentOutOfRangeException.
                    // For example, with a slider maximum of 120, a raw 130 shows as 120.
                    this.nmrDiaVoltage.Value = Math.Max(Math.Min(nmrDiaVoltage, this.nmrDiaVoltage.Maximum), this.nmrDiaVoltage.Minimum);
                    this.trcDiaVoltage.Value = Math.Max(Math.Min(intDiaVoltage, this.trcDiaVoltage.Maximum), this.trcDiaVoltage.Minimum);
                    // The step buttons are disabled at the ends of the slider range, overriding
                    // the enable set above.
                    this.btnDiaVoltageDec.Enabled = this.trcDiaVoltage.Value > this.trcDiaVoltage.Minimum;
                    this.btnDiaVoltageInc.Enabled = this.trcDiaVoltage.Value < this.trcDiaVoltage.Maximum;
                }
                else
                {
                    this.chkDiaLamp.Checked = false;
                    this.chkDiaLamp.Image = offImage;
                    this.nmrDiaVoltage.Enabled = false;
                    this.lblDiaVoltageUnit.Enabled = false;
                    this.trcDiaVoltage.Enabled = false;
                    this.btnDiaVoltageDec.Enabled = false;
                    this.btnDiaVoltagePreset.Enabled = false;
                    this.btnDiaVoltageInc.Enabled = false;
                }
            }
            finally
            {
                this.isUpdating = bOldUpdateFlag;
            }
        }
        private void DiaVoltageChanged(object sender, EventArgs e)
        {
            // Refreshes the whole panel on each device voltage event.
            this.UpdateDiaLampStatus();
        }

        private void DiaLampStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the refresh are swallowed here, so the device's event raiser
                // never sees them.
                this.UpdateDiaLampStatus();
            }
            catch { }
        }

        private void chkDiaLamp_CheckedChanged(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            // Returns when UpdateDiaLampStatus sets Checked itself, so only a user click switches
            // the lamp.
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            // The wait cursor covers the device call, and finally restores the previous cursor
            // whether the call succeeds or throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (this.chkDiaLamp.Checked)
                {
                    device.TurnOnDiaLamp();
                }
                else
                {
                    device.TurnOffDiaLamp();
                }
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);

                try
                {
                    // Re-reads the device so the check box shows the lamp's actual state after a
                    // failed switch. Errors here are ignored, since a warning has already been
                    // shown.
                    this.UpdateDiaLampStatus();
                }
                catch { }
            }
            finally
            {
                Cursor.Current = objOldCursor;
            }
        }
        private void nmrDiaVoltage_ValueChanged(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            if (this.isUpdating) return;

            try
            {
                // Sends the value in real units. The slider is not moved here; it catches up only
                // on a later UpdateDiaLampStatus, such as one triggered by DiaVoltageChanged.
                device.DiaVoltageReal = this.nmrDiaVoltage.Value;
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);

                try
                {
                    this.UpdateDiaLampStatus();
                }
                catch { }
            }
        }
        private void trcDiaVoltage_Scroll(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            if (this.isUpdating) return;

            try
            {
                // Scroll is raised only when the user moves the slider, so this sends raw integer
                // units. The numeric box catches up on a later refresh.
                device.DiaVoltage = this.trcDiaVoltage.Value;
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);

                try
                {
                    this.UpdateDiaLampStatus();
                }
                catch { }
            }
        }
        private void btnDiaVoltageDec_Click(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The step size is decided by the device. On error only a warning is shown, and
                // the panel is not re-read, so its display depends on the device's change events.
                device.DecreaseDiaVoltage();
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = objOldCursor;
            }
        }
        private void btnDiaVoltageInc_Click(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.IncreaseDiaVoltage();
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = objOldCursor;
            }
        }
        private void btnDiaVoltagePreset_Click(object sender, EventArgs e)
        {
            IDiaLamp device = this.DiaLamp;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Applies the device's preset voltage; the panel shows it only after a device
                // event triggers a refresh.
                device.PresetDiaVoltage();
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = objOldCursor;
            }
        }

        private void ShowErrorMessage(string message)
        {
            Form form = this.FindForm();
            // The hosting form is the message box owner, and its title is the caption.
            ETMessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
