/*
 * A modal dialog for editing one StageSpeed object: three speed modes, each with low, high and
 * accel values in text boxes bound through a BindingSource, plus radio buttons for the active
 * mode. The caller assigns Speed, which adds the object to the binding source and checks the
 * matching radio button, so the boxes show its values. On OK, btnOK_Click writes each box back to
 * the object. Conversion failures go to FormSpeed_BindingComplete, which reports the first one and
 * clears bindingSuccess so the dialog stays open. Cancel writes nothing, because the bindings
 * never update the source on their own.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace eTiling.Stage
{
public class FormSpeed : System.Windows.Forms.Form
	{
		/// <summary>
		/// The nine bound boxes in a fixed order, filled in the constructor and walked by both the
		/// subscription loop and btnOK_Click.
		/// </summary>
		private TextBox[] allTextBox; 
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private eTiling.CustomControls.CustomRadioButton rbtHigh;
		private eTiling.CustomControls.CustomRadioButton rbtMiddle;
		private eTiling.CustomControls.CustomRadioButton rbtLow;
		private System.Windows.Forms.TextBox tbxHighLow;
		private System.Windows.Forms.TextBox tbxHighHigh;
		private System.Windows.Forms.TextBox tbxHighAccel;
		private System.Windows.Forms.TextBox tbxMiddelLow;
		private System.Windows.Forms.TextBox tbxMiddelHigh;
		private System.Windows.Forms.TextBox tbxMiddelAccel;
		private System.Windows.Forms.TextBox tbxLowLow;
		private System.Windows.Forms.TextBox tbxLowHigh;
		private System.Windows.Forms.TextBox tbxLowAccel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.BindingSource stageSpeedBindingSource;
		/// <summary>
		/// Cleared by FormSpeed_BindingComplete on any failed write; btnOK_Click reads it to choose
		/// the DialogResult.
		/// </summary>
		private bool bindingSuccess =true;
		
		public FormSpeed()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Each text box gets exactly one binding in InitializeComponent, so the
			// DataBindings[0] lookups below must come after that call.
			allTextBox = new TextBox[] { tbxHighLow, tbxHighHigh, tbxHighAccel,
										tbxMiddelLow, tbxMiddelHigh, tbxMiddelAccel,
										tbxLowLow, tbxLowHigh, tbxLowAccel};
			foreach (TextBox tbx in allTextBox ) {
				// Conversion failures that the binding reports itself arrive through this event
				// rather than as exceptions.
				tbx.DataBindings[0].BindingComplete += new BindingCompleteEventHandler(this.FormSpeed_BindingComplete); 
			}
			//アプリケーションフォント値の反映
			ApplicationUIControlFont.SetApplicationFont(this);
			//アプリケーションのスケールをフォームに反映
			ApplicationScale.AutoFormScale(this);
			
		}
		
		/// <summary>
		/// The getter reads item 0, so the setter must have run before Speed is read or OK is
		/// pressed.
		/// </summary>
		public StageSpeed Speed {
			// Returns item 0 of the binding source, so only the first value given to the setter is
			// the one edited and read back.
			get { return (StageSpeed)this.stageSpeedBindingSource[0]; }//DataBindingで取得する 
			set {
				//ここで GUIの反映      
				this.stageSpeedBindingSource.Add(value);  
				switch( value.SpeedType ) {
					case StageSpeed.Speeds.Middle:
						rbtMiddle.Checked = true;
						break;
					case StageSpeed.Speeds.High:
						rbtHigh.Checked = true;
						break;
					// Any other SpeedType selects Low.
					default:
						rbtLow.Checked = true;
						break;
				}
			}
		}
		/// <summary>
		/// The steps run in a set order: reset the flag, freeze the boxes, write every value, store
		/// the mode, then pick the result.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)  {
			// Reset before the writes; FormSpeed_BindingComplete sets it false if any box fails to
			// convert.
			bindingSuccess =true;
			foreach (TextBox tbx in allTextBox ) {
				// The bindings use DataSourceUpdateMode.Never, so values reach Speed only here;
				// stopping control updates keeps the typed text in the boxes while writing back.
				tbx.DataBindings[0].ControlUpdateMode = ControlUpdateMode.Never;
			}
				//bind to Speed class
			foreach (TextBox tbx in allTextBox ) {
				try {
					tbx.DataBindings[0].WriteValue(); 
				}
				catch (Exception ex) {
					// Mono throws the conversion error instead of reporting it to BindingComplete.
					FormSpeed_BindingComplete(tbx, new BindingCompleteEventArgs(tbx.DataBindings[0], BindingCompleteState.Exception,
						BindingCompleteContext.DataSourceUpdate, ex.Message, ex));
				}
			}
				//操作の詳細を取得
			StageSpeed speed = this.Speed;
			// The radio choice is stored on Speed even when a text value failed to write.
			if( this.rbtHigh.Checked ) {
				speed.SpeedType = StageSpeed.Speeds.High;      			
			}
			else if (this.rbtMiddle.Checked) {
				speed.SpeedType = StageSpeed.Speeds.Middle;        
			}
			else {
				speed.SpeedType = StageSpeed.Speeds.Low;        
			}
			
			// A single failed box among the nine is enough to keep the dialog open.
			if( bindingSuccess == false ) {
				// None keeps the dialog open so the bad value can be corrected; btnOK carries no
				// DialogResult, because Mono closes the dialog before this handler runs.
				DialogResult = DialogResult.None;
			}
			else {
				DialogResult = DialogResult.OK;
			}
			
		}
		/// <summary>
		/// Handles both event-raised failures and the synthetic events built in btnOK_Click's catch
		/// block.
		/// </summary>
		private void FormSpeed_BindingComplete(object sender, BindingCompleteEventArgs e ) { 
			if(e.BindingCompleteState!=BindingCompleteState.Success) {
				// Only the first failure in one OK click shows a message and takes focus; later
				// failures just keep the flag false.
				if(bindingSuccess ) { 
                    ETMessageBox.Show(e.ErrorText, this.Text);
                    e.Binding.Control.Focus(); 
					if(e.Binding.Control is TextBox) {
						((TextBox)e.Binding.Control).SelectAll();
					}
				}
				bindingSuccess = false;
			}
		}
		/// <summary>
		/// The designer container owns stageSpeedBindingSource, so disposing it here releases the
		/// binding source as well.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSpeed));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rbtHigh = new eTiling.CustomControls.CustomRadioButton();
            this.rbtMiddle = new eTiling.CustomControls.CustomRadioButton();
            this.rbtLow = new eTiling.CustomControls.CustomRadioButton();
            this.tbxHighLow = new System.Windows.Forms.TextBox();
            this.stageSpeedBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.tbxHighHigh = new System.Windows.Forms.TextBox();
            this.tbxHighAccel = new System.Windows.Forms.TextBox();
            this.tbxMiddelLow = new System.Windows.Forms.TextBox();
            this.tbxMiddelHigh = new System.Windows.Forms.TextBox();
            this.tbxMiddelAccel = new System.Windows.Forms.TextBox();
            this.tbxLowLow = new System.Windows.Forms.TextBox();
            this.tbxLowHigh = new System.Windows.Forms.TextBox();
            this.tbxLowAccel = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.stageSpeedBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // rbtHigh
            // 
            resources.ApplyResources(this.rbtHigh, "rbtHigh");
            this.rbtHigh.Name = "rbtHigh";
            this.rbtHigh.TabStop = true;
            this.rbtHigh.UseVisualStyleBackColor = true;
            // 
            // rbtMiddle
            // 
            resources.ApplyResources(this.rbtMiddle, "rbtMiddle");
            this.rbtMiddle.Name = "rbtMiddle";
            this.rbtMiddle.TabStop = true;
            this.rbtMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtLow
            // 
            resources.ApplyResources(this.rbtLow, "rbtLow");
            this.rbtLow.Name = "rbtLow";
            this.rbtLow.TabStop = true;
            this.rbtLow.UseVisualStyleBackColor = true;
            // 
            // tbxHighLow
            // 
            this.tbxHighLow.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "HighSpeedLo", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxHighLow, "tbxHighLow");
            this.tbxHighLow.Name = "tbxHighLow";
            // 
            // stageSpeedBindingSource
            // 
            this.stageSpeedBindingSource.DataSource = typeof(eTiling.Stage.StageSpeed);
            // 
            // tbxHighHigh
            // 
            this.tbxHighHigh.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "HighSpeedHi", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxHighHigh, "tbxHighHigh");
            this.tbxHighHigh.Name = "tbxHighHigh";
            // 
            // tbxHighAccel
            // 
            this.tbxHighAccel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "HighSpeedAccel", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxHighAccel, "tbxHighAccel");
            this.tbxHighAccel.Name = "tbxHighAccel";
            // 
            // tbxMiddelLow
            // 
            this.tbxMiddelLow.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "MiddleSpeedLo", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxMiddelLow, "tbxMiddelLow");
            this.tbxMiddelLow.Name = "tbxMiddelLow";
            // 
            // tbxMiddelHigh
            // 
            this.tbxMiddelHigh.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "MiddleSpeedHi", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxMiddelHigh, "tbxMiddelHigh");
            this.tbxMiddelHigh.Name = "tbxMiddelHigh";
            // 
            // tbxMiddelAccel
            // 
            this.tbxMiddelAccel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "MiddleSpeedAccel", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxMiddelAccel, "tbxMiddelAccel");
            this.tbxMiddelAccel.Name = "tbxMiddelAccel";
            // 
            // tbxLowLow
            // 
            this.tbxLowLow.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "LowSpeedLo", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxLowLow, "tbxLowLow");
            this.tbxLowLow.Name = "tbxLowLow";
            // 
            // tbxLowHigh
            // 
            this.tbxLowHigh.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "LowSpeedHi", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxLowHigh, "tbxLowHigh");
            this.tbxLowHigh.Name = "tbxLowHigh";
            // 
            // tbxLowAccel
            // 
            this.tbxLowAccel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.stageSpeedBindingSource, "LowSpeedAccel", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.tbxLowAccel, "tbxLowAccel");
            this.tbxLowAccel.Name = "tbxLowAccel";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormSpeed
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbxLowAccel);
            this.Controls.Add(this.tbxLowHigh);
            this.Controls.Add(this.tbxLowLow);
            this.Controls.Add(this.tbxMiddelAccel);
            this.Controls.Add(this.tbxMiddelHigh);
            this.Controls.Add(this.tbxMiddelLow);
            this.Controls.Add(this.tbxHighAccel);
            this.Controls.Add(this.tbxHighHigh);
            this.Controls.Add(this.tbxHighLow);
            this.Controls.Add(this.rbtLow);
            this.Controls.Add(this.rbtMiddle);
            this.Controls.Add(this.rbtHigh);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSpeed";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.stageSpeedBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
