/*
 * Combinable status bit flags; Default means no flag is set.
 */
using System;

namespace Tekla.Reviewer.Primitives
{
    [Flags]
    public enum PrimitiveStatus
    {
        Default = 0x0,
        Removed = 0x1,
        ReadOnly = 0x2,
        Dirty = 0x4,
        TemplateDefined = 0x8
    }
}
