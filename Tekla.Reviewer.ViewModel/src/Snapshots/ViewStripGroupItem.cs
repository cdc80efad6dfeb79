/*
 * Shows a ViewGroup that is assigned after construction and may be null. Without a group, Name
 * gives an empty string and Timestamp gives MinValue. The picture is asked of ViewManagement on
 * every read.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
    /// <summary>
    /// A group of views in the view strip, shown with the picture of its first view.
    /// </summary>
    public class ViewStripGroupItem : ViewStripItem
    {
        public ViewStripGroupItem(ViewManagement viewManagement) : base(viewManagement) {}

        public ViewGroup ViewGroup { get; set; }

        public override BitmapSource Image
        {
            get
            {
                // Nothing is cached here. RefreshPreview in the base class raises Image, so the
                // bindings read the group's first item again.
                var first = ViewManagement.GetViewGroupItems(ViewGroup).FirstOrDefault();
                return first == null ? null : first.Image;
            }
        }

        public override string Name
        {
            get { return ViewGroup == null ? string.Empty : ViewGroup.Name; }
            set
            {
                // Renaming when there is no group, or to the same name, changes nothing and raises
                // no notification.
                if (ViewGroup != null && ViewGroup.Name != value)
                {
                    ViewGroup.Name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public override string Identifier { get { return ViewGroup.Identifier; } }

        public override DateTime Timestamp { get { return ViewGroup == null ? DateTime.MinValue : ViewGroup.Timestamp; } }
    }
}
