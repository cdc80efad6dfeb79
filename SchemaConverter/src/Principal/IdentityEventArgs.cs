/*
 * Event data wrapping a Tekla identity; the constructor throws on null, so Identity is never null
 * once an instance exists.
 */
using System;
using Tekla.Principal;

namespace Tekla.Reviewer.SchemaConverter.Principal
{
    public class IdentityEventArgs : EventArgs
    {
        public IdentityEventArgs(ITeklaIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            Identity = identity;
        }

        public ITeklaIdentity Identity { get; private set; }
    }
}
