namespace Tekla.Reviewer.UserInterface
{
    using System;
    using System.Collections.Generic;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Orders reference object attributes by name in the current culture.
    /// </summary>
    public class AttributeNameComparer : IComparer<ReferenceObjectAttribute>
    {
        public int Compare(ReferenceObjectAttribute x, ReferenceObjectAttribute y)
        {
            return string.Compare(x == null ? null : x.Name, y == null ? null : y.Name, StringComparison.CurrentCulture);
        }
    }
}
