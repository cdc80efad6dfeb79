/*
 * A read-only drop-down list of keyed values with a Refresh button. The button only raises
 * RequestButtonClick; the owner is expected to answer with SetContent, which may come from any
 * thread and replaces the items on the UI thread. SelectedValue reads the value back out of the
 * chosen wrapper item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Gardenor.Common.Controls
{
    /// <summary>
    /// A drop-down list of named values with a button that asks the owner to refill it.
    /// </summary>
    public class ComboListControl : UserControl
    {
        public ComboListControl()
        {
            InitializeComponent();
        }

        public event EventHandler RequestButtonClick;

        /// <summary>
        /// The value of the chosen entry, or null when nothing is chosen.
        /// </summary>
        public object SelectedValue
        {
            get
            {
                // Items are always Item wrappers, so the cast fails only when nothing is chosen.
                Item item = listComboBox.SelectedItem as Item;
                return item == null ? null : item.Value;
            }
        }

        /// <summary>
        /// Replaces the list with the given keys and values and chooses the first entry. May be
        /// called from any thread.
        /// </summary>
        public void SetContent<T>(IEnumerable<KeyValuePair<string, T>> content)
        {
            // The content is enumerated on the calling thread, before any marshalling to the UI
            // thread.
            Item[] items = content.Select(p => new Item { Key = p.Key, Value = p.Value }).ToArray();
            MethodInvoker fill = delegate
            {
                listComboBox.Items.Clear();
                listComboBox.Items.AddRange(items);
                // An empty list leaves no entry chosen, so SelectedValue returns null.
                if (items.Length > 0)
                    listComboBox.SelectedIndex = 0;
            };
            // BeginInvoke does not wait, so the list may still hold the old items when this method
            // returns.
            if (InvokeRequired)
                BeginInvoke(fill);
            else
                fill();
        }

        private class Item
        {
            public string Key;
            public object Value;

            public override string ToString()
            {
                // The combo box shows each entry by its ToString, that is by its key.
                return Key;
            }
        }

        private void requestButton_Click(object sender, EventArgs e)
        {
            RequestButtonClick?.Invoke(this, e);
        }

        private void InitializeComponent()
        {
            this.listComboBox = new System.Windows.Forms.ComboBox();
            this.requestButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listComboBox
            // 
            this.listComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listComboBox.Location = new System.Drawing.Point(0, 1);
            this.listComboBox.Name = "listComboBox";
            this.listComboBox.Size = new System.Drawing.Size(219, 20);
            this.listComboBox.TabIndex = 0;
            // 
            // requestButton
            // 
            this.requestButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.requestButton.Location = new System.Drawing.Point(225, 0);
            this.requestButton.Name = "requestButton";
            this.requestButton.Size = new System.Drawing.Size(75, 23);
            this.requestButton.TabIndex = 1;
            this.requestButton.Text = "Refresh";
            this.requestButton.UseVisualStyleBackColor = true;
            this.requestButton.Click += new System.EventHandler(this.requestButton_Click);
            // 
            // ComboListControl
            // 
            this.Controls.Add(this.listComboBox);
            this.Controls.Add(this.requestButton);
            this.Name = "ComboListControl";
            this.Size = new System.Drawing.Size(300, 23);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox listComboBox;
        private System.Windows.Forms.Button requestButton;
    }
}
