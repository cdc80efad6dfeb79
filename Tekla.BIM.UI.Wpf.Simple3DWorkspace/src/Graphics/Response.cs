/*
 * Immutable instruction that a behavior returns from an input handler. SwitchTo and Call reject a
 * null behavior and allocate a new object carrying it as Target. Return, Break and Continue hand
 * out cached shared objects with Target left null. Each object has exactly one Is flag set. The
 * private constructor and private setters mean only these factories can set the flags.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public sealed class Response
    {
        #region Ctor's

        private Response() { }

        #endregion

        #region Factory methods

        public static Response SwitchTo(IBehavior behavior)
        {
            if (behavior == null) throw new ArgumentNullException("behavior");
            return new Response { IsSwitchTo = true, Target = behavior };
        }

        public static Response Call(IBehavior behavior)
        {
            if (behavior == null) throw new ArgumentNullException("behavior");
            return new Response { IsCall = true, Target = behavior };
        }

        public static Response Return()
        {
            return CachedReturn;
        }

        public static Response Break()
        {
            return CachedBreak;
        }

        public static Response Continue()
        {
            return CachedContinue;
        }

        #endregion

        #region Properties

        public bool IsSwitchTo { get; private set; }
        public bool IsCall { get; private set; }
        public bool IsReturn { get; private set; }
        public bool IsBreak { get; private set; }
        public bool IsContinue { get; private set; }

        public IBehavior Target { get; private set; }

        #endregion

        #region CachedInstances

        /// <summary>
        /// These fields are initialized with the type before a factory can read them, so the cached
        /// factories never return null.
        /// </summary>
        private static readonly Response CachedBreak = new Response { IsBreak = true };
        private static readonly Response CachedContinue = new Response { IsContinue = true };
        private static readonly Response CachedReturn = new Response { IsReturn = true };

        #endregion

    }
}
