/*
 * Offers the filters one side of a clash rule can take and writes the chosen one into the rule's
 * own descriptor. The fixed choices come first: an empty filter, then part-identifier filters for
 * the view's visible and selected objects. One equality filter per model file and one per model
 * group follow. If the side's current filter matches none of these, a clone of it is kept as an
 * extra fixed choice. Choice is not stored but found each time by matching the list against the
 * descriptor. Handlers on the model files and groups rebuild the list, and Dispose detaches them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Issues
{
  /// <summary>
  /// Edits which objects one side of a clash rule selects. The choices are all objects, the objects
  /// visible or selected in the 3D view (their identifiers are taken when chosen), one model, one
  /// model group, and the filter the side had when it matches none of these.
  /// </summary>
  public sealed class EntitySelectorControlVM : BindingSource, IDisposable
  {
    private readonly IProjectData _projectData;
    private readonly IWorkspace _workspace;
    private readonly List<CompositeFilterDescriptor> _fixedChoices;
    private readonly IDisposable[] _handlers;
    private CompositeFilterDescriptor[] _choices;

    public EntitySelectorControlVM(CompositeFilterDescriptor compositeFilterDescriptor, IProjectData projectData, IWorkspace workspace)
    {
      CompositeFilterDescriptor = compositeFilterDescriptor;
      _projectData = projectData;
      _workspace = workspace;
      // The visible and selected choices start with no identifiers. IsSameChoice ignores
      // identifier values, so they still match a rule filter of the same origin whatever parts it
      // lists.
      _fixedChoices = new List<CompositeFilterDescriptor> { new CompositeFilterDescriptor(), PartsFilter(DefinedFrom.Visible, new string[0]), PartsFilter(DefinedFrom.Selected, new string[0]) };
      UpdateChoices();
      // Null here means the current filter matches no choice. The clone keeps it choosable, and
      // UpdateChoices must run again so that _choices includes it.
      if (Choice == null)
      {
        _fixedChoices.Add(compositeFilterDescriptor.Clone());
        UpdateChoices();
      }
      // The returned handles are kept so that Dispose can detach both handlers.
      _handlers = new[] { projectData.ModelFiles.AddCollectionChangedHandler(OnLibraryChanged), projectData.ModelGroups.AddCollectionChangedHandler(OnLibraryChanged) };
    }

    public CompositeFilterDescriptor CompositeFilterDescriptor { get; }

    public IEnumerable<CompositeFilterDescriptor> Choices
    {
      get { return _choices; }
    }

    /// <summary>
    /// Setting a choice writes its filter into <see cref="CompositeFilterDescriptor"/>, the one the rule holds.
    /// </summary>
    public CompositeFilterDescriptor Choice
    {
      // Null when no entry matches, for example a model filter whose model was removed from the
      // project after construction.
      get { return _choices.FirstOrDefault(c => IsSameChoice(c, CompositeFilterDescriptor)); }
      set
      {
        // A null value is ignored, so clearing the view's selection leaves the rule's filter
        // unchanged.
        if (value == null)
          return;
        // Only the visible and selected choices read the workspace. For those, the part
        // identifiers are collected at the moment of choosing, not when the list was built.
        var objects = value.DefinedFrom == DefinedFrom.Visible ? _workspace.Objects.Visible
                    : value.DefinedFrom == DefinedFrom.Selected ? _workspace.Objects.Selected : null;
        // Objects with no model part are skipped. Other choices are written as a clone rather than
        // as the list's own instance.
        var filter = objects != null && IsPartsFilter(value)
          ? PartsFilter(value.DefinedFrom.Value, objects.Select(_projectData.ModelParts.GetPart).Where(part => part != null).Select(part => part.Identifier).ToArray())
          : value.Clone();
        // The values are copied into the existing descriptor because the rule holds that instance;
        // assigning a new descriptor would not reach the rule.
        CompositeFilterDescriptor.DefinedFrom = filter.DefinedFrom;
        CompositeFilterDescriptor.FilterDescriptors = filter.FilterDescriptors;
        RaisePropertyChanged("Choice");
      }
    }

    public void Dispose()
    {
      foreach (var handler in _handlers)
        handler.Dispose();
    }

    private void OnLibraryChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateChoices();
      // Choice is raised as well, because it is looked up in the rebuilt list and may now resolve
      // to a different entry or to null.
      RaisePropertyChanged("Choices", "Choice");
    }

    private void UpdateChoices()
    {
      // Order is fixed choices first, then model files, then model groups, each in the project's
      // own order.
      _choices = _fixedChoices
        .Concat(_projectData.ModelFiles.Select(m => ValueFilter(ModelPartProperties.ModelFileIdentifier, m.Identifier)))
        .Concat(_projectData.ModelGroups.Select(g => ValueFilter(ModelPartProperties.ModelGroupIdentifier, g.Identifier)))
        .ToArray();
    }

    private static bool IsPartsFilter(CompositeFilterDescriptor filter)
    {
      // Only a filter with exactly one descriptor, on the part identifier, counts; anything else
      // is cloned as it is.
      return filter.FilterDescriptors.Length == 1 && filter.FilterDescriptors[0].Property == ModelPartProperties.Identifier;
    }

    /// <summary>
    /// Part identifier lists are told apart by where they came from only; other filters match on
    /// every property, operator and value.
    /// </summary>
    private static bool IsSameChoice(CompositeFilterDescriptor choice, CompositeFilterDescriptor filter)
    {
      // Example: a rule filter from Selected that lists 3 parts matches the Selected choice with
      // its empty list, because identifier values are skipped; a model filter matches only the
      // choice with the same model identifier. Lengths are compared first because Zip stops at the
      // shorter sequence.
      return choice.DefinedFrom == filter.DefinedFrom
        && choice.FilterDescriptors.Length == filter.FilterDescriptors.Length
        && choice.FilterDescriptors.Zip(filter.FilterDescriptors, (a, b) => a.Property == b.Property && a.Operator == b.Operator
                                                                          && (a.Property == ModelPartProperties.Identifier || Equals(a.Value, b.Value))).All(same => same);
    }

    private static CompositeFilterDescriptor PartsFilter(DefinedFrom definedFrom, string[] identifiers)
    {
      var filter = ValueFilter(ModelPartProperties.Identifier, identifiers);
      // ValueFilter sets Equal, but an identifier list needs In.
      filter.FilterDescriptors[0].Operator = FilterOperator.In;
      filter.DefinedFrom = definedFrom;
      return filter;
    }

    private static CompositeFilterDescriptor ValueFilter(string property, object value)
    {
      return new CompositeFilterDescriptor { FilterDescriptors = new[] { new FilterDescriptor { Property = property, Operator = FilterOperator.Equal, Value = value } } };
    }
  }
}
