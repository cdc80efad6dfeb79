/*
 * Shows one tab for each board information entry, with the tab titled by that entry's device ID
 * and filled by the control that BoardInformationControl.Create builds for it. SetInformation
 * skips null entries and entries for which no control is built. It adds tabs without removing
 * existing ones, so tabs from earlier calls remain.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    public class TabControlContainerControl : BoardInformationControlContainer
    {
        public TabControlContainerControl()
        {
            InitializeComponent();
        }

        public override void SetInformation(BoardInformation[] bi)
        {
            // A null array leaves the current tabs unchanged.
            if (bi == null)
            {
                return;
            }

            foreach (BoardInformation b in bi)
            {
                if (b != null)
                {
                    Control c = BoardInformationControl.Create(b);
                    if (c != null)
                    {
                        // Docking with Fill makes the built control resize along with its tab
                        // page.
                        c.Dock = System.Windows.Forms.DockStyle.Fill;
                        // string.Format turns DeviceID into text whatever its type, and a null ID
                        // gives an empty tab title.
                        System.Windows.Forms.TabPage p = new System.Windows.Forms.TabPage(string.Format("{0}", b.DeviceID));
                        p.Controls.Add(c);

                        FcbTabControl.TabPages.Add(p);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.FcbTabControl = new System.Windows.Forms.TabControl();
            this.SuspendLayout();
            // 
            // FcbTabControl
            // 
            this.FcbTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.FcbTabControl.Location = new System.Drawing.Point(0, 0);
            this.FcbTabControl.Name = "FcbTabControl";
            this.FcbTabControl.SelectedIndex = 0;
            this.FcbTabControl.Size = new System.Drawing.Size(668, 282);
            this.FcbTabControl.TabIndex = 0;
            // 
            // TabControlContainerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.Controls.Add(this.FcbTabControl);
            this.Name = "TabFcbCheckControlContainerControl";
            this.Size = new System.Drawing.Size(668, 282);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl FcbTabControl;
    }
}
