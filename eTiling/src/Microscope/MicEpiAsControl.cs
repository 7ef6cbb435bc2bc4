/*
 * Connects an epi aperture stop device to a panel with a slider, a numeric box, step buttons and a
 * preset button. SetDevice stores the device. UpdateEpiASInformation then copies the device's
 * limits, unit and step size into the controls, and UpdateEpiASStatus copies in the current
 * opening, clamped to those limits. SetDeviceEventHandller ties the device's change and enable
 * events to UpdateEpiASStatus, while the control handlers write user edits back to the device. The
 * isUpdating flag keeps values written by the refresh methods from being sent back.
 */
using eTiling.CustomControls;
using MiraTo;
using System;
using System.Windows.Forms;

namespace eTiling.Microscope
{
    public partial class MicEpiAsControl : UserControl
    {
        /// <summary>
        /// Set during refreshes so that ValueChanged, raised by programmatic writes to the numeric
        /// box, is not forwarded to the device.
        /// </summary>
        private bool isUpdating;
        public MicEpiAsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until SetDevice. Without a device, the refresh methods disable or skip the panel
        /// and the handlers return.
        /// </summary>
        IEpiApertureStop EpiApertureStop { get; set; }

        /// <summary>
        /// Assigns the device to use
        /// </summary>
        /// <param name="device"></param>
        internal void SetDevice(IEpiApertureStop device)
        {
            this.EpiApertureStop = device;
        }


        /// <summary>
        /// Updates the information of the part specific to the Epi iris part
        /// </summary>
        public void UpdateEpiASInformation()
        {
            // The previous flag is restored in finally, so a refresh nested inside another keeps
            // suppression on, including on the early return.
            bool bOldUpdateFlag = this.isUpdating;
            try
            {
                this.isUpdating = true;

                IEpiApertureStop device = this.EpiApertureStop;

                if (device != null && device.EpiASEnabled)
                {
                    this.grpEpiAS.Enabled = true;
                    // The preset button has its own device flag on top of the group's enable
                    // state.
                    this.btnEpiASPreset.Enabled = device.EpiASPresetEnabled;
                }
                else
                {
                    this.grpEpiAS.Enabled = false;
                }

                // When the device is null the group was just disabled, so this return keeps the
                // device from being used below. Limits from the previous call stay in place.
                if (!this.grpEpiAS.Enabled) return;

                this.lblEpiASUnit.Text = string.Format("({0})", device.EpiASUnit);

                this.trcEpiAS.TickFrequency = device.EpiASSliderTickFrequency;
                this.trcEpiAS.Minimum = device.EpiASLower;
                this.trcEpiAS.Maximum = device.EpiASUpper;
                this.nmrEpiAS.Minimum = device.EpiASLowerReal;
                this.nmrEpiAS.Maximum = device.EpiASUpperReal;
                this.nmrEpiAS.DecimalPlaces = device.EpiASDecimalPlaces;
                // 1.0 divided by EpiASValuePerUnit makes one numeric step equal one slider unit:
                // 10 units per real unit gives 0.1.
                this.nmrEpiAS.Increment = new decimal(10, 0, 0, false, 1) / device.EpiASValuePerUnit;
            }
            finally
            {
                this.isUpdating = bOldUpdateFlag;
            }
        }

        /// <summary>
        /// Updates the status of the part specific to the Epi iris part
        /// </summary>
        public void UpdateEpiASStatus()
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;

            bool bOldUpdateFlag = this.isUpdating;
            try
            {
                this.isUpdating = true;

                // The group's enable state is refreshed each time, but the value refresh below
                // runs even when the device is disabled.
                this.grpEpiAS.Enabled = device.EpiASEnabled;

                if (device.EpiASEnabled)
                {
                    this.btnEpiASPreset.Enabled = device.EpiASPresetEnabled;
                }

                int intEpiAS = device.EpiAS;
                // The real value is raw units divided by EpiASValuePerUnit: an EpiAS of 34 at 10
                // per unit shows 3.4.
                decimal nmrAs = ((decimal)intEpiAS / device.EpiASValuePerUnit);

                // Clamping is needed because NumericUpDown and TrackBar throw
                // ArgumentOutOfRangeException on values outside Minimum..Maximum. Those limits
                // come from UpdateEpiASInformation, so that method should run first.
                this.nmrEpiAS.Value = Math.Max(Math.Min(nmrAs, this.nmrEpiAS.Maximum), this.nmrEpiAS.Minimum);
                this.trcEpiAS.Value = Math.Max(Math.Min(intEpiAS, this.trcEpiAS.Maximum), this.trcEpiAS.Minimum);
                // The step buttons are disabled at the ends of the slider range.
                this.btnEpiASDec.Enabled = this.trcEpiAS.Value > this.trcEpiAS.Minimum;
                this.btnEpiASInc.Enabled = this.trcEpiAS.Value < this.trcEpiAS.Maximum;
            }
            finally
            {
                this.isUpdating = bOldUpdateFlag;
            }
        }

        // After add the device's event,set it false.After delete the device event,set it as true.
        public void SetDeviceEventHandller(bool _isDelete)
        {
            // SetDevice must come first. Each call with false adds another subscription, so it
            // should be paired with a call with true to remove it.
            if (this.EpiApertureStop != null)
            {
                IEpiApertureStop device = this.EpiApertureStop;
                if (!_isDelete)
                {
                    device.EpiASChanged += EpiASChanged;
                    device.EpiASEnableChanged += EpiASEnableChanged;
                }
                else
                {
                    device.EpiASChanged -= EpiASChanged;
                    device.EpiASEnableChanged -= EpiASEnableChanged;
                }
            }
        }
        private void EpiASChanged(object sender, EventArgs e)
        {
            // Both device event handlers refresh through UpdateEpiASStatus and swallow its
            // exceptions, so none reach the device's event raiser.
            try
            {
                this.UpdateEpiASStatus();
            }
            catch
            {
            }
        }

        private void EpiASEnableChanged(object sender, EventArgs e)
        {
            try
            {
                this.UpdateEpiASStatus();
            }
            catch
            {
            }
        }
        private void nmrEpiAS_ValueChanged(object sender, EventArgs e)
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;
            if (this.isUpdating) return;

            try
            {
                // Writes the real value. On error the panel re-reads the device so the controls
                // show its actual opening, and errors from that refresh are ignored.
                device.EpiASReal = this.nmrEpiAS.Value;
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);

                try
                {
                    this.UpdateEpiASStatus();
                }
                catch { }
            }
        }
        private void trcEpiAS_Scroll(object sender, EventArgs e)
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;
            if (this.isUpdating) return;

            try
            {
                // Scroll is raised only by user moves, so this sends the raw integer opening.
                device.EpiAS = this.trcEpiAS.Value;
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage(ex.Message);

                try
                {
                    this.UpdateEpiASStatus();
                }
                catch { }
            }
        }
        private void btnEpiASDec_Click(object sender, EventArgs e)
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The step size is decided by the device; the panel updates only through
                // EpiASChanged, not here.
                device.DecreaseEpiAS();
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
        private void btnEpiASInc_Click(object sender, EventArgs e)
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.IncreaseEpiAS();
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
        private void btnEpiASPreset_Click(object sender, EventArgs e)
        {
            IEpiApertureStop device = this.EpiApertureStop;

            if (device == null) return;
            if (this.isUpdating) return;

            Cursor objOldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.PresetEpiAS();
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
            // The warning is shown with the hosting form as owner and its title as caption.
            ETMessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
