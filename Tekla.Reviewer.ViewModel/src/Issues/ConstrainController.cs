/*
 * Handles the commands that edit, add and remove constraint rules, leaving the actual editing UI
 * to subscribers of its events. Edit and Remove ignore a null rule, a rule whose analysis is
 * running, or a rule whose status carries the Dirty flag. Add builds a geometry clash rule whose
 * two entity sets both list the identifiers of the entities currently visible in the viewport,
 * wraps it in a ConstrainInfo and raises EditConstrain; the new rule is not put into Constrains
 * here. Remove raises Removing so a subscriber can cancel, then drops the associations and the
 * rule itself, and finally raises Removed.
 */
namespace Tekla.Reviewer.ViewModel.Issues
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Services;
    using Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash;
    using Tekla.WPF.Composition;

    [Export(typeof(ConstrainController))]
    public sealed class ConstrainController
    {
        /// <summary>
        /// Set by MEF composition before any command handler runs; the private getter limits
        /// reading to this class.
        /// </summary>
        [Import(typeof(IConstrains))]
        public IConstrains Constrains { private get; set; }

        [Import(typeof(IAssociationManager))]
        public IAssociationManager AssociationManager { private get; set; }

        [Import(typeof(ISearch))]
        public ISearch Search { private get; set; }

        [Import(typeof(IViewportContext))]
        public IViewportContext ViewportContext { private get; set; }

        /// <summary>
        /// Raised by Edit for an existing rule and by Add for a freshly built one, carrying the
        /// rule's ConstrainInfo.
        /// </summary>
        public event EventHandler<ConstrainEventArgs> EditConstrain;

        [CommandHandler("Constrain.Edit", typeof(IConstrainInfo))]
        public void Edit(IConstrainInfo constrainInfo)
        {
            // A rule that is being analysed or is marked Dirty cannot be edited, so the command
            // silently does nothing.
            if (constrainInfo == null ||
                constrainInfo.IsAnalysing ||
                constrainInfo.Constrain.Status.HasFlag(PrimitiveStatus.Dirty))
            {
                return;
            }

            this.EditConstrain.Raise(this, new ConstrainEventArgs(constrainInfo));
        }

        [CommandHandler("Constrain.Add")]
        public void Add()
        {
            // Asks the rule store for a name derived from the base text and the suffix format.
            String name = Constrains.CreateName("New rule", " {0}");

            Constrain constrain = new Constrain
            {
                Name = name,
                Criteria = new ClashingObjectsCriteria
                {
                    EntitySetsDefinitionType = ClashingObjectsCriteria.EntitySetsDefinitionTypeDefinition,
                    EntitySets = new[]
                    {
                        new EntitySelector
                        {
                            // Both selectors start out identical, so the new rule checks the
                            // visible entities against themselves until the user edits it.
                            Type = EntitySelectorType.Exclusive,
                            Terms = new SearchTerm[]
                            {
                                new IdentifierSearchTerm
                                {
                                    Include = true,
                                    Identifiers = ViewportContext.VisibleEntities.Select(entity => entity.Identifier).ToArray()
                                }
                            }
                        },
                        new EntitySelector
                        {
                            Type = EntitySelectorType.Exclusive,
                            Terms = new SearchTerm[]
                            {
                                new IdentifierSearchTerm
                                {
                                    Include = true,
                                    Identifiers = ViewportContext.VisibleEntities.Select(entity => entity.Identifier).ToArray()
                                }
                            }
                        }
                    }
                }
            };

            ConstrainInfo constrainInfo = new ConstrainInfo(constrain, Search);

            this.EditConstrain.Raise(this, new ConstrainEventArgs(constrainInfo));
        }

        [CommandHandler("Constrain.Remove", typeof(IConstrainInfo))]
        public void Remove(IConstrainInfo constrainInfo)
        {
            if (constrainInfo == null ||
                constrainInfo.IsAnalysing ||
                constrainInfo.Constrain.Status.HasFlag(PrimitiveStatus.Dirty))
            {
                return;
            }

            ConstrainCancelEventArgs eventArgs = new ConstrainCancelEventArgs
            {
                ConstrainInfo = constrainInfo
            };

            // Subscribers may set Cancel to veto the removal.
            this.Removing.Raise(this, eventArgs);

            if (!eventArgs.Cancel)
            {
                Constrain constrain = eventArgs.ConstrainInfo.Constrain;
                // The associations of each issue are removed first, then those of the rule, and
                // only then does the rule leave the store.
                foreach (var issue in constrain.Issues)
                {
                    AssociationManager.RemoveAllAssociations(issue);
                }

                AssociationManager.RemoveAllAssociations(constrain);
                Constrains.Remove(constrain);

                // Raised only when the removal was not cancelled.
                this.Removed.Raise(this, new ConstrainEventArgs(constrainInfo));
            }
        }

        public event EventHandler<ConstrainCancelEventArgs> Removing;

        public event EventHandler<ConstrainEventArgs> Removed;
    }
}
