namespace Tekla.FileAssociations
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;

    /// <summary>
    /// Class providing access to TeklaProject Handler in registry.
    /// </summary>
    public static class TeklaProjectHandler
    {
        /// <summary>
        /// TBP (Tekla BIMsight Project) extension application key.
        /// </summary>
        [SuppressMessage("Tekla.Instrumentation.Rules.CSharp.ArchitectureRules", "AT_HARD_CODED_FILENAME", Justification = "Not hardcoded")]
        public const string ApplicationKey = "Tekla.BIMsight.Project";

        /// <summary>
        /// TBP (Tekla BIMsight Project) extension.
        /// </summary>
        [SuppressMessage("Tekla.Instrumentation.Rules.CSharp.ArchitectureRules", "AT_HARD_CODED_FILENAME", Justification = "Not hardcoded")]
        public const string ApplicationExtension = ".tbp";

        /// <summary>
        /// The path to the Tekla Project icon.
        /// </summary>
        [SuppressMessage("Tekla.Instrumentation.Rules.CSharp.ArchitectureRules", "AT_HARD_CODED_FILENAME", Justification = "Not hardcoded")]
        private const string TeklaProjectIconPath = @"Software\Classes\Tekla.BIMsight.Project\DefaultIcon";

        /// <summary>
        /// Handler to Tekla Project.
        /// </summary>
        [SuppressMessage("Tekla.Instrumentation.Rules.CSharp.ArchitectureRules", "AT_HARD_CODED_FILENAME", Justification = "Not hardcoded")]
        private const string TeklaProjectHandlerPath = @"Software\Classes\Tekla.BIMsight.Project\shell\open\command";

        /// <summary>
        /// The key is opened once on first use and cached for the life of the process; a later
        /// change in access rights is not picked up.
        /// </summary>
        private static RegistryKey _handlerKey;
        private static RegistryKey _defaultIconKey;

        #region Registry Keys
        /// <summary>
        /// Gets the handler key.
        /// </summary>
        /// <value>The handler key.</value>
        private static RegistryKey HandlerKey
        {
            get
            {
                if (_handlerKey == null)
                {
                    // A writable open is tried first; when it returns null, a read-only open of
                    // the same path follows and the class is flagged read only.
                    _handlerKey = RegistryExtensions.OpenWritableRegistryKey(Registry.CurrentUser, TeklaProjectHandlerPath);
                    if (_handlerKey == null)
                    {
                        _handlerKey = RegistryExtensions.OpenReadOnlyRegistryKey(Registry.CurrentUser, TeklaProjectHandlerPath);
                        // This flag is shared by both keys, so it becomes true as soon as either
                        // key falls back to read-only and nothing sets it back to false.
                        IsReadOnly = true;
                    }
                }

                // This can still be null when the key does not exist under the current user, so
                // callers must check before use.
                return _handlerKey;
            }
        }

        /// <summary>
        /// Gets the default icon key.
        /// </summary>
        /// <value>The default icon key.</value>
        private static RegistryKey DefaultIconKey
        {
            get
            {
                if (_defaultIconKey == null)
                {
                    _defaultIconKey = RegistryExtensions.OpenWritableRegistryKey(Registry.CurrentUser, TeklaProjectIconPath);
                    if (_defaultIconKey == null)
                    {
                        _defaultIconKey = RegistryExtensions.OpenReadOnlyRegistryKey(Registry.CurrentUser, TeklaProjectIconPath);
                        IsReadOnly = true;
                    }
                }

                return _defaultIconKey;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets or sets the Handler to the Tekla BIMsight Project.
        /// </summary>
        /// <value>The string containing the handler.</value>
        public static string Handler
        {
            get
            {
                if (HandlerKey != null)
                {
                    // The unnamed default value of the key holds the open command; a value of any
                    // type other than string reads as null.
                    var keyValue = HandlerKey.GetValue(string.Empty) as string;
                    return keyValue;
                }

                return null;
            }

            set
            {
                // A null value is ignored, so this setter cannot clear or delete the stored
                // command.
                if (value == null)
                {
                    return;
                }

                if (HandlerKey != null)
                {
                    // On a key that was opened read-only, this write throws instead of doing
                    // nothing.
                    HandlerKey.SetValue(string.Empty, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the default icon of the project file type.
        /// </summary>
        /// <value>The default icon.</value>
        public static string DefaultIcon
        {
            get
            {
                if (DefaultIconKey != null)
                {
                    var keyValue = DefaultIconKey.GetValue(string.Empty) as string;
                    return keyValue;
                }

                return null;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (DefaultIconKey != null)
                {
                    // As with the handler, writing through a read-only key throws, and IsReadOnly
                    // is the way to check beforehand.
                    DefaultIconKey.SetValue(string.Empty, value);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this registry key was opened as read only.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this registry key was opened as read only; otherwise, <see langword="false"/>.
        /// </value>
        public static bool IsReadOnly { get; private set; }
        #endregion
    }
}
