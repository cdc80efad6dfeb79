/*
 * An auto-save toggle with a folder box and a browse button. The check box enables or disables the
 * other two controls, the browse button fills the folder box from a folder dialog, and Path
 * combines the check state with the trimmed folder text.
 */
using System;
using System.Windows.Forms;

namespace Gardenor.Common.Controls
{
    /// <summary>
    /// An on/off switch for automatic saving with the folder to save into.
    /// </summary>
    public class AutoSaveControl : UserControl
    {
        public AutoSaveControl()
        {
            InitializeComponent();
        }

        public bool Checked
        {
            get { return autoSaveCheckBox.Checked; }
            set { autoSaveCheckBox.Checked = value; }
        }

        /// <summary>
        /// The folder to save into, or null when auto-save is off or no folder is given.
        /// </summary>
        public string Path
        {
            get
            {
                string path = folderTextBox.Text.Trim();
                // A folder text of only spaces counts as no folder, so Path returns null.
                return Checked && path.Length > 0 ? path : null;
            }
        }

        private void autoSaveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The folder box and browse button follow the check box; in the designer both start
            // disabled and unchecked.
            folderTextBox.Enabled = Checked;
            browseButton.Enabled = Checked;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the folder already typed.
                dialog.SelectedPath = folderTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    folderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void InitializeComponent()
        {
            this.autoSaveCheckBox = new System.Windows.Forms.CheckBox();
            this.folderTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // autoSaveCheckBox
            // 
            this.autoSaveCheckBox.Location = new System.Drawing.Point(0, 2);
            this.autoSaveCheckBox.Name = "autoSaveCheckBox";
            this.autoSaveCheckBox.Size = new System.Drawing.Size(80, 20);
            this.autoSaveCheckBox.TabIndex = 0;
            this.autoSaveCheckBox.Text = "Auto save";
            this.autoSaveCheckBox.UseVisualStyleBackColor = true;
            this.autoSaveCheckBox.CheckedChanged += new System.EventHandler(this.autoSaveCheckBox_CheckedChanged);
            // 
            // folderTextBox
            // 
            this.folderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.folderTextBox.Enabled = false;
            this.folderTextBox.Location = new System.Drawing.Point(84, 1);
            this.folderTextBox.Name = "folderTextBox";
            this.folderTextBox.Size = new System.Drawing.Size(180, 21);
            this.folderTextBox.TabIndex = 1;
            // 
            // browseButton
            // 
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Enabled = false;
            this.browseButton.Location = new System.Drawing.Point(270, 0);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(30, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // AutoSaveControl
            // 
            this.Controls.Add(this.autoSaveCheckBox);
            this.Controls.Add(this.folderTextBox);
            this.Controls.Add(this.browseButton);
            this.Name = "AutoSaveControl";
            this.Size = new System.Drawing.Size(300, 23);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox autoSaveCheckBox;
        private System.Windows.Forms.TextBox folderTextBox;
        private System.Windows.Forms.Button browseButton;
    }
}
