/*
 * Picks an image for a bound value. A snapshot with a preview image gets that image as a bitmap
 * source. A snapshot without one, and any value that is not a snapshot, gets a shared icon loaded
 * once from the application's resources.
 */
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Shell;
using System;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(ConvertIdentifierToImage))]
    class ConvertIdentifierToImage : ConvertPrimitiveTo<BitmapSource>
    {
        private static readonly BitmapSource Icon = new BitmapImage(new Uri("pack://application:,,,/Reviewer.UserInterface;component/Images/snapshotIcon.png"));

        public override BitmapSource Convert(object value)
        {
            var snapshot = value as SnapshotBase;
            return (snapshot != null ?
                 (snapshot.PreviewImage == null ? Icon : snapshot.PreviewImage.ToBitmapSource())
                : Icon);
        }
    }
}
