using System.Windows.Forms;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// A control that shows the views of a product's boards.
    /// </summary>
    public abstract class BoardInformationControlContainer : UserControl
    {
        public abstract void SetInformation(BoardInformation[] bi);
    }
}
