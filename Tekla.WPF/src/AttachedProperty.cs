namespace Tekla.WPF
{
    using System;
    using System.Windows;

    /// <summary>
    /// Provides a convenient factory method for <c>DependencyProperty</c> attached properties.
    /// </summary>
    public static class AttachedProperty
    {
        /// <summary>
        /// Factory method that calls <c>System.Windows.DependencyProperty.RegisterAttached</c>.
        /// </summary>
        /// <typeparam name="TElement">Specifies the dependency object the attached property is registered for.</typeparam>
        /// <typeparam name="TPropertyValue">Specifies the type of the dependency property's value.</typeparam>
        /// <param name="name">Specifies the name of the dependency property.</param>
        /// <param name="ownerType">Specifies the owner type that is registering the dependency property.</param>
        /// <param name="defaultValue">Specifies the starting value of the dependency property.</param>
        /// <param name="action">Specifies a delegate that is to be called when the value of the dependency property changes.</param>
        /// <returns>Returns an identifier used to set or get the value of the dependency property.</returns>
        public static DependencyProperty Register<TElement, TPropertyValue>(
            string name, Type ownerType, TPropertyValue defaultValue = default(TPropertyValue), Action<TElement, TPropertyValue> action = null)
            where TElement : DependencyObject
        {
            // With no callback, plain metadata is used; otherwise the callback is wrapped so it
            // sees typed values.
            var metadata = action is null
                ? new UIPropertyMetadata(defaultValue)
                : new UIPropertyMetadata(defaultValue, (d, e) =>
                {
                    // The callback is skipped when the target is not a TElement, or when the new
                    // value is null or of another type. Clearing a property therefore never calls
                    // back, and handlers attached earlier stay attached.
                    if (d is TElement && e.NewValue is TPropertyValue)
                        action((TElement)d, (TPropertyValue)e.NewValue);
                });
            // The property value type comes from TPropertyValue and never from the default value.
            return DependencyProperty.RegisterAttached(name, typeof(TPropertyValue), ownerType, metadata);
        }
    }
}
