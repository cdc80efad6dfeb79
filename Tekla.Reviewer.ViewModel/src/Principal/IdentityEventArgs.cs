/*
 * Event data carrying a Tekla identity; the constructor rejects null, and the private setter keeps
 * the identity fixed afterward.
 */
using System;
using Tekla.Principal;

#pragma warning disable 1591

namespace Tekla.Reviewer.ViewModel.Principal
{
    public class IdentityEventArgs : EventArgs
    {
        public IdentityEventArgs(ITeklaIdentity identity)
        {
            if (identity == null) { throw new ArgumentNullException("identity"); }
            Identity = identity;
        }

        public ITeklaIdentity Identity{ get; private set; }
    }
}
