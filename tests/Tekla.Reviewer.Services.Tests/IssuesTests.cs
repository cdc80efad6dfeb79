/*
 * Checks that when a constraint is cloned into a second project and the first project is made
 * active again, the issue index holds only the originals. Lookups by identifier, by issue and by
 * entity each return the original issue or constraint.
 */
using System.Linq;
using Tekla.Reviewer.Primitives;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class IssuesTests
  {
    private readonly Session session = new Session();

    [Fact]
    public void SwitchingToAProjectWithACopiedRuleIndexesItsIssuesOnce()
    {
      var issues = session.Get<IIssues>();
      var first = session.OpenNewProject("First");
      var issue = new Issue { Entities = new[] { "part-1" } };
      var constraint = new Constraint { Issues = new[] { issue } };
      session.Data.Constraints.Add(constraint);
      session.OpenNewProject("Copy");
      session.Data.Constraints.Add((Constraint)constraint.Clone());

      // Switching back is the step under test; Single fails if the cloned issue for the same
      // entity is indexed as well.
      session.Projects.ActiveProject = first;

      Assert.Same(issue, issues[issue.Identifier]);
      Assert.Same(constraint, issues.GetConstraint(issue));
      Assert.Same(issue, issues.GetIssues("part-1").Single());
    }
  }
}
