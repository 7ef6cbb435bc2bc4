/*
 * User control with a drop-down of microscope types. Combo index i stands for microscopeTypes[i],
 * because SetMicroscopeTypeList adds names in array order.
 */
using System;
using System.Windows.Forms;

using eTiling.CustomControls;

namespace eTiling.Microscope
{
    public partial class MicroscopeSettingControl : UserControl
    {
        #region Private Member

        private MicroscopeType[] microscopeTypes;

        #endregion

        #region Internal Properties

        /// <summary>
        /// The getter returns None when there is no list or no selection. The setter selects the
        /// index of value in the list, and a value not in the list gives -1, which clears the
        /// selection.
        /// </summary>
        internal MicroscopeType SelectedType
        {
            get
            {
                if ((microscopeTypes == null) || (cmbDevice.SelectedIndex < 0))
                {
                    return MicroscopeType.None;
                }

                return microscopeTypes[cmbDevice.SelectedIndex];
            }

            set
            {
                int index = Array.IndexOf(microscopeTypes, value);
                cmbDevice.SelectedIndex = index;
            }
        }

        #endregion

        #region Constructor

        public MicroscopeSettingControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Private/Internal Methods

        /// <summary>
        /// Names are appended to the combo's items, so the index mapping holds only when the combo
        /// was empty before.
        /// </summary>
        internal void SetMicroscopeTypeList(MicroscopeType[] types)
        {
            microscopeTypes = types;
            if (types != null)
            {
                foreach (MicroscopeType type in types)
                {
                    cmbDevice.Items.Add(type.GetName());
                }
            }
        }

        #endregion
    }
}
