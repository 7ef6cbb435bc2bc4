/*
 * User control that shows a nosepiece device's lenses in a drop-down and moves the nosepiece when
 * the user picks a lens or presses forward or reverse. A caller attaches the device with
 * SetDevice, fills the list with UpdateNosepieceInformation, then selects the current lens with
 * UpdateNosepieceStatus. SetDeviceEventHandller subscribes to the device's position event, whose
 * handler resyncs the selection and re-raises NosepiecePositionChanged to this control's
 * listeners. The isUpdating flag marks selection changes made by code, so the combo handler does
 * not send them back to the device. When the device is not controllable, the buttons and combo are
 * hidden and a label in the same place shows the lens text.
 */
using System;
using System.Windows.Forms;
using eTiling.CustomControls;
using eTiling.Resources;

namespace eTiling.Microscope
{
    public partial class MicNosepieceControl : UserControl
    {
        #region NosepieceItem class

        /// <summary>
        /// Wraps one Lens, so the combo shows it through ToString and handlers can get the lens
        /// back from the selected item.
        /// </summary>
        class NosepieceItem
        {
            private Lens lens;

            public NosepieceItem(Lens _lens)
            {
                lens = _lens;
            }

            public Lens Lens
            {
                get
                {
                    return lens;
                }
            }

