/*
 * Extends the indicator contract with per-primitive queries for selection, highlighting and
 * whether an indicator exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;

namespace Tekla.Reviewer
{
    public interface IPrimitiveIndicators<TPrimitive> : IIndicators<TPrimitive>, IEnumerable<TPrimitive>, INotifyPropertyChanged
    {
        bool IsSelected(TPrimitive primitive);

        bool IsHighlighted(TPrimitive primitive);

        bool HasIndicator(TPrimitive primitive);
    }
}
