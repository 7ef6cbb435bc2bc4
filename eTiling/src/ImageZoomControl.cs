/*
 * Groups three zoom radio buttons and a horizontal track bar, each button with an owner-drawn
 * tooltip, into one user control. The track bar runs up to 100 with a tick every 5. The parts are
 * exposed only through read-only properties typed as the base RadioButton and TrackBar, so the
 * hosting form wires their events and reads their state. The tooltip belongs to the components
 * container, which is released in Dispose.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using eTiling.CustomControls;

namespace eTiling
{
    /// <summary>
    /// 表示倍率変更コントロールです。
    /// </summary>
    public class ImageZoomControl : UserControl
    {
        /// <summary>
        /// Owns the tooltip, so disposing it also releases the tooltip.
        /// </summary>
        private IContainer components;
        private eTiling.CustomControls.CustomToolTip toolTipButton;
        private eTiling.CustomControls.CustomRadioButton buttonZoomPixel;
        private eTiling.CustomControls.CustomHorizontalTrackBar trackSize;
        private RadioButton buttonZoomPercent;
        private eTiling.CustomControls.CustomRadioButton buttonZoomFit;
    
        /// <summary>
        /// <see cref="ImageZoomControl"/>クラスのインスタンスを初期化します。
        /// </summary>
        public ImageZoomControl()
        {
            // All layout, text and tooltips come from the resource file through
            // InitializeComponent.
            InitializeComponent();
        }

        /// <summary>
        /// <b>px</b> ボタンを取得します。
        /// </summary>
        public RadioButton ButtonZoomPixel { get { return buttonZoomPixel; } }

        /// <summary>
        /// <b>回</b> ボタンを取得します。
        /// </summary>
        public RadioButton ButtonZoomFit { get { return buttonZoomFit; } }

        /// <summary>
        /// <b>%</b> ボタンを取得します。
        /// </summary>
        public RadioButton ButtonZoomPercent { get { return buttonZoomPercent; } }

        /// <summary>
        /// <b>スライダ</b> コントロールを取得します。
        /// </summary>
        public TrackBar TrackSize { get { return trackSize; } }
    
        /// <summary>使用されているすべてのリソースをクリーンアップします。</summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the container; a finalizer call passes false and
            // skips it.
            if (disposing && (components != null)) components.Dispose();
           
            base.Dispose(disposing);
        }
    
        /// <summary>
        /// <b>デザイナ サポート</b>　 - このメソッドを変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageZoomControl));
            this.toolTipButton = new eTiling.CustomControls.CustomToolTip(this.components);
            this.buttonZoomPixel = new eTiling.CustomControls.CustomRadioButton();
            this.buttonZoomPercent = new System.Windows.Forms.RadioButton();
            this.buttonZoomFit = new eTiling.CustomControls.CustomRadioButton();
            this.trackSize = new eTiling.CustomControls.CustomHorizontalTrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.trackSize)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTipButton
            // 
            this.toolTipButton.OwnerDraw = true;
            // 
            // buttonZoomPixel
            // 
            resources.ApplyResources(this.buttonZoomPixel, "buttonZoomPixel");
            this.buttonZoomPixel.Name = "buttonZoomPixel";
            this.toolTipButton.SetToolTip(this.buttonZoomPixel, resources.GetString("buttonZoomPixel.ToolTip"));
            // 
            // buttonZoomPercent
            // 
            resources.ApplyResources(this.buttonZoomPercent, "buttonZoomPercent");
            this.buttonZoomPercent.Name = "buttonZoomPercent";
            this.toolTipButton.SetToolTip(this.buttonZoomPercent, resources.GetString("buttonZoomPercent.ToolTip"));
            // 
            // buttonZoomFit
            // 
            resources.ApplyResources(this.buttonZoomFit, "buttonZoomFit");
            this.buttonZoomFit.Name = "buttonZoomFit";
            this.toolTipButton.SetToolTip(this.buttonZoomFit, resources.GetString("buttonZoomFit.ToolTip"));
            // 
            // trackSize
            // 
            resources.ApplyResources(this.trackSize, "trackSize");
            this.trackSize.Maximum = 100;
            this.trackSize.Name = "trackSize";
            this.trackSize.TickFrequency = 5;
            // 
            // ImageZoomControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.buttonZoomPixel);
            this.Controls.Add(this.trackSize);
            this.Controls.Add(this.buttonZoomPercent);
            this.Controls.Add(this.buttonZoomFit);
            this.Name = "ImageZoomControl";
            resources.ApplyResources(this, "$this");
            this.toolTipButton.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.trackSize)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
