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
            get { return x; }
            set { x = Math.Min(Math.Max(value, settings.XAxisMin), settings.XAxisMax); ShowPosition(); }
        }

        public int Y
        {
            get { return y; }
            set { y = Math.Min(Math.Max(value, settings.YAxisMin), settings.YAxisMax); ShowPosition(); }
        }

        public int Z
        {
            get { return z; }
            set { z = Math.Min(Math.Max(value, settings.ZAxisMin), settings.ZAxisMax); ShowPosition(); }
        }

        public void OutputReceiveData(string data)
        {
            textReceived.AppendText(data + Environment.NewLine);
        }

        private void textReply_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                File.WriteAllText(this.sendDataFilePath, textReply.Text);
            }
        }

        // The controller also moves the stage from worker threads.
        void ShowPosition()
        {
            string text = string.Format("X: {0}  Y: {1}  Z: {2}", x, y, z);
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(() => labelPosition.Text = text));
            else
                labelPosition.Text = text;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The controller shows and hides this window; closing it only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
