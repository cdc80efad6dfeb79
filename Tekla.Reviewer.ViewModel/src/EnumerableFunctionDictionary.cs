using System;
using System.Collections.Generic;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    /// Dictionary where each value is of type Func{IEnumerable{TValue}, IEnumerable{TValue}}.
    /// i.e. a function that takes an IEnumerable{TValue} and returns an IEnumerable{TValue}.
    ///
    /// The sole purpose of this class is to allow the line 
    /// resourceDictionary["filterByTagFunction"](ViewModel.Selection.Values).IsEmpty() 
    /// to be written instead of something like: 
    /// ((EnumerableFunctionDictionary&lt;string, ViewModel.CheckListDescription&gt;)resourceDictionary["filterByTagFunction"])(ViewModel.Selection.Values).IsEmpty()
    /// </summary>
    public sealed class EnumerableFunctionDictionary<TKey, TValue>
        : Dictionary<TKey, Func<IEnumerable<TValue>, IEnumerable<TValue>>>
    { }
}