            /// <summary>
            /// Builds "No : x mag". For example, No 2 with Magnification 10 gives "2 :  x 10", and
            /// 2.5 gives "2 :  x 2.5", since "0.#" keeps at most one decimal. A null or disabled
            /// lens shows "----", and a magnification of zero or less shows "No : ----".
            /// </summary>
            public override string ToString()
            {
                if ((lens == null) || !lens.Enabled)
                {
                    return "----";
                }

                double mag = lens.Magnification;
                string magString = (mag > 0.0) ? " x " + mag.ToString("0.#") : "----";
                int number = lens.No;

                return string.Format("{0} : {1}", number, magString);
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// True while code changes the combo. Each method saves and restores it instead of clearing
        /// it, so a nested update does not end an outer guard early.
        /// </summary>
        private bool isUpdating = false;

        #endregion

        #region Private Properties

        private INosepiece Nosepiece { get; set; }

        #endregion

        #region Constructor
        public MicNosepieceControl()
        {
            InitializeComponent();

            // Places the read-only label exactly over the combo, so the two can be swapped in
            // place.
            lblNosepieceReadonly.Bounds = cmbNosepiece.Bounds;
        }

        #endregion

        #region Public/Internal Methods

        internal void SetDevice(INosepiece device)
        {
            this.Nosepiece = device;
        }

        public event EventHandler NosepiecePositionChanged;

        /// <summary>
        /// Pass false to subscribe and true to unsubscribe. Nothing happens without a device, so
        /// this must follow SetDevice. Removal works because a delegate to the same method on the
        /// same instance compares equal.
        /// </summary>
        public void SetDeviceEventHandller(bool _isDelete)
        {
            if (Nosepiece != null)
            {
                if (_isDelete == false)
                {
                    Nosepiece.NosepiecePositionChanged += new EventHandler(device_NosepiecePositionChanged);
                }
                else
                {
                    Nosepiece.NosepiecePositionChanged -= new EventHandler(device_NosepiecePositionChanged);
                }
            }
        }

        /// <summary>
        /// If the device is missing or disabled, the group is disabled and the old items are kept.
        /// Otherwise the list is rebuilt, which clears the selection, so UpdateNosepieceStatus must
        /// follow to select the current lens.
        /// </summary>
        public void UpdateNosepieceInformation()
        {
            bool bak = isUpdating;
            try
            {
                isUpdating = true;

                INosepiece nosepiece = Nosepiece;
                if ((nosepiece == null) || (nosepiece.NosepieceEnabled == false))
                {
                    grpNosepiece.Enabled = false;
                    return;
                }

                cmbNosepiece.Items.Clear();

                foreach (Lens lens in nosepiece.Lenses)
                {
                    NosepieceItem item = new NosepieceItem(lens);
                    cmbNosepiece.Items.Add(item);
                }

                grpNosepiece.Enabled = true;
                btnNosepieceForward.Visible = nosepiece.NosepieceControllable;
                btnNosepieceReverse.Visible = nosepiece.NosepieceControllable;

                cmbNosepiece.Enabled = nosepiece.NosepieceControllable;
                if (nosepiece.NosepieceControllable)
                {
                    lblNosepieceReadonly.Visible = false;
                    cmbNosepiece.Visible = true;
                }
                else
                {
                    cmbNosepiece.Visible = false;
                    lblNosepieceReadonly.BringToFront();
                    // The combo was just refilled with no selection, so this text is empty at
                    // first. The label gets the lens text once a selection is made, because
                    // cmbNosepiece_SelectedIndexChanged copies the combo text on every change.
                    lblNosepieceReadonly.Text = cmbNosepiece.Text;
                    lblNosepieceReadonly.Visible = true;
                    lblNosepieceReadonly.Refresh();
                }
            }
            finally
            {
                isUpdating = bak;
            }
        }

        /// <summary>
        /// Selects the first item whose lens No equals the device position; for example, position 3
        /// selects the first lens numbered 3. If no item matches, the selection stays as it was.
        /// The group's enabled state always follows the device.
        /// </summary>
        public void UpdateNosepieceStatus()
        {
            INosepiece nosepiece = Nosepiece;
            if (nosepiece == null)
            {
                return;
            }

            bool bak = isUpdating;
            try
            {
                isUpdating = true;

                grpNosepiece.Enabled = nosepiece.NosepieceEnabled;

                int position = nosepiece.NosepiecePosition;
                for (int i = 0; i < cmbNosepiece.Items.Count; i++)
                {
                    Lens itemLens = ((NosepieceItem)cmbNosepiece.Items[i]).Lens;
                    if ((itemLens != null) && (itemLens.No == position))
                    {
                        cmbNosepiece.SelectedIndex = i;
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
        /// Exceptions from the resync or from listeners are swallowed, so they do not reach the
        /// code raising the device event.
        /// </summary>
        private void device_NosepiecePositionChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateNosepieceStatus();
                if (NosepiecePositionChanged != null)
                {
                    NosepiecePositionChanged(this, EventArgs.Empty);
                }
            }
            catch { }
        }

        private void btnNosepieceForward_Click(object sender, EventArgs e)
        {
            INosepiece nosepiece = Nosepiece;
            if (nosepiece == null)
            {
                return;
            }

            // Shows the wait cursor during the blocking device call, and the finally block
            // restores the cursor even if the call throws.
            Cursor bak = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                nosepiece.ForwardNosepiece();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = bak;
            }
        }

        private void btnNosepieceReverse_Click(object sender, EventArgs e)
        {
            INosepiece nosepiece = Nosepiece;
            if (nosepiece == null)
            {
                return;
            }

            if (isUpdating)
            {
                return;
            }

            Cursor bak = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                nosepiece.ReverseNosepiece();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = bak;
            }
        }

        /// <summary>
        /// The label is updated before the guards, so it mirrors the combo during code updates and
        /// in read-only mode as well.
        /// </summary>
        private void cmbNosepiece_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblNosepieceReadonly.Text = cmbNosepiece.Text;

            INosepiece nosepiece = Nosepiece;
            if (nosepiece == null)
            {
                return;
            }

            if (isUpdating)
            {
                return;
            }

            Cursor bak = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // An entry shown as "----" (a null or disabled lens) sends nothing to the device.
                NosepieceItem item = (NosepieceItem)cmbNosepiece.SelectedItem;
                if ((item != null) && (item.Lens != null) && item.Lens.Enabled)
                {
                    try
                    {
                        nosepiece.NosepiecePosition = item.Lens.No;
                    }
                    catch (MicroscopeException ex)
                    {
                        string message = MessageResource.MicroscopeError + "\n" + ex.Message;
                        ShowErrorMessage(message);
                        // After a failed move, the selection is set back to the device's real
                        // position. isUpdating keeps that reselect from re-entering this handler.
                        UpdateNosepieceStatus();
                    }
                    catch (Exception ex)
                    {
                        ShowErrorMessage(ex.Message);
                        UpdateNosepieceStatus();
                    }
                }
                else
                {
                    // 選択できないので、元の位置に戻す。
                    UpdateNosepieceStatus();
                }
            }
            catch { }
            finally
            {
                Cursor.Current = bak;
            }
        }

        /// <summary>
        /// Uses the containing form as owner and its caption as the title, so the control must be
        /// placed on a form.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            Form form = this.FindForm();
            ETMessageBox.Show(form, message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #endregion
    }
}
