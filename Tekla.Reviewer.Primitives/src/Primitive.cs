using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Base of every stored item. The identifier has the form project://library/id; the last
    /// segment names the item's file and folder.
    /// </summary>
    public abstract class Primitive : INotifyPropertyChanged, ICloneable
    {
        public const string IdentifierScheme = "project://";

        /// <summary>
        /// An item stamped with a version above this one counts as incompatible in
        /// IsCompatibleWithCurrentSchemaVersion.
        /// </summary>
        public static readonly int CurrentSchemaVersion = 5;

        /// <summary>
        /// A fixed folder under the current user's local application data folder.
        /// </summary>
        public static readonly string DefaultRootFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tekla", "BIMsight");

        private string identifier;
        private int schemaVersion = CurrentSchemaVersion;
        private string owner;
        /// <summary>
        /// Set to the UTC time at construction, so a new item carries its creation time until
        /// another value is assigned.
        /// </summary>
        private DateTime timestamp = DateTime.UtcNow;
        private PrimitiveStatus status;
        /// <summary>
        /// Starts empty, unlike owner and userName, which start null.
        /// </summary>
        private string tags = string.Empty;
        private string userName;

        /// <summary>
        /// The identifier is stored as given, without the checks FormatIdentifier makes.
        /// </summary>
        protected Primitive(string identifier)
        {
            this.identifier = identifier;
        }

        public static string CreateIdentifier(string libraryName)
        {
            return FormatIdentifier(libraryName, Guid.NewGuid().ToString());
        }

        public static string FormatIdentifier(string libraryName, string id)
        {
            // Null or empty parts are refused, so a formatted identifier always has a library and
            // an id.
            Require.ArgumentNotNullOrEmpty(libraryName, "libraryName");
            Require.ArgumentNotNullOrEmpty(id, "id");
            return IdentifierScheme + libraryName + "/" + id;
        }

        /// <summary>
        /// The library part of an identifier (the segment after the scheme), or null when the
        /// identifier is not a project identifier.
        /// </summary>
        public static string GetLibraryName(string identifier)
        {
            if (identifier == null || !identifier.StartsWith(IdentifierScheme, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var rest = identifier.Substring(IdentifierScheme.Length);
            var slash = rest.IndexOf('/');
            return slash < 0 ? rest : rest.Substring(0, slash);
        }

        public static string GetShortIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Substring(identifier.LastIndexOf('/') + 1);
        }

        public string Identifier
        {
            get { return identifier; }
            set
            {
                // Assigning the value already held notifies no one, since the setters raise
                // PropertyChanged only on a real change.
                if (identifier != value)
                {
                    identifier = value;
                    Raise(_ => Identifier);
                }
            }
        }

        public string ShortIdentifier
        {
            get { return GetShortIdentifier(identifier); }
        }

        public int SchemaVersion
        {
            get { return schemaVersion; }
            set
            {
                if (schemaVersion != value)
                {
                    schemaVersion = value;
                    Raise(_ => SchemaVersion);
                }
            }
        }

        public string Owner
        {
            get { return owner; }
            set
            {
                if (owner != value)
                {
                    owner = value;
                    Raise(_ => Owner);
                }
            }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
            set
            {
                if (timestamp != value)
                {
                    timestamp = value;
                    Raise(_ => Timestamp);
                }
            }
        }

        public PrimitiveStatus Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    Raise(_ => Status);
                }
            }
        }

        public string Tags
        {
            get { return tags; }
            set
            {
                if (tags != value)
                {
                    tags = value;
                    Raise(_ => Tags);
                }
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    Raise(_ => UserName);
                }
            }
        }

        public bool IsCompatibleWithCurrentSchemaVersion()
        {
            // Versions up to and including the current one are accepted. With current version 5,
            // an item stamped 6 is rejected.
            return SchemaVersion <= CurrentSchemaVersion;
        }

        /// <summary>
        /// A shallow copy that keeps none of this instance's subscribers.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone copies the event's delegate field too. Clearing it keeps the clone's
            // changes from notifying this instance's subscribers.
            var clone = (Primitive)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The lambda only names the property and its parameter is never used, which is why callers
        /// write _ =&gt; Id.
        /// </summary>
        protected void Raise<T>(Expression<Func<object, T>> property)
        {
            PropertyChanged.Raise(property);
        }

        /// <summary>
        /// For property names given as a string, with this instance as the sender.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, propertyName);
        }
    }
}
