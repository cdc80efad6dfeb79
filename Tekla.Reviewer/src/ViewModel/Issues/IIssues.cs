using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Provides a collection of issues and constrains and analyzing interface.
    /// </summary>
    /// <remarks>
    /// <para>State in the analyzer</para>
    /// <list type="bullet">
    /// <item>
    /// <description><c>INITIALIZING</c></description>
    /// <description>It may initialize the analyzing process or update the existing session.</description>    
    /// </item>
    /// <item>
    /// .
    /// <description><c>ANALYZING</c></description>
    /// <description>The issues is created.</description>
    /// </item>
    /// </list>    
    /// <para>For example, analyzer adds two new constrains with two issues following next states:</para>
    /// <para><c>INITIALIZING --&gt; ANALYZING --&gt; ANALYZING &#160; --&gt; INITIALIZING &#160; --&gt; ANALYZING &#160; --&gt; ANALYZING</c></para>
    /// <para>Each constrain in the 
    /// state <c>INITIALIZING</c> has one issue in the sequence issues. Each the second state is state that issue is created 
    /// because constrain is analyzing and issue is created.</para>
    /// </remarks>
    public interface IIssues : IObservableEnumerable<IIssueInfo>
    {
        /// <summary>
        /// Gets <see cref="IIssueInfo"/> by <see cref="ReferenceObject"/> identifier.
        /// </summary>
        /// <para>
        /// <p> The identifier can be both identifier from a reference line or from a reference situation.</p>
        /// </para>
        /// <remarks>
        /// <para>Identifier from a reference line is represented as;</para>
        /// <c>{model the reference line was created}\{identifier}</c>.
        /// <para>Identifier from a reference situation is represented as;</para>
        /// <c>{identifier}</c>.
        /// </remarks>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The issue info or <c>null</c> if the <paramref name="identifier"/> not found.</returns>
        Tekla.Reviewer.ViewModel.Issues.IIssueInfo this[string identifier] { get; }

        /// <summary>
        /// Gets the total issues count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the next new issue identifier.
        /// </summary>
        int NextId { get; }

        /// <summary>
        /// Gets all issues infos that corresponds to specified reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns>The issues info collection.</returns>
        IEnumerable<Tekla.Reviewer.ViewModel.Issues.IIssueInfo> GetIssueInfos(ReferenceObject referenceObject);

        /// <summary>
        /// Gets the constrain infos all constrain information, include currenlty analysing one.
        /// </summary>
        IEnumerable<Tekla.Reviewer.ViewModel.Issues.IConstrainInfo> ConstrainInfos { get; }        
    }
}
