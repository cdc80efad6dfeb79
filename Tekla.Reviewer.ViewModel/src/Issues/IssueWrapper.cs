/*
 * Wraps a single review issue together with its constraint so it can be bound in the view, and
 * enumerates as a sequence holding just that issue. Visibility, selection and highlight are kept
 * as local flags whose setters notify listeners only when the value actually changes. The issue's
 * entities are resolved into model parts through the injected parts lookup: the entity list is
 * rebuilt on every read, while the names text is built on first read and then cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using Tekla.BIM.Toolkit;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    public sealed class IssueWrapper : BindingSource, IEnumerable<Issue>, IObjectContainer, IViewItemStates
    {
        bool _visible = true;
        bool _selected;
        bool _highlighted;

        readonly IModelParts _modelParts;
        string _entityNames;

        /// <summary>
        /// All three arguments are required, and a null one throws before any state is assigned.
        /// </summary>
        public IssueWrapper(IModelParts modelParts, Issue issue, Constraint constraint)
        {
            if (modelParts == null)
            {
                throw new ArgumentNullException("modelParts");
            }
            if (issue == null)
            {
                throw new ArgumentNullException("issue");
            }
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            WrappedIssue = issue;
            Constraint = constraint;

            _modelParts = modelParts;
        }

        public IEnumerator<Issue> GetEnumerator()
        {
            // The enumerator yields exactly one element, the wrapped issue.
            yield return WrappedIssue;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Issue WrappedIssue { get; private set; }

        public Constraint Constraint { get; private set; }

        public IEnumerable<ReferenceObject> Entities
        {
            // Each issue entity can map to zero or more parts, and this flattens them all; the
            // lookup runs again on every read, since nothing is cached here.
            get { return WrappedIssue.Entities.SelectMany(_modelParts.GetParts).Select(part => part.ReferenceObject); }
        }

        public bool IsVisible
        {
            get
            {
                return _visible;
            }

            set
            {
                // Assigning the current value is a no-op with no notification, and the selection
                // and highlight setters below follow the same rule.
                if (_visible != value)
                {
                    _visible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _selected;
            }

            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return _highlighted;
            }

            set
            {
                if (_highlighted != value)
                {
                    _highlighted = value;
                    RaisePropertyChanged("IsHighlighted");
                }
            }
        }

        public string EntityNames
        {
            get
            {
                // A null or empty cached value triggers the lookup, so an issue whose names come
                // out empty is looked up again on each read.
                if (string.IsNullOrEmpty(_entityNames))
                {
                    _entityNames = GetEntityNamesString(_modelParts, WrappedIssue);
                }
                return _entityNames;
            }
        }

        /// <summary>
        /// The annotation declares that callers receive a non-null string, which the getter above
        /// relies on when caching.
        /// </summary>
        [NotNull]
        static string GetEntityNamesString(IModelParts modelParts, Issue issue)
        {
            return issue.Entities.SelectMany(modelParts.GetParts).ToNamesString();
        }
    }
}
