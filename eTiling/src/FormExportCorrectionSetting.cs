using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// Asks the height range that the height-image correction of the export levels on.
    /// </summary>
    internal partial class FormExportCorrectionSetting : Form
    {
        public FormExportCorrectionSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The lower end of the height range.
        /// </summary>
        public double HeightLo
        {
            get { return (double)this.numericHeightLo.Value; }
            set { this.numericHeightLo.Value = (decimal)value; }
        }

        /// <summary>
        /// The upper end of the height range.
        /// </summary>
        public double HeightHi
        {
            get { return (double)this.numericHeightHi.Value; }
            set { this.numericHeightHi.Value = (decimal)value; }
        }
    }
}
