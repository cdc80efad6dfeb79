namespace Gardenor.Client.Reviewer
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.RestartDeviceButton = new System.Windows.Forms.Button();
            this.CheckDeviceButton = new System.Windows.Forms.Button();
            this.SaveInfoButton = new System.Windows.Forms.Button();
            this.LoadInfoButton = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.MainAutoSaveControl = new Gardenor.Common.Controls.AutoSaveControl();
            this.deviceComboListControl = new Gardenor.Common.Controls.ComboListControl();
            this.MainProductCheckControl = new Gardenor.Client.Reviewer.ProductCheckControl();
            this.stringProvider = new Gardenor.Client.Reviewer.StringProvider(this.components);
            this.SuspendLayout();
            // 
            // RestartDeviceButton
            // 
            resources.ApplyResources(this.RestartDeviceButton, "RestartDeviceButton");
            this.RestartDeviceButton.Name = "RestartDeviceButton";
            this.RestartDeviceButton.UseVisualStyleBackColor = true;
            this.RestartDeviceButton.Click += new System.EventHandler(this.RestartDeviceButton_Click);
            // 
            // CheckDeviceButton
            // 
            resources.ApplyResources(this.CheckDeviceButton, "CheckDeviceButton");
            this.CheckDeviceButton.Name = "CheckDeviceButton";
            this.CheckDeviceButton.UseVisualStyleBackColor = true;
            this.CheckDeviceButton.Click += new System.EventHandler(this.CheckDeviceButton_Click);
            // 
            // SaveInfoButton
            // 
            resources.ApplyResources(this.SaveInfoButton, "SaveInfoButton");
            this.SaveInfoButton.Name = "SaveInfoButton";
            this.SaveInfoButton.UseVisualStyleBackColor = true;
            this.SaveInfoButton.Click += new System.EventHandler(this.SaveInfomationButton_Click);
            // 
            // LoadInfoButton
            // 
            resources.ApplyResources(this.LoadInfoButton, "LoadInfoButton");
            this.LoadInfoButton.Name = "LoadInfoButton";
            this.LoadInfoButton.UseVisualStyleBackColor = true;
            this.LoadInfoButton.Click += new System.EventHandler(this.LoadInfoButton_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "xml";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "xml";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // MainAutoSaveControl
            // 
            resources.ApplyResources(this.MainAutoSaveControl, "MainAutoSaveControl");
            this.MainAutoSaveControl.Checked = true;
            this.MainAutoSaveControl.Name = "MainAutoSaveControl";
            // 
            // deviceComboListControl
            // 
            resources.ApplyResources(this.deviceComboListControl, "deviceComboListControl");
            this.deviceComboListControl.Name = "deviceComboListControl";
            this.deviceComboListControl.RequestButtonClick += new System.EventHandler(this.deviceComboListControl_RequestButtonClick);
            // 
            // MainProductCheckControl
            // 
            resources.ApplyResources(this.MainProductCheckControl, "MainProductCheckControl");
            this.MainProductCheckControl.Name = "MainProductCheckControl";
            // 
            // stringProvider
            // 
            resources.ApplyResources(this.stringProvider, "stringProvider");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.deviceComboListControl);
            this.Controls.Add(this.MainAutoSaveControl);
            this.Controls.Add(this.LoadInfoButton);
            this.Controls.Add(this.SaveInfoButton);
            this.Controls.Add(this.MainProductCheckControl);
            this.Controls.Add(this.CheckDeviceButton);
            this.Controls.Add(this.RestartDeviceButton);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Controls.SetChildIndex(this.RestartDeviceButton, 0);
            this.Controls.SetChildIndex(this.CheckDeviceButton, 0);
            this.Controls.SetChildIndex(this.MainProductCheckControl, 0);
            this.Controls.SetChildIndex(this.SaveInfoButton, 0);
            this.Controls.SetChildIndex(this.LoadInfoButton, 0);
            this.Controls.SetChildIndex(this.MainAutoSaveControl, 0);
            this.Controls.SetChildIndex(this.deviceComboListControl, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button RestartDeviceButton;
        private System.Windows.Forms.Button CheckDeviceButton;
        private ProductCheckControl MainProductCheckControl;
        private System.Windows.Forms.Button SaveInfoButton;
        private System.Windows.Forms.Button LoadInfoButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private Gardenor.Common.Controls.AutoSaveControl MainAutoSaveControl;
        private StringProvider stringProvider;
        private Gardenor.Common.Controls.ComboListControl deviceComboListControl;
    }
}
