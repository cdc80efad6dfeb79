/*
 * Items popup for measurements that takes its own default style and template, keyed by its type.
 */
using System.Windows;

namespace Tekla.Reviewer.UserInterface.Measuring
{
    public class MeasuringPopup : ItemsPopup
    {
        static MeasuringPopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MeasuringPopup), new FrameworkPropertyMetadata(typeof(MeasuringPopup)));
        }
    }
}
