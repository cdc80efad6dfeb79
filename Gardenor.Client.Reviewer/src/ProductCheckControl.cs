/*
 * Shows one product under a bold serial-number label. SetInformation builds a fresh container of
 * the kind the settings choose and fills it. It swaps that container in for the old one and then
 * raises the width and height events with the difference between the container's edges and this
 * control's size.
 */
using System.Drawing;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Properties;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// The delta is in pixels: positive to grow and negative to shrink.
    /// </summary>
    public delegate void SizeChangeRequest(int delta);

    /// <summary>
    /// Shows a product: its serial number and its boards, in tabs or in one column as
    /// Settings.FcbInfoShowMode says. After each change it asks its owner to grow or shrink by
    /// what the boards need.
    /// </summary>
    public class ProductCheckControl : UserControl
    {
        private BoardInformationControlContainer container;

        public ProductCheckControl()
        {
            InitializeComponent();
        }

        public event SizeChangeRequest AskWidthChange;
        public event SizeChangeRequest AskHeightChange;

        /// <summary>
        /// Null clears the view. A new container is made each time, as the tab container only adds.
        /// </summary>
        public void SetInformation(ProductInformation pi)
        {
            // Only the exact string "Tab" selects tabs; any other value gives the column view.
            BoardInformationControlContainer newContainer = Settings.Default.FcbInfoShowMode == "Tab"
                ? (BoardInformationControlContainer)new TabControlContainerControl()
                : new ColumnControlContainerControl();
            newContainer.SetInformation(pi == null ? null : pi.BoardInformation);
            productSNLabel.Text = string.Format("Product SN: {0}", pi == null ? null : pi.ProductSN);
            // The container is placed 4 pixels below the label.
            newContainer.Location = new Point(0, productSNLabel.Bottom + 4);

            SuspendLayout();
            if (container != null)
            {
                // The old container is removed and disposed before the new one takes its place.
                Controls.Remove(container);
                container.Dispose();
            }
            container = newContainer;
            Controls.Add(container);
            ResumeLayout();

            // For example, a container whose Bottom is 500 in a control 306 high asks for a height
            // change of +194. Events are raised only for non-zero deltas.
            int widthDelta = container.Right - Width;
            int heightDelta = container.Bottom - Height;
            if (widthDelta != 0)
                AskWidthChange?.Invoke(widthDelta);
            if (heightDelta != 0)
                AskHeightChange?.Invoke(heightDelta);
            // Anchoring comes after the requests, so a resize made inside the handlers leaves the
            // container at its computed size. Later resizes of this control stretch it.
            container.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        private void InitializeComponent()
        {
            this.productSNLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // productSNLabel
            // 
            this.productSNLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.productSNLabel.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont, System.Drawing.FontStyle.Bold);
            this.productSNLabel.Location = new System.Drawing.Point(0, 0);
            this.productSNLabel.Name = "productSNLabel";
            this.productSNLabel.Size = new System.Drawing.Size(668, 20);
            this.productSNLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProductCheckControl
            // 
            this.Controls.Add(this.productSNLabel);
            this.Name = "ProductCheckControl";
            this.Size = new System.Drawing.Size(668, 306);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label productSNLabel;
    }
}
