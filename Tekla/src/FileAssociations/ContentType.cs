/*
 * Manages a MIME content-type entry under the current user's registry classes, linking the
 * application's content type to its project extension. The constructor reads any existing entry.
 * Register creates the key on first use and writes the extension value only if none is registered
 * and the key is writable. All key access goes through ContentTypeKey, which tries a writable open
 * first, falls back to read-only, and records IsReadOnly.
 */
namespace Tekla.FileAssociations
{
    using Microsoft.Win32;
    using System;
    using System.IO;

    public class ContentType
    {
        public ContentType()
        {
            // Description is the registry subkey name, so it must be set before Refresh opens the
            // key. Changing it later does not reopen the cached key.
            Description = ContentType.ApplicationContentTypeKey;
            IsRegistered = false;
            this.Refresh();
        }

        public void Register()
        {
            // IsCreated is true whenever any key was opened, even a read-only one, so creation
            // runs only when no key could be opened at all.
            if (IsCreated == false)
            {
                IsCreated = true;
                this.Refresh();
            }
            
            // Refresh marks the entry registered when any non-empty extension value exists, even
            // one other than ".tbp", so an existing value is left unchanged.
            if (this.ContentTypeKey != null && !IsRegistered && !IsReadOnly)
            {
                this.ContentTypeKey.SetValue(ExtensionKey, ContentType.ApplicationExtension);
                IsRegistered = true;
            }
        }
     
        private void Refresh()
        {
            if (this.ContentTypeKey != null)
            {
                string extension = this.ContentTypeKey.GetValue(ExtensionKey) as string;
 
                // When no value is found, Extension stays null and IsRegistered stays false.
                if (!string.IsNullOrEmpty(extension))
                {
                    this.Extension = this.ContentTypeKey.GetValue(ExtensionKey) as string;
                    IsRegistered = true;
                }
            }
        }

        public string Description { get; set; }

        public string Extension { get; private set; }

        public FileAssociationInfo Info { get; set; }

        public bool IsReadOnly { get; private set; }

        public bool IsRegistered { get; private set; }

        private bool IsCreated
        {
            get
            {
                return (null != this.contentTypeKey);
            }

            set
            {
                if (value)
                {
                    try
                    {
                        // CreateSubKey opens the key if it exists or creates it. On failure the
                        // error is logged and the key stays null, so Register writes nothing.
                        this.contentTypeKey = Registry.CurrentUser.CreateSubKey(System.IO.Path.Combine(ContentTypePath, this.Description), RegistryKeyPermissionCheck.ReadWriteSubTree);
                        IsReadOnly = this.contentTypeKey == null;
                    }
                    catch (Exception ex)
                    {
                        DebugOutput.WriteLine("ContentType", "Cannot create registry value: {0}.", ex);
                    }
                }
            }
        }

        private RegistryKey ContentTypeKey
        {
            get
            {
                if (this.contentTypeKey == null)
                {
                    // A null writable key sets IsReadOnly to true even when the key simply does
                    // not exist; the read-only open then also returns null.
                    this.contentTypeKey = RegistryExtensions.OpenWritableRegistryKey(Registry.CurrentUser, System.IO.Path.Combine(ContentTypePath, this.Description));
                    IsReadOnly = this.contentTypeKey == null;

                    if (this.contentTypeKey == null)
                    {
                        this.contentTypeKey = RegistryExtensions.OpenReadOnlyRegistryKey(Registry.CurrentUser, System.IO.Path.Combine(ContentTypePath, this.Description));
                    }
                }
 
                return this.contentTypeKey;
            }
        }
 
        public const string ApplicationContentTypeKey = "application/x-tekla-bimsight";
        public const string ApplicationExtension = ".tbp";

        private const string ContentTypePath = @"Software\Classes\MIME\Database\Content Type";
        private const string ExtensionKey = "Extension";
        private RegistryKey contentTypeKey;
    }
}
