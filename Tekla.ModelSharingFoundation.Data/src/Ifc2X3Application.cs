namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Class which contains relevant information about the IFC file author's application from which IFC file was created.
    /// </summary>
    public class Ifc2X3Application
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ifc2X3Application" /> class.
        /// </summary>
        /// <param name="version">Version.</param>
        /// <param name="applicationFullName">Full name of the application.</param>
        /// <param name="applicationIdentifier">Application identifier.</param>
        public Ifc2X3Application(string version, string applicationFullName, string applicationIdentifier)
        {
            // The strings are stored as given. None is checked for null, and the version is not
            // parsed.
            this.Version = version;
            this.ApplicationFullName = applicationFullName;
            this.ApplicationIdentifier = applicationIdentifier;
        }

        /// <summary>
        /// Gets the Version.
        /// </summary>
        /// <value>
        /// The Version.
        /// </value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets the full name of the application.
        /// </summary>
        /// <value>
        /// The full name of the application.
        /// </value>
        public string ApplicationFullName { get; private set; }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public string ApplicationIdentifier { get; private set; }
    }
}
