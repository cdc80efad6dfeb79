/*
 * Turns the Constrain.Edit, Constrain.Add and Constrain.Remove commands into events and store
 * calls for constraint rules. No editing is done here: Edit and Add both hand an IConstraintInfo
 * to EditConstraint subscribers, and Add does not put its new constraint into Constraints itself.
 * Remove checks the constraint, lets Removing handlers veto, and then deletes it from Constraints.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
  [Export(typeof(ConstraintController))]
  public sealed class ConstraintController
  {
    /// <summary>
    /// Backing delegates for the three events; the explicit add and remove accessors only combine
    /// handlers into these fields.
    /// </summary>
    private EventHandler<EventArgs<IConstraintInfo>> _editConstraint;
    private EventHandler<CancelEventArgs<IConstraintInfo>> _removing;
    private EventHandler<EventArgs<IConstraintInfo>> _removed;

    public event EventHandler<EventArgs<IConstraintInfo>> EditConstraint
    {
      add { _editConstraint += value; }
      remove { _editConstraint -= value; }
    }

    public event EventHandler<CancelEventArgs<IConstraintInfo>> Removing
    {
      add { _removing += value; }
      remove { _removing -= value; }
    }

    public event EventHandler<EventArgs<IConstraintInfo>> Removed
    {
      add { _removed += value; }
      remove { _removed -= value; }
    }

    [Import(typeof(IConstraints))]
    public IConstraints Constraints { private get; set; }

    [Import(typeof(IModelParts))]
    public IModelParts ModelParts { private get; set; }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { private get; set; }

    [CommandHandler("Constrain.Edit", typeof(IConstraintInfo))]
    public void Edit(IConstraintInfo constraint)
    {
      // A null command parameter is ignored, so no event is raised without a constraint.
      if (constraint == null)
        return;

      _editConstraint.Raise(this, new EventArgs<IConstraintInfo>(constraint));
    }

    [CommandHandler("Constrain.Add")]
    public void Add()
    {
      // The name comes from Constraints.CreateName, given the localized new-rule text and a " {0}"
      // pattern.
      var name = Constraints.CreateName(Application.Current.FindStringResource("ConstraintController.NewRule"), " {0}");

      // The new rule's criteria hold two composite filters, one for the primary side and one for
      // the secondary side, each limited by an In filter on part identifier.
      var constraint = new Constraint
      {
        Name = name,
        Criteria = new ClashCriteria
        {
          CompositeFilterDescriptors = new[] 
          { 
            new CompositeFilterDescriptor
            {
              DefinedFrom = DefinedFrom.Primary,
              FilterDescriptors = new[]
              {
                new FilterDescriptor
                {
                  // Each side's identifier list is built separately from the workspace objects
                  // visible when the command runs, so both sides start with the same set of parts.
                  Property = ModelPartProperties.Identifier,
                  Operator = FilterOperator.In,
                  Value = Workspace.Objects.Visible.Select(obj => ModelParts.GetPart(obj)).Select(part => part.Identifier).ToArray()
                }
              }
            },
            new CompositeFilterDescriptor 
            {
              DefinedFrom = DefinedFrom.Secondary,
              FilterDescriptors = new []
              {
                new FilterDescriptor
                {
                  Property = ModelPartProperties.Identifier,
                  Operator = FilterOperator.In,
                  Value = Workspace.Objects.Visible.Select(obj => ModelParts.GetPart(obj)).Select(part => part.Identifier).ToArray()
                }
              }
            }
          }
        }
      };

      var constraintInfo = new ConstraintInfo(constraint, ModelParts);

      _editConstraint.Raise(this, new EventArgs<IConstraintInfo>(constraintInfo));
    }

    [CommandHandler("Constrain.Remove", typeof(IConstraintInfo))]
    public void Remove(IConstraintInfo constraint)
    {
      if (constraint == null)
        return;

      // Constraints under analysis or flagged TemplateDefined are left in place silently, and
      // neither Removing nor Removed is raised for them.
      if (constraint.IsAnalysing || constraint.Constraint.Status.HasFlag(PrimitiveStatus.TemplateDefined))
        return;

      var cancelEventArgs = new CancelEventArgs<IConstraintInfo>(constraint);

      _removing.Raise(this, cancelEventArgs);

      // Any Removing handler that sets Cancel stops the removal, and Removed is then not raised
      // either.
      if (cancelEventArgs.Cancel == false)
      {
        Constraints.Remove(cancelEventArgs.Value.Constraint);
        _removed.Raise(this, new EventArgs<IConstraintInfo>(constraint));
      }
    }
  }
}
