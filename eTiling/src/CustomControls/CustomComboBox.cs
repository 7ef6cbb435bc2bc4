using System.Windows.Forms;

namespace eTiling.CustomControls
{
    /// <summary>
    /// Base of the application's combo boxes (FontFamilyComboBox, CustomImageComboBox).
    /// </summary>
    public class CustomComboBox : ComboBox
    {
    }

    /// <summary>
    /// The colour picker used by the setting forms.
    /// </summary>
    public class CustomColorDialog : ColorDialog
    {
    }

    /// <summary>
    /// The split container used by the main forms. A double click on the splitter gives
    /// DefaultPanel back its default size: DefaultPanelSize pixels, or else DefaultPanelSizeRatio
    /// percent of the space.
    /// </summary>
    public class SplitContainerEx : SplitContainer
    {
        public FixedPanel DefaultPanel { get; set; }

        public int DefaultPanelSize { get; set; }

        public int DefaultPanelSizeRatio { get; set; }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!this.SplitterRectangle.Contains(e.Location) || this.DefaultPanel == FixedPanel.None)
            {
                return;
            }
            int space = (this.Orientation == Orientation.Vertical ? this.ClientSize.Width : this.ClientSize.Height) - this.SplitterWidth;
            int size = (this.DefaultPanelSize > 0) ? this.DefaultPanelSize : space * this.DefaultPanelSizeRatio / 100;
            this.SplitterDistance = (this.DefaultPanel == FixedPanel.Panel1) ? size : space - size;
        }
    }
}
