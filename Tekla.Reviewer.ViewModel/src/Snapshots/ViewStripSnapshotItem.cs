/*
 * Shows a saved view as a view strip item, reading its image, name, identifier and timestamp from
 * the View property, which is set separately from the constructor.
 */
using System;
using System.Windows.Media.Imaging;

using Tekla.Reviewer.Primitives;
using Tekla.WPF.Shell;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
    public sealed class ViewStripSnapshotItem : ViewStripItem
    {
        /// <summary>
        /// Creates new instance of ViewStripSnapshotItem class.
        /// </summary>
        public ViewStripSnapshotItem(ViewManagement viewManagement) : base(viewManagement) {}

        /// <summary>
        /// Image and Identifier read View directly, so View must be set before they are read.
        /// </summary>
        public override BitmapSource Image { get { return View.PreviewImage.ToBitmapSource(); } }

        public override string Name
        {
            // With no View, Name reads as an empty string and Timestamp as DateTime.MinValue.
            get { return View == null ? string.Empty : View.Name; }
            set
            {
                // Setting the same name, or setting any name with no View, changes nothing and
                // raises no notification.
                if (View != null && View.Name != value)
                {
                    View.Name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public NamedPrimitive Primitive { get { return View; } }

        public override string Identifier { get { return View.Identifier; } }

        public override DateTime Timestamp { get { return View == null ? DateTime.MinValue : View.Timestamp; } }

        public View View { get; set; }
    }
}
