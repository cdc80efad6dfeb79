/*
 * Reads and writes the current user's registry association for one file extension. Refresh works
 * only when the merged classes root knows the extension. It reads the content type and alternative
 * handler from the per-user key and decides whether the extension points to the application, with
 * the project extension also needing a matching handler. AssociateWithUser creates the per-user
 * key if none could be opened, writes the program identifier and content type when allowed, then
 * notifies the shell.
 */
namespace Tekla.FileAssociations
{
    using Microsoft.Win32;
    using System;
    using System.IO;

    public class FileAssociationInfo
    {
        public FileAssociationInfo(string extension)
        {
            this.Extension = extension;
            // The association state is read once here; registry changes made later by others are
            // not seen unless AssociateWithUser triggers a refresh.
            this.Refresh();
        }

        public void AssociateWithUser()
        {
            if (IsCreated == false)
            {
                IsCreated = true;
                this.Refresh();
            }
            
            // A read-only key or an extension already linked gets no write, but the shell
            // notification below is sent on every call anyway.
            if (this.ExtensionKey != null && !IsAssociatedWithBimsight && !IsReadOnly)
            {
                // An empty value name sets the key's default value, which names the program
                // identifier that opens the extension.
                this.ExtensionKey.SetValue(string.Empty, KeyTekla);
                this.ExtensionKey.SetValue(ContentTypeKey, ContentType.ApplicationContentTypeKey);

                // string.Equals is ordinal and case-sensitive, so ".TBP" does not get this special
                // handling.
                if (FileAssociationInfo.ExtensionTemplate.Equals(Extension))
                {
                    this.ExtensionKey.SetValue(AlternativeHandlerKey, KeyTekla);
                }
            }

            ShellNotification.NotifyAssociationsChange();
        }

        public static bool CanAssociate()
        {
            // This only tests write access to the user's Software key; it does not check any
            // particular extension.
            return (RegistryExtensions.OpenWritableRegistryKey(Registry.CurrentUser, SoftwarePath) != null);
        }

        private void Refresh()
        {
            if (string.IsNullOrEmpty(this.Extension))
            {
                return;
            }

            try
            {
                // This checks the merged machine and user view. If the extension is unknown there,
                // the flag stays false and the per-user key is not opened.
                RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(this.Extension);

                if (registryKey == null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine("FileAssociationInfo", "Cannot read registry subkey: {0}.", ex);
                return;
            }

            // State is read from the per-user key, so an association present only machine-wide
            // does not count as linked.
            if (this.ExtensionKey != null)
            {
                string contentType = this.ExtensionKey.GetValue(ContentTypeKey) as string;
                this.AlternativeHandler = this.ExtensionKey.GetValue(AlternativeHandlerKey) as string;

                // A missing content type gives null, and Equals then returns false.
                this.IsAssociatedWithBimsight = ContentType.ApplicationContentTypeKey.Equals(contentType);

                if (FileAssociationInfo.ExtensionTemplate.Equals(Extension))
                {
                    // For ".tbp" both conditions must hold: the content type and an alternative
                    // handler equal to the program identifier.
                    this.IsAssociatedWithBimsight &= (KeyTekla.Equals(AlternativeHandler));
                }
            }
        }

        public string Extension { get; private set; }

        /// <summary>
        /// The public setter lets callers change the flag without touching the registry.
        /// </summary>
        public bool IsAssociatedWithBimsight { get; set; }

        public bool IsReadOnly { get; private set; }

        private bool IsCreated
        {
            get
            {
                return (null != this.extensionKey);
            }

            set
            {
                if (value)
                {
                    try
                    {
                        // For example, ".ifc" gives the path Software\Classes\.ifc under the
                        // current user.
                        this.extensionKey = Registry.CurrentUser.CreateSubKey(System.IO.Path.Combine(ClassesPath, this.Extension), RegistryKeyPermissionCheck.ReadWriteSubTree);
                        IsReadOnly = this.extensionKey == null;
                    }
                    catch (Exception ex)
                    {
                        DebugOutput.WriteLine("FileAssociationInfo", "Cannot create registry value: {0}.", ex);
                    }
                }
            }
        }

        private string AlternativeHandler { get; set; }

        private RegistryKey ExtensionKey
        {
            get
            {
                if (this.extensionKey == null)
                {
                    // Same order as in ContentType: a writable open first, and a null result means
                    // read-only followed by a read-only retry.
                    this.extensionKey = RegistryExtensions.OpenWritableRegistryKey(Registry.CurrentUser, System.IO.Path.Combine(ClassesPath, this.Extension));
                    IsReadOnly = this.extensionKey == null;

                    if (this.extensionKey == null)
                    {
                        this.extensionKey = RegistryExtensions.OpenReadOnlyRegistryKey(Registry.CurrentUser, System.IO.Path.Combine(ClassesPath, this.Extension));
                    }
                }

                return this.extensionKey;
            }
        }

        public const string ContentTypeKey = "Content Type";
        public const string AlternativeHandlerKey = "AlternativeHandler";

        private const string KeyTekla = "Tekla.BIMsight.Project";
        private const string ExtensionTemplate = ".tbp";
        private const string SoftwarePath = "Software";
        private const string ClassesPath = @"Software\Classes";
        private RegistryKey extensionKey;
    }
}
