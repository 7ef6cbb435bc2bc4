using System;
using System.IO;
using System.Windows.Forms;

namespace eTiling.Stage
{
    /// <summary>
    /// Window of the simulated stage (DummyStageController): keeps the X, Y, Z position in pulses
    /// within the limits of DummyStageSettings, shows it with the data the program sent, and
    /// writes the reply typed into it to the file the controller reads as received data.
    /// </summary>
    internal partial class DummyStageForm : Form
    {
        readonly DummyStageSettings settings;
        readonly string sendDataFilePath;
        int x, y, z;

        public DummyStageForm(string name, string sendDataFilePath)
        {
            this.InitializeComponent();
            this.settings = DummyStageSettingsPersister.Load(name);
            this.sendDataFilePath = sendDataFilePath;
            this.Text += " " + name;
            this.ShowPosition();
        }

        /// <summary>The limits this window keeps the position in; edited in place by the settings dialog.</summary>
        public DummyStageSettings Settings
        {
            get { return this.settings; }
        }

        public int X
        {
            get { return this.x; }
            set
            {
                this.x = Math.Min(Math.Max(value, this.settings.XAxisMin), this.settings.XAxisMax);
                this.ShowPosition();
            }
        }

        public int Y
        {
            get { return this.y; }
            set
            {
                this.y = Math.Min(Math.Max(value, this.settings.YAxisMin), this.settings.YAxisMax);
                this.ShowPosition();
            }
        }

        public int Z
        {
            get { return this.z; }
            set
            {
                this.z = Math.Min(Math.Max(value, this.settings.ZAxisMin), this.settings.ZAxisMax);
                this.ShowPosition();
            }
        }

        public void OutputReceiveData(string data)
        {
            this.textReceived.AppendText(data + Environment.NewLine);
        }

        private void textReply_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                File.WriteAllText(this.sendDataFilePath, this.textReply.Text);
            }
        }

        // The controller also moves the stage from worker threads.
        void ShowPosition()
        {
            string text = string.Format("X: {0}  Y: {1}  Z: {2}", this.x, this.y, this.z);
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.labelPosition.Text = text));
            }
            else
            {
                this.labelPosition.Text = text;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The controller shows and hides this window; closing it only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
