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
            if (!SplitterRectangle.Contains(e.Location) || DefaultPanel == FixedPanel.None)
            {
                return;
            }
            int space = (Orientation == Orientation.Vertical ? ClientSize.Width : ClientSize.Height) - SplitterWidth;
            int size = (DefaultPanelSize > 0) ? DefaultPanelSize : space * DefaultPanelSizeRatio / 100;
            SplitterDistance = (DefaultPanel == FixedPanel.Panel1) ? size : space - size;
        }
    }
}
