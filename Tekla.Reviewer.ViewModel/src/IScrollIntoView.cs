/*
 * Contract raising a ScrollIntoView event whose arguments carry one object.
 */
using Tekla.BIM.Toolkit;
using System;

namespace Tekla.Reviewer.ViewModel
{
    public interface IScrollIntoView
    {
        event EventHandler<EventArgs<object>> ScrollIntoView;
    }
}
