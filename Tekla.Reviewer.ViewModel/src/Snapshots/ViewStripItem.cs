using System;
using System.Windows.Media.Imaging;
using Tekla.BIM.Toolkit;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
    /// <summary>
    /// An entry of the view strip: a saved view or a group of views.
    /// </summary>
    public abstract class ViewStripItem : BindingSource
    {
        private bool isSelected;
        private DragDropAction dragDropAction;

        protected ViewStripItem(ViewManagement viewManagement)
        {
            if (viewManagement == null)
                throw new ArgumentNullException("viewManagement");
            ViewManagement = viewManagement;
        }

        protected ViewManagement ViewManagement { get; private set; }

        public abstract BitmapSource Image { get; }

        public abstract string Name { get; set; }

        public abstract string Identifier { get; }

        public abstract DateTime Timestamp { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected != value) { isSelected = value; RaisePropertyChanged("IsSelected"); } }
        }

        /// <summary>
        /// What dropping the dragged item on this one would do.
        /// </summary>
        public DragDropAction DragDropAction
        {
            get { return dragDropAction; }
            set { if (dragDropAction != value) { dragDropAction = value; RaisePropertyChanged("DragDropAction"); } }
        }

        public void RefreshPreview()
        {
            RaisePropertyChanged("Image", "Timestamp");
        }
    }
}
