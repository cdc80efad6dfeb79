using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Provides interface that managers issue information: issue, constrain and analyzer state.
    /// </summary>
    /// <remarks>
    /// <para>States in the analyzer</para>
    /// <c>INITIALIZING</c>
    /// <para>It may initialize the analyzing process or update the existing session.</para>
    /// <c>ANALYZING</c>
    /// <para>The issues is created.</para>
    /// </remarks>
    public interface IIssueInfo
    {
        /// <summary>
        /// Gets the issue information.
        /// </summary>
        Issue Issue { get; }        

        /// <summary>
        /// Get the constrain information.
        /// </summary>
        IConstrainInfo ConstrainInfo { get; }             
    }
}
