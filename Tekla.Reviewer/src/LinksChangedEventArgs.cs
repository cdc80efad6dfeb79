/*
 * Event data listing which links were added and removed; the distinct type names, sources and
 * targets touched by either list are computed on first access and then cached.
 */
namespace Tekla.Reviewer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LinksChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Shared instance with both lists empty, for raising the event when nothing changed.
        /// </summary>
        public static readonly LinksChangedEventArgs Empty =
            new LinksChangedEventArgs(removed: null, added: null);

        private readonly Lazy<ISet<string>> typeNames;
        private readonly Lazy<ISet<string>> sources;
        private readonly Lazy<ISet<string>> targets;

        public LinksChangedEventArgs(
            IEnumerable<LinkElement> removed = null,
            IEnumerable<LinkElement> added = null)
        {
            // Null arguments become empty sequences, so the lazy queries below never see null.
            this.Removed = removed ?? Enumerable.Empty<LinkElement>();
            this.Added = added ?? Enumerable.Empty<LinkElement>();

            // Each set merges Added and Removed and drops duplicates, so a value shared by several
            // links appears once; the query runs on first read, so a deferred input sequence is
            // enumerated then rather than at construction.
            this.typeNames = new Lazy<ISet<string>>(
                () => this.Added.Concat(this.Removed)
                    .Select(l => l.TypeName)
                    .ToHashSet());

            this.sources = new Lazy<ISet<string>>(
                () => this.Added.Concat(this.Removed)
                    .Select(l => l.From)
                    .ToHashSet());

            this.targets = new Lazy<ISet<string>>(
                () => this.Added.Concat(this.Removed)
                    .Select(l => l.To)
                    .ToHashSet());
        }
        public IEnumerable<LinkElement> Added { get; private set; }

        public IEnumerable<LinkElement> Removed { get; private set; }

        public ISet<string> LinkTypeNames
        {
            get { return this.typeNames.Value; }
        }

        public ISet<string> UpdatedSources
        {
            get { return this.sources.Value; }
        }

        public ISet<string> UpdatedTargets
        {
            get { return this.targets.Value; }
        }

        public class LinkElement
        {
            public string TypeName { get; set; }
            public string From { get; set; }
            public string To { get; set; }
        }
    }
}
