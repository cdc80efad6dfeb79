namespace Tekla.Reviewer.UserInterface.Models
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Displays a mesage or an animation when model is relocated. 
    /// </summary>
    [Export(typeof(ModelRelocationView))]
    public class ModelRelocationView : Control
    {
        /// <summary>
        /// Initializes the <see cref="ModelRelocationView"/> class.
        /// </summary>
        static ModelRelocationView()
        {
            // Points the default style key at this type so the control picks up its own template
            // from the theme; without it, it would render with the plain Control style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ModelRelocationView),
                new FrameworkPropertyMetadata(typeof(ModelRelocationView)));
        }
    }
}
