/*
 * Presents the ungrouped views as a group entry whose picture, name, identifier and time are fixed
 * values rather than ones taken from a ViewGroup.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
    /// <summary>
    /// The album: the views of the project that are in no group.
    /// </summary>
    public sealed class ViewStripAlbumGroupItem : ViewStripGroupItem
    {
        public ViewStripAlbumGroupItem(ViewManagement viewManagement) : base(viewManagement) {}

        public override BitmapSource Image { get { return null; } }

        public override string Name
        {
            get { return Application.Current.FindStringResource("ViewManagement.Album"); }
            // The album's name comes from the resources and cannot be changed: an assigned value
            // is dropped, and no change is raised.
            set { }
        }

        public override string Identifier { get { return Project.CurrentProjectIdentifier; } }

        /// <summary>
        /// DateTime.MinValue is earlier than any timestamp a real group can carry.
        /// </summary>
        public override DateTime Timestamp { get { return DateTime.MinValue; } }
    }
}
