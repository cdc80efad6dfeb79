namespace Tekla.Principal
{
    /// <summary>
    /// Provides a set of static fields "enum" for authentication types.
    /// </summary>
    public abstract class AuthenticationTypes
    {
        /// <summary>
        /// MyTekla authentication type.
        /// </summary>
        public const string MyTekla = "MyTekla";

        /// <summary>
        /// Windows authentication type.
        /// </summary>
        public const string Windows = "Windows";

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationTypes"/> class.
        /// </summary>
        protected AuthenticationTypes()
        {
        }
    }
}
