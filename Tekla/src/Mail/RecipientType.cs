using System.Diagnostics.CodeAnalysis;

namespace Tekla.Mail
{
    /// <summary>
    /// Specifies how a recipient e-mail address should be handled.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "This enum is required for representing email addresses on the server.")]
    public enum RecipientType
    {
        /// <summary>
        /// Use the Recipients.To collection to refer to the special recipient.
        /// </summary>
        To = 1,
        /// <summary>
        /// Use the Recipients.CC collection to refer to the special recipient.
        /// </summary>
        Cc,
        /// <summary>
        /// Use the Recipients.Bcc collection to refer to the special recipient.
        /// </summary>
        Bcc
    }
}
