/*
 * Pairs an issue with the constraint info that contains it and exposes the issue's entities
 * through IEntityContainer. The constructor rejects null arguments. It also rejects an issue whose
 * Identifier matches none of constrainInfo.Constrain.Issues, so every instance links an issue to a
 * container holding it.
 */
using System;
using System.Collections;
using System.Linq;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    class IssueInfo : BindingSource, IIssueInfo
    {
        private readonly Issue _issue;
        private readonly IConstrainInfo _constrainInfo;

        public IssueInfo(Issue issue, IConstrainInfo constrainInfo)
        {
            if (issue == null)
                throw new ArgumentNullException("issue");
            if (constrainInfo == null)
                throw new ArgumentNullException("constrainInfo");

            // Matching is by Identifier through Equals, not by reference, so a separate issue
            // object with an equal identifier passes.
            if (!(from i in constrainInfo.Constrain.Issues
                  where i.Identifier.Equals(issue.Identifier)
                  select i).Any())
                throw new ArgumentException("Should be a container for issue passed as first argument",
                                                                            "constrainInfo");

            _issue = issue;
            _constrainInfo = constrainInfo;
        }

        #region IIssueInfo Members

        public IConstrainInfo ConstrainInfo
        {
            get { return _constrainInfo; }
        }

        IEnumerable IEntityContainer.Entities
        {
            get { return _issue.Entities; }
        }

        #endregion

        public Issue Issue
        {
            get { return _issue; }
        }
    }
}
