/*
 * Declares search contracts that match a single item or filter a sequence and raise a Searching
 * event, plus a text-based variant that exposes the raw search text and its terms.
 */
using System;
using System.Collections.Generic;

namespace Tekla.Reviewer.UserInterface.Contracts
{
    public interface ISearch
    {
        bool Match(object item);
        IEnumerable<object> Match(IEnumerable<object> items);
        event EventHandler Searching;
    }

    public interface ISearchText : ISearch
	{
		IEnumerable<string> SearchTerms { get; set; }
		string SearchText { get; set; }
	}
}
