/*
 * A container control that puts a radio button where a group box caption would be and enables the
 * group box's contents only while the button is checked. Child controls added at run time are
 * moved into the inner group box, so they follow its enabled state. Boxes form a radio group by
 * setting Group to one leader box, which keeps the member list and unchecks the others when any
 * box is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace eTiling.CustomControls
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner")]
    public class RadioGroupBox : Control
    {
        private CustomRadioButton radioButton;
        private GroupBox groupBox;
        /// <summary>
        /// group is the leader this box reports to. groupingMembers is filled only on a leader,
        /// holds the boxes that named it as Group, and is null whenever it would be empty.
        /// </summary>
        private RadioGroupBox group;
        private List<RadioGroupBox> groupingMembers;

        public event EventHandler CheckedChanged;

        public RadioGroupBox()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Size = new Size(200, 100);
            // The radio button sits at (6, 0) on the top edge and the group box text is empty, so
            // the button takes the caption's place.
            this.radioButton = new CustomRadioButton();
            this.radioButton.Text = this.Text;
            this.radioButton.AutoSize = true;
            this.radioButton.Location = new Point(6, 0);
            if (Application.RenderWithVisualStyles)
            {
                VisualStyleRenderer vsr = new VisualStyleRenderer(VisualStyleElement.Button.GroupBox.Normal);
                this.radioButton.ForeColor = vsr.GetColor(ColorProperty.TextColor);
            }
            else
            {
                this.radioButton.ForeColor = this.ForeColor;
            }
            this.radioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            // When the button is added, groupBox is still null, and OnControlAdded leaves the
            // button as a direct child.
            this.Controls.Add(this.radioButton);
            this.groupBox = new GroupBox();
            this.groupBox.Dock = DockStyle.Fill;
            this.groupBox.Text = "";
            // The group box starts with the button's current check state, and
            // radioButton_CheckedChanged keeps it in step afterwards.
            this.groupBox.Enabled = this.radioButton.Checked;
            this.Controls.Add(groupBox);
        }

        public bool Checked
        {
            get { return this.radioButton.Checked; }
            set { this.radioButton.Checked = value; }
        }

        public bool RadioButtonAutoSize
        {
            get
            {
                return this.radioButton.AutoSize;
            }
            set
            {
                this.radioButton.AutoSize = value;
            }
        }

        public RadioGroupBox Group
        {
            get
            {
                return this.group;
            }
            set
            {
                // Moving to another leader first deregisters from the old one, so a box is listed
                // by at most one leader.
                if (this.group != value)
                {
                    if (this.group != null)
                    {
                        this.group.RemoveGroupingMember(this);
                    }
                    this.group = value;
                    if (this.group != null)
                    {
                        this.group.AddGroupingMember(this);
                    }
                }
            }
        }

        [Localizable(true)]
        public Size RadioButtonSize
        {
            get
            {
                return this.radioButton.Size;
            }
            set
            {
                this.radioButton.Size = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            set
            {
                base.AllowDrop = value;
            }
        }

        private static bool IsDesignMode
        {
            get
            {
                // Design mode is detected by the host process name being DEVENV, compared
                // upper-cased.
                return Process.GetCurrentProcess().ProcessName.ToUpper().Equals("DEVENV");
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (this.radioButton != null)
            {
                this.radioButton.Text = this.Text;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // In the designer, children stay direct children and the two inner controls are sent
            // to the back so they do not cover them.
            if (IsDesignMode)
            {
                if (this.radioButton != null)
                {
                    this.radioButton.SendToBack();
                }
                if (this.groupBox != null)
                {
                    this.groupBox.SendToBack();
                }
            }
            else
            {
                if (e.Control == this.radioButton || e.Control == this.groupBox)
                {
                    return;
                }
                // At run time every other added control is moved into the group box, where its
                // enabled state follows the radio button.
                this.groupBox.Controls.Add(e.Control);
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            this.radioButton.BackColor = this.BackColor;
        }

        private void AddGroupingMember(RadioGroupBox member)
        {
            if (this.groupingMembers == null)
            {
                this.groupingMembers = new List<RadioGroupBox>();
            }
            this.groupingMembers.Add(member);
        }

        private void RemoveGroupingMember(RadioGroupBox member)
        {
            if (this.groupingMembers == null)
            {
                return;
            }
            this.groupingMembers.Remove(member);
            if (this.groupingMembers.Count <= 0)
            {
                this.groupingMembers = null;
            }
        }

        /// <summary>
        /// Called on the leader. It unchecks the leader unless the leader sent the request, then
        /// every member except the sender. Each uncheck runs that box's handler, which disables its
        /// contents and returns before propagating. groupingMembers is non-null here because
        /// callers reach this only as a member's leader or with members present.
        /// </summary>
        private void SendChecked(RadioGroupBox sender)
        {
            if (sender != this)
            {
                this.Checked = false;
            }
            foreach (RadioGroupBox grp in this.groupingMembers)
            {
                if (grp != sender)
                {
                    grp.Checked = false;
                }
            }
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.groupBox != null)
            {
                this.groupBox.Enabled = this.radioButton.Checked;
            }
            if (this.CheckedChanged != null)
            {
                this.CheckedChanged(this, EventArgs.Empty);
            }
            // Propagation happens only on becoming checked, after the enabled state and the event
            // are updated. A member asks its leader; a leader with members handles the request
            // itself.
            if (!this.radioButton.Checked)
            {
                return;
            }
            if (this.group != null)
            {
                this.group.SendChecked(this);
                return;
            }
            if (this.groupingMembers != null)
            {
                this.SendChecked(this);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Setting Dock to Fill again would not change the value, so it passes through None to
            // make the layout run again now that the handle exists.
            this.groupBox.Dock = DockStyle.None;
            this.groupBox.Dock = DockStyle.Fill;
        }
    }
}
