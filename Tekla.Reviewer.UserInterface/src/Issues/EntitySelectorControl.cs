/*
 * Supplies a templated control whose PART_Delete button raises the bubbling DeleteEntitySelector
 * routed event; an ancestor handles that event and decides what removal means, since the control
 * removes nothing itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.UserInterface.Issues
{
    [TemplatePart(Name = ElementDeleteButton, Type = typeof(Button))]

    public class EntitySelectorControl : Control
    {
        private const string ElementDeleteButton = "PART_Delete";

        /// <summary>
        /// The event bubbles, so any ancestor can catch it with AddHandler without referencing this
        /// control.
        /// </summary>
        public static readonly RoutedEvent DeleteEntitySelectorEvent =
            EventManager.RegisterRoutedEvent(
                "DeleteEntitySelector",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EntitySelectorControl));

        static EntitySelectorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EntitySelectorControl), new FrameworkPropertyMetadata(typeof(EntitySelectorControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild returns null when the template has no PART_Delete, and then nothing
            // raises the event.
            if (GetTemplateChild(ElementDeleteButton) is Button button)
            {
                button.Click += OnDeleteButtonClick;
            }
        }

        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            // The control is passed as the event source, so a handler can tell which selector
            // asked to be deleted.
            RaiseEvent(new RoutedEventArgs(DeleteEntitySelectorEvent, this));
        }
    }
}
