/*
 * Abstract base for named primitives that point to an external location, tracking a current
 * location, an original location and an extension. Each starts empty, and its setter calls Raise
 * only when the value actually changes. The location constructor fills Name and Extension by
 * parsing the location. The two conversion methods rewrite the location backing field directly
 * between project-relative and absolute forms.
 */
using System;
using System.IO;

namespace Tekla.Reviewer.Primitives
{
    public abstract class ReferencePrimitive : NamedPrimitive
    {
        private string location = string.Empty;
        private string originalLocation = string.Empty;
        private string @extension = string.Empty;

        protected ReferencePrimitive(string identifier) : base(identifier)
        {
        }

        protected ReferencePrimitive(string identifier, string location) : this(identifier)
        {
            // Null is rejected here. An empty string passes this check but is then rejected by
            // ParseNameFromLocation, so the constructor throws on both null and empty input.
            Require.ArgumentNotNull(location, "location");

            Location = location;
            Name = ParseNameFromLocation(location);
            Extension = ParseExtensionFromLocation(location);
        }

        public void ConvertLocationToAbsolutePath(string pathToProjectDirectory)
        {
            Require.ArgumentNotNull(pathToProjectDirectory, "pathToProjectDirectory");
            Require.ArgumentNotNullOrEmpty(pathToProjectDirectory, "pathToProjectDirectory");

            // Only non-empty, non-rooted locations are converted; rooted paths are left as they
            // are.
            if (!string.IsNullOrEmpty(location) && !Path.IsPathRooted(location))
            {
                // Writing the field rather than the Location property skips the setter, so no
                // Raise call happens for this change.
                location = Project.ConvertRelativePathToAbsolute(pathToProjectDirectory, location);
            }
        }

        public void ConvertLocationToRelativePath(string pathToProjectDirectory)
        {
            Require.ArgumentNotNull(pathToProjectDirectory, "pathToProjectDirectory");
            Require.ArgumentNotNullOrEmpty(pathToProjectDirectory, "pathToProjectDirectory");

            // The prefix test ignores case, so a project directory "C:\Proj" matches a location
            // "c:\proj\a.pdf"; locations outside the directory are left absolute.
            if (!string.IsNullOrEmpty(location) && location.StartsWith(pathToProjectDirectory, StringComparison.InvariantCultureIgnoreCase))
            {
                location = Project.ConvertAbsolutePathToRelative(pathToProjectDirectory, location);
            }
        }
        
        protected static string ParseNameFromLocation(string location)
        {
            Require.ArgumentNotNull(location, "location");
            Require.ArgumentNotNullOrEmpty(location, "location");

            Uri uri;
            if (Uri.TryCreate(location, UriKind.Absolute, out uri))
            {
                return Path.GetFileName(uri.GetComponents(UriComponents.Path, UriFormat.Unescaped).Replace('/', '\\'));
            }

            return Path.GetFileName(location);
        }

        protected static string ParseExtensionFromLocation(string location)
        {
            Require.ArgumentNotNull(location, "location");
            Require.ArgumentNotNullOrEmpty(location, "location");

            Uri uri;
            if (Uri.TryCreate(location, UriKind.Absolute, out uri))
            {
                return Path.GetExtension(uri.GetComponents(UriComponents.Path, UriFormat.Unescaped).Replace('/', '\\'));
            }

            return Path.GetExtension(location);
        }

        public string Location
        {
            get { return location; }
            set
            {
                // Assigning an equal value leaves the field as it is and skips Raise.
                if (location != value)
                {
                    location = value;

                    this.Raise(_ => Location);
                }
            }
        }

        public string OriginalLocation
        {
            get { return originalLocation; }
            set
            {
                if (originalLocation != value)
                {
                    originalLocation = value;

                    this.Raise(_ => OriginalLocation);
                }
            }
        }

        public string Extension
        {
            get { return @extension; }
            set
            {
                if (@extension != value)
                {
                    @extension = value;

                    this.Raise(_ => Extension);
                }
            }
        }
    }
}
