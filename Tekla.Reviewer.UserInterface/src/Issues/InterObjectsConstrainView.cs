/*
 * Edits a clash constraint's settings inside a templated WPF control whose data context is an
 * IConstraintInfo. When the constraint's criteria is a ClashCriteria, the control keeps one
 * EntitySelectorControlVM per composite filter descriptor in an observable collection. That
 * collection is rebuilt on every data context change and disposed on unload. Adding or deleting a
 * selector rewrites the criteria's descriptor array from the collection and pushes the template's
 * binding group. The binding group host holds an edit transaction that OnApplyTemplate opens, so
 * BeginEdit, CommitEdit and CancelEdit need the template applied first. Edits in the distance text
 * boxes are parsed into the matching distance parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.Issues
{
    /// <summary>
    /// These part names must match the named elements in the control template; OnApplyTemplate
    /// tolerates a missing part, but the edit methods and add/delete handlers then dereference null
    /// fields.
    /// </summary>
    [TemplatePart(Name = ElementMinimumDistanceTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementNameTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementOverlapToleranceTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementBindingGroupHost, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ElementAddButton, Type = typeof(Button))]
    public class InterObjectsConstrainView : Control
    {
        /// <summary>
        /// Points the default style key at this type so the theme style that supplies the template
        /// is found.
        /// </summary>
        static InterObjectsConstrainView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InterObjectsConstrainView), 
                new FrameworkPropertyMetadata(typeof(InterObjectsConstrainView)));
        }

        /// <summary>
        /// The two services are kept only to pass them to every EntitySelectorControlVM this view
        /// creates.
        /// </summary>
        public InterObjectsConstrainView(IProjectData projectData, BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspace workspace)
        {
            if (projectData is null)
                throw new ArgumentException(nameof(projectData));
            if (workspace is null)
                throw new ArgumentException(nameof(workspace));

            _projectData = projectData;
            _workspace = workspace;

            DataContextChanged += OnDataContextChanged;
            // The delete event bubbles up from EntitySelectorControl instances in the template, so
            // one handler here serves every selector.
            AddHandler(EntitySelectorControl.DeleteEntitySelectorEvent, new RoutedEventHandler(OnDeleteEntitySelector));
            // This is registered on this instance, so it runs only for edits inside this view.
            AddHandler(TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(OnDistanceChanged));
            // Disposes the selector view models and empties the list, but leaves the criteria's
            // descriptors alone.
            Unloaded += (s, e) =>
            {
                foreach (IDisposable d in from entitySelector in EntitySelectors
                                          let d = (IDisposable)entitySelector
                                          where d != null
                                          select d)
                {
                    d.Dispose();
                }
                _entitySelectors.Clear();
            };
        }

        /// <summary>
        /// Wires the template parts, which may be null if the template omits them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild(ElementAddButton) is Button addButton)
            {
                addButton.Click += OnAddEntitySelector;
            }
            _nameTextBox = GetTemplateChild(ElementNameTextBox) as TextBox;
            if (_nameTextBox != null)
            {
                _nameTextBox.TextChanged += OnNameTextChanged;
            }
            // Opening the edit here is what lets a later CancelEdit roll back changes made through
            // the template's bindings.
            _bindingGroupHost = Template.FindName(ElementBindingGroupHost, this) as FrameworkElement;
            if (_bindingGroupHost != null)
            {
                _bindingGroupHost.BindingGroup.BeginEdit();
            }
        }

        /// <summary>
        /// Pushes the name to its source on every keystroke rather than waiting for the commit.
        /// </summary>
        private static void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox?.BindingGroup?.UpdateSources();
        }

        /// <summary>
        /// Cancels the edit.
        /// </summary>
        public void CancelEdit()
        {
            _bindingGroupHost.BindingGroup.CancelEdit();
        }

        /// <summary>
        /// Commit edit.
        /// </summary>
        /// <returns>bool</returns>
        public bool CommitEdit()
        {
            // Short-circuits: if the name's sources fail to update, the host group's CommitEdit is
            // never called.
            return _nameTextBox.BindingGroup.UpdateSources() && _bindingGroupHost.BindingGroup.CommitEdit();
        }

        public void BeginEdit()
        {
            _bindingGroupHost.BindingGroup.BeginEdit();
        }

        /// <summary>
        /// Old view models are disposed before the list is cleared, so none outlive the constraint
        /// they wrapped.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // entity selectors
            foreach (IDisposable d in from entitySelector in EntitySelectors
                                      select (IDisposable)entitySelector)
            {
                d.Dispose();
            }
            EntitySelectors.Clear();

            // Any other data context, or non-clash criteria, leaves the list empty.
            if (e.NewValue is IConstraintInfo constraintInfo && (constraintInfo.Constraint.Criteria is ClashCriteria))
            {
                // One view model per descriptor, in the descriptor array's order.
                foreach (CompositeFilterDescriptor compositeFilterDescriptor in 
                            ((ClashCriteria)constraintInfo.Constraint.Criteria).CompositeFilterDescriptors)
                {
                    EntitySelectors.Add(new EntitySelectorControlVM(compositeFilterDescriptor, _projectData, _workspace));
                }
            }
        }

        /// <summary>
        /// A new empty descriptor is appended, then the criteria's array is rebuilt from the whole
        /// list so the two keep the same order and count. With non-clash criteria nothing happens
        /// and the click keeps bubbling.
        /// </summary>
        private void OnAddEntitySelector(object sender, RoutedEventArgs e)
        {
            if (DataContextAsConstraint != null && DataContextAsConstraint.Criteria is ClashCriteria)
            {
                var compositeFilterDescriptor = new CompositeFilterDescriptor();
                _entitySelectors.Add(new EntitySelectorControlVM(compositeFilterDescriptor, _projectData, _workspace));
                (DataContextAsConstraint.Criteria as ClashCriteria).CompositeFilterDescriptors = EntitySelectors.Select(vm => vm.CompositeFilterDescriptor).ToArray();
                _bindingGroupHost.BindingGroup.UpdateSources();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The OriginalSource identifies which selector control raised the delete; its DataContext
        /// is the view model to drop.
        /// </summary>
        private void OnDeleteEntitySelector(object source, RoutedEventArgs e)
        {
            if (e.OriginalSource is EntitySelectorControl original && original.DataContext is EntitySelectorControlVM)
            {
                EntitySelectorControlVM selectorControlVM = original.DataContext as EntitySelectorControlVM;
                if (DataContextAsConstraint != null && DataContextAsConstraint.Criteria is ClashCriteria)
                {
                    // Removed from the list before the descriptor array is rebuilt, so the array
                    // no longer holds that descriptor.
                    EntitySelectors.Remove(selectorControlVM);
                    ((IDisposable)selectorControlVM)?.Dispose();
                    (DataContextAsConstraint.Criteria as ClashCriteria).CompositeFilterDescriptors = EntitySelectors.Select(vm => vm.CompositeFilterDescriptor).ToArray();
                    _bindingGroupHost.BindingGroup.UpdateSources();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Only the overlap tolerance and minimum distance boxes are handled, chosen by the
        /// sender's element name; edits in any other TransactionalTextBox are ignored.
        /// </summary>
        private void OnDistanceChanged(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TransactionalTextBox original && DataContextAsConstraint != null)
            {
                if (DataContextAsConstraint.Criteria is ClashCriteria constraintCriteria)
                {
                    DistanceParameter distanceParameter = null;
                    if (ElementOverlapToleranceTextBox.Equals(original.Name))
                    {
                        distanceParameter = constraintCriteria.OverlapTolerance;
                    }
                    else if (ElementMinimumDistanceTextBox.Equals(original.Name))
                    {
                        distanceParameter = constraintCriteria.MinimumDistance;
                    }
                    if (distanceParameter != null)
                    {
                        // Text is read in the current culture and in the parameter's presentation
                        // unit; the parse's success flag is not checked, so only the result's
                        // value is used.
                        Distance.TryParse(original.Text, CultureInfo.CurrentCulture,
                              distanceParameter.PresentationUnit, out Distance result);

                        // NaN or negative results become 0.0, so a parsed value of -5 mm is stored
                        // as 0.0, while 12.5 mm is stored as 12.5.
                        distanceParameter.Millimeters = !double.IsNaN(result.Millimeters) && result.Millimeters >= 0.0 ? 
                            result.Millimeters : 
                            0.0;
                    }
                }
            }
        }

        /// <summary>
        /// Null whenever the data context is not an IConstraintInfo; every handler checks this
        /// first.
        /// </summary>
        private Constraint DataContextAsConstraint
        {
            get
            {
                return (DataContext is IConstraintInfo ? ((IConstraintInfo)DataContext).Constraint : null);
            }
        }

        /// <summary>
        /// Always the same collection instance, so template bindings stay valid while its contents
        /// are replaced.
        /// </summary>
        public ObservableCollection<EntitySelectorControlVM> EntitySelectors
        {
            get
            {
                return _entitySelectors;
            }
        }

        private readonly IProjectData _projectData;

        private readonly BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspace _workspace;

        private readonly ObservableCollection<EntitySelectorControlVM> _entitySelectors =
                new ObservableCollection<EntitySelectorControlVM>();

        /// <summary>
        /// Set in OnApplyTemplate; CommitEdit uses its binding group.
        /// </summary>
        private TextBox _nameTextBox;

        /// <summary>
        /// Set in OnApplyTemplate; its binding group carries the edit transaction.
        /// </summary>
        private FrameworkElement _bindingGroupHost;

        private const string ElementAddButton = "PART_Add";
        private const string ElementBindingGroupHost = "PART_BindingGroupHost";
        private const string ElementNameTextBox = "PART_NameTextBox";
        private const string ElementOverlapToleranceTextBox = "PART_OverlapToleranceTextBox";
        private const string ElementMinimumDistanceTextBox = "PART_MinimumDistanceTextBox";
    }
}
