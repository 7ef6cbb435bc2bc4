/*
 * Edits how a group is placed, either as a grid set by X/Y pitch and group counts or as a list of
 * relative positions typed into a table. The caller sets the properties before showing the dialog
 * and reads them back after it returns OK. The radio buttons and the table selection both call
 * EnableControls, which enables only the inputs for the chosen mode. buttonOK_Click checks only
 * the active mode's inputs and sets DialogResult to OK only when every check passes; in relative
 * mode it also rebuilds the list that RelativePositions returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using eTiling.Resources;

namespace eTiling.Stage
{
    internal partial class FormStageGroupSetting : Form
    {
        /// <summary>
        /// Pitch values are shown with four decimals, so 1.5 appears as "1.5000".
        /// </summary>
        private readonly string DoubleTextFormat = "0.0000";

        /// <summary>
        /// Cleared and refilled from the table rows each time OK is pressed in relative-position
        /// mode.
        /// </summary>
        private List<RelativePosition> relPositions = new List<RelativePosition>();
     
        /// <summary>
        /// The name column holds free text and is skipped by cell validation; columns 0 and 1 hold
        /// X and Y.
        /// </summary>
        private const int NameColIndex = 2;

        public FormStageGroupSetting()
        {
            // Must run first so the controls exist before the font and scaling are applied to
            // them.
            InitializeComponent();
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        public GroupPlacement.Modes Mode
        {
            // Any state other than pitch being checked, including neither button checked, reports
            // RelativePosition.
            get
            {
                if (radioPitch.Checked)
                    return GroupPlacement.Modes.Pitch;

                return GroupPlacement.Modes.RelativePosition;
            }
            set
            {
                // Enum values other than these two leave both radio buttons unchanged.
                switch (value)
                {
                    case GroupPlacement.Modes.Pitch:
                        {
                            radioPitch.Checked = true;
                        }
                        break;

                    case GroupPlacement.Modes.RelativePosition:
                        {
                            radioRelativePosition.Checked = true;
                        }
                        break;
                }
            }
        }

        public double PitchX
        {
            get { return Convert.ToDouble(this.textPitchX.Text); }
            set { this.textPitchX.Text = value.ToString(DoubleTextFormat); }
        }

        public double PitchY
        {
            get { return Convert.ToDouble(this.textPitchY.Text); }
            set { this.textPitchY.Text = value.ToString(DoubleTextFormat); }
        }

        public int NoXDirectionGroups
        {
            // Convert.ToInt32 throws on non-integer text; OK also rejects zero and negative
            // counts.
            get { return Convert.ToInt32(this.textNoXDirection.Text); }
            set { this.textNoXDirection.Text = value.ToString(); }
        }

        public int NoYDirectionGroups
        {
            get { return Convert.ToInt32(this.textNoYDirection.Text); }
            set { this.textNoYDirection.Text = value.ToString(); }
        }

        public List<RelativePosition> RelativePositions
        {
            get { return relPositions; }
            // Appends one row per item to the table with X and Y at three decimals, without
            // clearing existing rows; the list passed in is not stored, and the getter returns
            // only what OK built.
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    this.dataGridViewRelPositions.Rows.Add(new object[] {value[i].X.ToString("0.000"),value[i].Y.ToString("0.000"), value[i].Name});
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Refreshes enabled states after the form is shown, so they match a Mode set before
            // loading.
            EnableControls();
        }

        /// <summary>
        /// If neither radio button is checked, both control groups keep their current Enabled
        /// state.
        /// </summary>
        private void EnableControls()
        {
            this.SuspendLayout();

            Control[] controlsPitch = {  label1, label2, label3, label4, this.textPitchX,
                                         this.textPitchY, this.textNoXDirection, this.textNoYDirection };

            Control[] controlsRelPos = { this.buttonDelete, this.dataGridViewRelPositions };

            if (radioPitch.Checked)
            {
                foreach (Control c in controlsPitch)
                {
                    c.Enabled = true;
                }

                foreach (Control c in controlsRelPos)
                {
                    c.Enabled = false;
                }
            }
            else if (radioRelativePosition.Checked)
            {
                foreach (Control c in controlsPitch)
                {
                    c.Enabled = false;
                }

                foreach (Control c in controlsRelPos)
                {
                    c.Enabled = true;
                }
            }

            // Delete is enabled only when a selected row has an X or Y value, so a fully empty row
            // such as the table's blank new row does not count; this assignment overrides the
            // value set above.
            bool isDeletable = false;
            foreach (DataGridViewRow row in this.dataGridViewRelPositions.SelectedRows)
            {
                if (row.Cells[0].Value != null || row.Cells[1].Value != null)
                {
                    isDeletable = true;
                    break;
                }
            }

            this.buttonDelete.Enabled = isDeletable; 

            this.ResumeLayout();
        }

        private void SelectAll(TextBox tb)
        {
            tb.Focus();
            tb.SelectAll();
        }

        /// <summary>
        /// Accepts any number, including zero and negatives; on failure it shows an error and
        /// focuses the box with its text selected.
        /// </summary>
        private bool ValidatePitch(TextBox tb, out double pitch)
        {
            bool cancel = true;
            if (double.TryParse(tb.Text, out pitch))
            {
                cancel = false;
            }

            if (cancel)
            {
                ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.SelectAll(tb);
            }

            return !cancel;
        }

        private bool ValidateNoDirection(TextBox tb, out int no)
        {
            bool cancel = true;
            if (int.TryParse(tb.Text, out no))
            {
                // Parsed counts must be positive, so "0" and "-2" fail just like "abc".
                cancel = no <= 0;
            }

            if (cancel)
            {
                ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.SelectAll(tb);
            }

            return !cancel;
        }

        private void radioPitch_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void radioRelativePosition_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection rows = this.dataGridViewRelPositions.SelectedRows;

            // Rows with neither X nor Y, such as the blank new row, are skipped; each remaining
            // row is removed by its current index.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (rows[i].Cells[0].Value != null || rows[i].Cells[1].Value != null)
                    this.dataGridViewRelPositions.Rows.RemoveAt(rows[i].Index);
            }
        }

        private void dataGridViewRelPositions_SelectionChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void dataGridViewRelPositions_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // The name column accepts any text.
            if (e.ColumnIndex == NameColIndex) return;

            string val = e.FormattedValue.ToString();
            // An empty cell passes only in the last row, the table's blank new row; an empty cell
            // anywhere else fails parsing below.
            if (e.RowIndex == dataGridViewRelPositions.Rows.Count - 1 && val.Length == 0)
                return; // last row

            double v = 0;
            if (!double.TryParse(e.FormattedValue.ToString(), out v))
            {
                // Cancelling keeps the user in the cell until it holds a number.
                e.Cancel = true;

                ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // buttonOK has DialogResult OK, which would close the form; resetting it first keeps
            // the dialog open on every early return below.
            this.DialogResult = System.Windows.Forms.DialogResult.None;

            // Pitch values are parsed only to check them and are then discarded; the caller reads
            // them later through the properties.
            if (this.radioPitch.Checked)
            {
                double pitchX = 0;
                if (!ValidatePitch(this.textPitchX, out pitchX)) return;

                double pitchY = 0;
                if (!ValidatePitch(this.textPitchY, out pitchY)) return;

                int numX = 0;
                if (!ValidateNoDirection(this.textNoXDirection, out numX)) return;

                int numY = 0;
                if (!ValidateNoDirection(this.textNoYDirection, out numY)) return;
            }

            if (this.radioRelativePosition.Checked)
            {
                this.relPositions.Clear();

                for (int i = 0; i < this.dataGridViewRelPositions.Rows.Count; i++)
                {
                    DataGridViewRow row = this.dataGridViewRelPositions.Rows[i];
                    Object xObj = row.Cells[0].Value;
                    Object yObj = row.Cells[1].Value;

                    // Rows with both X and Y empty are ignored; a row with only one of them filled
                    // stops with an error.
                    if (xObj != null || yObj != null)
                    {
                        double x = 0;
                        if (xObj == null
                          || !double.TryParse(xObj.ToString(), out x))
                        {
                            ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error,
                             MessageBoxButtons.OK, MessageBoxIcon.Error);

                            return;
                        }

                        double y = 0;
                        // For example, row (3, empty) fails here, leaving relPositions holding
                        // only the rows accepted before it.
                        if (yObj == null || !double.TryParse(yObj.ToString(), out y))
                        {
                            ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error,
                             MessageBoxButtons.OK, MessageBoxIcon.Error);

                            return;
                        }

                        string name = row.Cells[2].Value as string;
                        // A missing name is stored as an empty string.
                        this.relPositions.Add(new RelativePosition(x, y, name == null? "" : name));
                    }
                }

                // At least one position is required in relative mode.
                if (this.relPositions.Count == 0)
                {
                    ETMessageBox.Show(this, MessageResource.NoStageRelativePosition, MessageResource.Error,
                      MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
            }

            // Reached only when every check for the active mode has passed, so the dialog closes
            // with OK.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
