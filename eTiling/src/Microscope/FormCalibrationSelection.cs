/*
 * Dialog that lists calibration items in a three-column list view (name, X value formatted for
 * display, unit) and lets the user pick one, which the caller reads from SelectedItem after the
 * dialog closes. The list constructor fills the rows and preselects the item equal to the given
 * default. The Load handler scrolls that row into view. Selection changes keep the OK button
 * enabled only while a row is selected.
 */
using System;
using System.Windows.Forms;

using eTiling.Calibration;
using eTiling.Resources;

namespace eTiling.Microscope
{
    public partial class FormCalibrationSelection : Form
    {
        #region Constructor

        public FormCalibrationSelection()
        {
            InitializeComponent();

            if (TilingConfig.ApplicationIcon != null)
            {
                Icon = TilingConfig.ApplicationIcon;
            }

            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>
        /// Chaining to this() creates the designer controls before rows are added, and clearing
        /// drops the placeholder item the designer loads from resources. _list must not be null,
        /// because foreach over null throws.
        /// </summary>
        public FormCalibrationSelection(CalibrationItem[] _list, CalibrationItem _defaultSelection)
            : this()
        {
            lvwCalibration.Items.Clear();
            foreach (CalibrationItem item in _list)
            {
                // Each row starts with one empty string per column, so the sub-items can be
                // addressed by each header's Index whatever the column order.
                ListViewItem lvwItem = new ListViewItem(new string[lvwCalibration.Columns.Count]);
                lvwItem.SubItems[colName.Index].Text = item.CalibrationName;
                lvwItem.SubItems[colValue.Index].Text = CalibrationFormat.FormatToDisplayValue(item.CalibrationValueX);
                lvwItem.SubItems[colUnit.Index].Text = item.CalibrationUnit;
                // Tag keeps the item itself, so SelectedItem can hand it back without matching on
                // displayed text.
                lvwItem.Tag = item;
                lvwCalibration.Items.Add(lvwItem);

                if ((_defaultSelection != null) && _defaultSelection.Equals(item))
                {
                    lvwItem.Selected = true;
                    btnOK.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Scrolls the preselected row into view when the dialog first loads.
        /// </summary>
        private void FormCalibrationSelection_Load(object sender, EventArgs e)
        {
            if (lvwCalibration.SelectedItems.Count > 0)
            {
                lvwCalibration.EnsureVisible(lvwCalibration.SelectedItems[0].Index);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the item of the first selected row, or null when no row is selected.
        /// </summary>
        public CalibrationItem SelectedItem
        {
            get
            {
                if (lvwCalibration.SelectedItems.Count > 0)
                {
                    return (CalibrationItem)lvwCalibration.SelectedItems[0].Tag;
                }

                return null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// OK follows the selection, so it is enabled only while a row is selected.
        /// </summary>
        private void lvwCalibration_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = (lvwCalibration.SelectedItems.Count > 0);
        }

        #endregion
    }
}
