/*
 * Attaches watermarks to controls through the Watermark attached property. Setting the property
 * subscribes the control's Loaded event, and every Loaded builds a fresh WatermarkBehavior that is
 * kept in a private attached property. Init creates the adorner and registers change handlers for
 * focus, combo box text and selection, HasText, drag, TextChanged and item changes. Each of these
 * ends in UpdateAdorner, which adds or removes the adorner by testing ShouldShowWatermark.
 * OnControlUnloaded undoes every subscription. A static dictionary shared by all instances maps
 * item container generators back to their items controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Attached behavior that shows a watermark on empty text boxes, combo boxes and items controls.
    /// </summary>
    public sealed class WatermarkBehavior
    {
        #region Fields
        /// <summary>
        /// Can hold any object, and it becomes the adorner's content. A change starts setup through
        /// OnWatermarkChanged, and the default is null.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached("Watermark", typeof(Object), typeof(WatermarkBehavior), new FrameworkPropertyMetadata(null, OnWatermarkChanged));
        /// <summary>
        /// A read-only attached flag, written only through this key by SetHasText when a TextBox's
        /// text changes. It defaults to false.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasText", typeof(bool), typeof(WatermarkBehavior), new UIPropertyMetadata(false));
        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;
        /// <summary>
        /// A per-control slot for the live behavior, so the next Loaded can tear down the previous
        /// one before building a new one.
        /// </summary>
        private static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached("Behavior", typeof(WatermarkBehavior), typeof(WatermarkBehavior));

        private readonly Control _control;
        private WatermarkAdorner _watermarkAdorner;
        /// <summary>
        /// A single delegate is stored so that OnControlUnloaded removes the same instance it
        /// added. A new lambda would not match and would be left registered.
        /// </summary>
        private readonly EventHandler _updateHandler;
        /// <summary>
        /// Static and keyed by ItemContainerGenerator, so ItemsChanged can check its sender.
        /// Entries are removed on unload.
        /// </summary>
        private static readonly Dictionary<Object, ItemsControl> ItemsControls = new Dictionary<Object, ItemsControl>();
        #endregion

        #region Access Methods
        public static Object GetWatermark(DependencyObject d)
        {
            return d.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject d, Object value)
        {
            d.SetValue(WatermarkProperty, value);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            // Targets that are not a Control are ignored.
            if (control == null) { return; }
            // A control that is already loaded is set up at once. Setup also runs on every
            // Loaded.
            control.Loaded -= OnControlLoaded;
            // Removing before adding keeps exactly one Loaded subscription, even when the
            // watermark is set many times.
            control.Loaded += OnControlLoaded;
            if (control.IsLoaded) { OnControlLoaded(control, new RoutedEventArgs()); }
        }

        public static Boolean GetHasText(Control obj)
        {
            return (Boolean)obj.GetValue(HasTextProperty);
        }

        private static void SetHasText(Control obj, Boolean value)
        {
            obj.SetValue(HasTextPropertyKey, value);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Private. Instances are created only in OnControlLoaded, and the null check rejects a
        /// missing control.
        /// </summary>
        private WatermarkBehavior(Control control)
        {
            if (control == null) { throw new ArgumentNullException("control"); }
            _control = control;
            _updateHandler = (sender, args) => UpdateAdorner();
        }
        #endregion

        #region Methods
        private void Init()
        {
            // The adorner takes the watermark value current at setup. A later change is picked up
            // because OnWatermarkChanged rebuilds the behavior.
            _watermarkAdorner = new WatermarkAdorner(_control, GetWatermark(_control));

            // this is nasty. We have to have individual handlers for each possible type of interest to react to change in any interesting property. 
            var hasFocusBinding = DependencyPropertyDescriptor.FromProperty(UIElement.IsFocusedProperty, typeof(FrameworkElement));
            // Focus changes matter because ShouldShowWatermark hides the watermark while the
            // control has any kind of focus.
            if (hasFocusBinding != null) { hasFocusBinding.AddValueChanged(_control, _updateHandler); }

            var hasKeyboardFocusBinding = DependencyPropertyDescriptor.FromProperty(UIElement.IsKeyboardFocusedProperty, typeof(FrameworkElement));
            if (hasKeyboardFocusBinding != null) { hasKeyboardFocusBinding.AddValueChanged(_control, _updateHandler); }

            var hasKeyboardFocusWithinBinding = DependencyPropertyDescriptor.FromProperty(UIElement.IsKeyboardFocusWithinProperty, typeof(FrameworkElement));
            if (hasKeyboardFocusWithinBinding != null) { hasKeyboardFocusWithinBinding.AddValueChanged(_control, _updateHandler); }

            var comboBoxTextBinding = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));
            // For combo boxes, the text, selected index and selected item together decide
            // emptiness, so each one is watched.
            if (comboBoxTextBinding != null) { comboBoxTextBinding.AddValueChanged(_control, _updateHandler); }

            var comboBoxSelectedIndexBinding = DependencyPropertyDescriptor.FromProperty(Selector.SelectedIndexProperty, typeof(ComboBox));
            if (comboBoxSelectedIndexBinding != null) { comboBoxSelectedIndexBinding.AddValueChanged(_control, _updateHandler); }

            var comboBoxSelectedItemBinding = DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(ComboBox));
            if (comboBoxSelectedItemBinding != null) { comboBoxSelectedItemBinding.AddValueChanged(_control, _updateHandler); }

            var hasTextBinding = DependencyPropertyDescriptor.FromProperty(HasTextProperty, typeof(TextBoxBase));
            // HasText is written by OnTextBoxTextChanged, so watching it here makes typing into or
            // clearing a TextBox toggle the adorner.
            if (hasTextBinding != null) { hasTextBinding.AddValueChanged(_control, _updateHandler); }

            // The watermark is removed while something is dragged over the control and
            // re-evaluated when the drag leaves.
            _control.DragEnter += OnTextBoxDragEnter;
            _control.DragLeave += OnTextBoxDragLeave;
            _control.Unloaded += OnControlUnloaded;

            if (_control is TextBoxBase) { ((TextBoxBase)_control).TextChanged += OnTextBoxTextChanged; }

            if (_control is ItemsControl && !(_control is ComboBox))
            {
                var itemsControlControl = ((ItemsControl)_control);
                itemsControlControl.ItemContainerGenerator.ItemsChanged += ItemsChanged;
                // The generator is registered here so that ItemsChanged accepts events from it.
                ItemsControls[itemsControlControl.ItemContainerGenerator] = itemsControlControl;

                // Bind to the ItemsSource property of the ItemsControl.
                var dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, itemsControlControl.GetType());
                // ItemsSource is observed on the control's runtime type, and the same type is used
                // for removal on unload.
                dpd.AddValueChanged(itemsControlControl, ItemsSourceChanged);
            }
            // Sets the initial state immediately, without waiting for the first change.
            UpdateAdorner();
        }

        /// <summary>
        /// Returns true only when the control is unfocused and empty. For example, a combo box with
        /// Text "", SelectedIndex -1 and SelectedItem null shows the watermark, and selecting any
        /// item hides it. A RichTextBox is a TextBoxBase but not a TextBox, so it never shows one.
        /// Controls that are not combo boxes, text boxes or items controls also never show one.
        /// </summary>
        private static Boolean ShouldShowWatermark(Control c)
        {
            // no point showing the watermark if your focus is elsewhere.
            if (c.IsFocused || c.IsKeyboardFocused || c.IsKeyboardFocusWithin) { return false; }

            var comboBox = c as ComboBox;
            if (comboBox != null) { return (String.IsNullOrEmpty(((ComboBox)c).Text) && ((ComboBox)c).SelectedIndex == -1 && ((ComboBox)c).SelectedItem == null); }

            var baseBox = c as TextBoxBase;
            // Text boxes return here, before the items-control test.
            if (baseBox != null) { return (baseBox is TextBox && String.IsNullOrEmpty(((TextBox)c).Text)); }

            // empty items controls should have a watermark...but NOT combo boxen
            var itemsControl = c as ItemsControl;
            // An items control counts as empty only when Items.Count is 0.
            return (itemsControl != null && itemsControl.Items.Count == 0);
        }

        private void UpdateAdorner()
        {
            // Adds this behavior's adorner when the watermark should show, and otherwise removes
            // every WatermarkAdorner on the control.
            if (ShouldShowWatermark(_control)) { AdornerExtensions.TryAddAdorner(_control, _watermarkAdorner); } else { AdornerExtensions.TryRemoveAdorners<WatermarkAdorner>(_control); }
        }
        #endregion

        #region Event Handlers
        private static void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // A behavior left from an earlier Loaded is torn down through its own
            // OnControlUnloaded before the new one takes its place.
            var control = (Control)sender;
            // A behavior already set up on the control, e.g. before the watermark changed, is
            // taken down first so its handlers and adorner do not stay beside the new ones.
            (control.GetValue(BehaviorProperty) as WatermarkBehavior)?.OnControlUnloaded(control, e);
            var watermarkBehavior = new WatermarkBehavior(control);
            control.SetValue(BehaviorProperty, watermarkBehavior);
            // Init runs after the instance is stored, so the slot already points to it while the
            // subscriptions are made.
            watermarkBehavior.Init();
        }

        private void OnTextBoxDragLeave(object sender, DragEventArgs e)
        {
            // When the drag ends, the normal rules decide again whether to show the watermark.
            UpdateAdorner();
        }

        private void OnTextBoxDragEnter(object sender, DragEventArgs e)
        {
            // Removes the watermark without consulting ShouldShowWatermark.
            AdornerExtensions.TryRemoveAdorners<WatermarkAdorner>(_control);
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = _control as TextBox;
            if (textBox != null)
            {
                // Null and "" both count as no text.
                var hasText = !String.IsNullOrEmpty(textBox.Text);
                SetHasText(_control, hasText);
            }
        }

        private void ItemsSourceChanged(object sender, EventArgs e)
        {
            // If ItemsSource is null, the adorner is added without the focus and item checks. A
            // non-null source goes through the normal test.
            var ic = (ItemsControl)sender;
            // This event could get raised before Bindings are set, make sure there are items before removing the adorner.
            if (ic.ItemsSource != null) { UpdateAdorner(); } else { AdornerExtensions.TryAddAdorner(_control, _watermarkAdorner); }
        }

        private void ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            ItemsControl itemsControl;
            // Events from generators not in the shared dictionary are ignored.
            if (ItemsControls.TryGetValue(sender, out itemsControl)) { UpdateAdorner(); }
        }

        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors Init in reverse, using the same handler delegates and property descriptors.
            // It also runs from OnControlLoaded to tear down a replaced behavior.
            _control.Unloaded -= OnControlUnloaded;
            RemoveValueChanged(UIElement.IsFocusedProperty, typeof(FrameworkElement), _updateHandler);
            RemoveValueChanged(UIElement.IsKeyboardFocusedProperty, typeof(FrameworkElement), _updateHandler);
            RemoveValueChanged(UIElement.IsKeyboardFocusWithinProperty, typeof(FrameworkElement), _updateHandler);
            RemoveValueChanged(ComboBox.TextProperty, typeof(ComboBox), _updateHandler);
            RemoveValueChanged(Selector.SelectedIndexProperty, typeof(ComboBox), _updateHandler);
            RemoveValueChanged(Selector.SelectedItemProperty, typeof(ComboBox), _updateHandler);
            RemoveValueChanged(HasTextProperty, typeof(TextBoxBase), _updateHandler);
            _control.DragEnter -= OnTextBoxDragEnter;
            _control.DragLeave -= OnTextBoxDragLeave;
            if (_control is TextBoxBase) { ((TextBoxBase)_control).TextChanged -= OnTextBoxTextChanged; }
            var itemsControlControl = _control as ItemsControl;
            if (itemsControlControl != null && !(_control is ComboBox))
            {
                itemsControlControl.ItemContainerGenerator.ItemsChanged -= ItemsChanged;
                ItemsControls.Remove(itemsControlControl.ItemContainerGenerator);
                RemoveValueChanged(ItemsControl.ItemsSourceProperty, itemsControlControl.GetType(), ItemsSourceChanged);
            }
            AdornerExtensions.TryRemoveAdorners<WatermarkAdorner>(_control);
        }

        private void RemoveValueChanged(DependencyProperty property, Type targetType, EventHandler handler)
        {
            // Looks up the same descriptor that Init used, so the registration can be matched and
            // removed.
            var descriptor = DependencyPropertyDescriptor.FromProperty(property, targetType);
            if (descriptor != null) { descriptor.RemoveValueChanged(_control, handler); }
        }
        #endregion
    }
}
