using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Issue markers at the issue's markup position, in the colour of its state; the markers of a
    /// state are shown only while that state is enabled.
    /// </summary>
    [Export(typeof(IIssueIndicators))]
    [SystemComponent]
    internal sealed class IssueIndicators : PrimitiveIndicators<Issue>, IIssueIndicators
    {
        private readonly Dictionary<IssueState, bool> _enabled = new Dictionary<IssueState, bool>
        {
            { IssueState.New, true }, { IssueState.Pending, true }, { IssueState.Assigned, true },
            { IssueState.Critical, true }, { IssueState.Resolved, true }, { IssueState.Ignored, true }
        };

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            ProjectData.Issues.CollectionChanged += (s, e) => UpdateIndicators(GetAllPrimitives());
        }

        public bool IsNewEnabled { get { return _enabled[IssueState.New]; } set { SetEnabled(IssueState.New, value); } }

        public bool IsPendingEnabled { get { return _enabled[IssueState.Pending]; } set { SetEnabled(IssueState.Pending, value); } }

        public bool IsAssignedEnabled { get { return _enabled[IssueState.Assigned]; } set { SetEnabled(IssueState.Assigned, value); } }

        public bool IsCriticalEnabled { get { return _enabled[IssueState.Critical]; } set { SetEnabled(IssueState.Critical, value); } }

        public bool IsResolvedEnabled { get { return _enabled[IssueState.Resolved]; } set { SetEnabled(IssueState.Resolved, value); } }

        public bool IsIgnoredEnabled { get { return _enabled[IssueState.Ignored]; } set { SetEnabled(IssueState.Ignored, value); } }

        public Issue GetIssue(IMarkup markup)
        {
            return markup == null ? null : GetPrimitives(new[] { markup }).FirstOrDefault();
        }

        protected override bool IsShown(Issue primitive)
        {
            return _enabled[primitive.State];
        }

        protected override IEnumerable<Issue> GetAllPrimitives()
        {
            return ProjectData.Issues;
        }

        protected override IEnumerable<Issue> GetAssociatedPrimitives(ReferenceObject referenceObject)
        {
            return ProjectData.Issues.GetIssues(ModelParts.GetPart(referenceObject).Identifier);
        }

        protected override IEnumerable<ReferenceObject> GetAssociatedReferenceObjects(Issue primitive)
        {
            return primitive.Entities.SelectMany(ModelParts.GetParts).Select(part => part.ReferenceObject);
        }

        protected override MarkupEntityType GetMarkupEntityType()
        {
            return PresentationStyles.ConflictNew;
        }

        protected override MarkupEntityType GetMarkupEntityType(Issue primitive)
        {
            switch (primitive.State)
            {
                case IssueState.Pending: return PresentationStyles.ConflictPending;
                case IssueState.Assigned: return PresentationStyles.ConflictAssigned;
                case IssueState.Critical: return PresentationStyles.ConflictCritical;
                case IssueState.Resolved: return PresentationStyles.ConflictResolved;
                case IssueState.Ignored: return PresentationStyles.ConflictIgnored;
                default: return PresentationStyles.ConflictNew;
            }
        }

        protected override Vector3? GetPosition(Issue primitive)
        {
            return primitive.MarkupPosition;
        }

        protected override Vector3 GetPositionOffset()
        {
            return new Vector3(0, 0, 0);
        }

        private void SetEnabled(IssueState state, bool enabled)
        {
            if (_enabled[state] == enabled)
                return;
            _enabled[state] = enabled;
            UpdateIndicators(GetAllPrimitives().Where(issue => issue.State == state));
        }
    }
}
