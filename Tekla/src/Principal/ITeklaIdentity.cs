using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;

namespace Tekla.Principal
{
    /// <summary>
    /// Provides access to information about the Tekla user.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "This interface is only used as a generics constraint.")]
    public interface ITeklaIdentity : IIdentity
    {
        /// <summary>
        /// Gets the email address of the Tekla user.
        /// </summary>
        /// <value>
        /// The email address of the Tekla user.
        /// </value>
        string Email { get; }

        /// <summary>
        /// Gets the name of the Tekla user as displayed in the Tekla user interface.
        /// </summary>
        /// <value>
        /// The name of the Tekla user as displayed in the Tekla user interface.
        /// </value>
        string DisplayName { get; }

        /// <summary>
        /// Gets the unique identifier of the Tekla user.
        /// </summary>
        /// <value>
        /// The unique identifier of the Tekla user.
        /// </value>
        string Identifier { get; }

        /// <summary>
        /// Gets the unique identifier of the profile of the Tekla user as a <see cref="Guid"/>.
        /// </summary>
        /// <value>
        /// The <see cref="Nullable{Guid}"/> of the profile of the Tekla user.
        /// <see langword="null"/> if no profile identifier is available. 
        /// </value>
        Guid? ProfileIdentifier { get; }
    }
}
