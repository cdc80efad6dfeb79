/*
 * Keeps a fixed registry of link types built once in the static constructor and looked up by name
 * through Get. Each type records whether deletion cascades, the allowed range of target counts,
 * and the source and target URI strings it accepts. The constructor checks the name and count
 * range before storing anything, so every type in the registry has a non-empty name and 1 <=
 * MinTargets <= MaxTargets.
 */
namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A link type describes what kind of links an instance of that type can have.
    /// </summary>
    public class LinkType
    {
        /// <summary>
        /// Keyed by name with the default ordinal, case-sensitive string comparer; assigned only at
        /// the end of the static constructor.
        /// </summary>
        private static readonly IDictionary<string, LinkType> LinkTypes;

        public static LinkType Get(string name)
        {
            LinkType type;
            // Returns null for a name not in the registry; a null name makes TryGetValue throw
            // ArgumentNullException.
            return LinkTypes.TryGetValue(name, out type) ? type : null;
        }


        static LinkType()
        {
            // Dictionary.Add throws on a repeated key, so two entries with the same name would
            // make the type initializer fail and leave LinkType unusable.
            var allLinkTypes = new Dictionary<string, LinkType>();
            allLinkTypes.Add(LinkTypeNames.Parts, new LinkType(LinkTypeNames.Parts, false, 1, int.MaxValue,
                new[] { "project://notes/", "project://issues/", "project://documentreferences/" },
                new[] { "project://modelreferences/" }
                ));
            allLinkTypes.Add(LinkTypeNames.Redlines, new LinkType(LinkTypeNames.Redlines, false, 1, int.MaxValue,
                new[] { "project://snapshots/", "project://views/" },
                new[] { "project://redlines/" }
                ));
            allLinkTypes.Add(LinkTypeNames.ModelGroups, new LinkType(LinkTypeNames.ModelGroups, true, 1, int.MaxValue,
                new[] { "project://projects/" },
                new[] { "project://modelgroups" }
                ));
            allLinkTypes.Add(LinkTypeNames.ModelFiles, new LinkType(LinkTypeNames.ModelFiles, true, 1, int.MaxValue,
                new[] { "project://modelgroups/" },
                new[] { "project://modelreferences" }
                ));
            allLinkTypes.Add(LinkTypeNames.Comments, new LinkType(LinkTypeNames.Comments, true, 1, int.MaxValue,
                new[] { "project://notes/" },
                new[] { "project://comments" }
                ));
            allLinkTypes.Add(LinkTypeNames.Snapshots, new LinkType(LinkTypeNames.Snapshots, true, 1, int.MaxValue,
                new[] { "project://notes/", "project://comments/" },
                new[] { "project://snapshots" }
                ));
            // Image allows exactly one target, since both MinTargets and MaxTargets are 1.
            allLinkTypes.Add(LinkTypeNames.Image, new LinkType(LinkTypeNames.Image, true, 1, 1,
                new[] { "project://snapshots/", "project://projects/" },
                new[] { "project://images" }
                ));
            allLinkTypes.Add(LinkTypeNames.ViewGroups, new LinkType(LinkTypeNames.ViewGroups, true, 1, int.MaxValue,
                new[] { "project://projects/" },
                new[] { "project://views", "project://viewgroups" }
                ));
            allLinkTypes.Add(LinkTypeNames.Views, new LinkType(LinkTypeNames.Views, true, 1, int.MaxValue,
                new[] { "project://projects/", "project://viewgroups/" },
                new[] { "project://views" }
                ));
            // Items and Attachments pass null for both URI lists, which the constructor turns into
            // empty sequences.
            allLinkTypes.Add(LinkTypeNames.Items, new LinkType(LinkTypeNames.Items, true, 1, int.MaxValue,
                null,
                null
                ));
            allLinkTypes.Add(LinkTypeNames.Attachments, new LinkType(LinkTypeNames.Attachments, false, 1, int.MaxValue,
                null,
                null
                ));
            // ModelFingerprints also allows exactly one target and gives source URIs but no target
            // URIs.
            allLinkTypes.Add(LinkTypeNames.ModelFingerprints, new LinkType(LinkTypeNames.ModelFingerprints, false, 1, 1,
                new[] { "project://modelreferences" },
                null));
            LinkTypes = allLinkTypes;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty name and ArgumentException when
        /// minTargets is below 1 or maxTargets is below minTargets; for example minTargets 2 with
        /// maxTargets 1 is rejected.
        /// </summary>
        internal LinkType(string name, bool cascadeDelete, int minTargets = 1, int maxTargets = int.MaxValue, IEnumerable<string> validSourceUris = null, IEnumerable<string> validTargetUris = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (minTargets < 1)
                throw new ArgumentException("Should be greated then 0", "minTargets");

            if (maxTargets < minTargets)
                throw new ArgumentException("Should be greated or equal to minTargets", "maxTargets");

            this.Name = name;
            this.MinTargets = minTargets;
            this.MaxTargets = maxTargets;
            this.CascadeDelete = cascadeDelete;
            // The given URI sequences are copied into new lists, so later changes to the caller's
            // collection do not reach this type.
            this.ValidSourceUris = validSourceUris == null ? Enumerable.Empty<string>() : new List<string>(validSourceUris);
            this.ValidTargetUris = validTargetUris == null ? Enumerable.Empty<string>() : new List<string>(validTargetUris);
        }

        public string Name { get; private set; }
        public int MinTargets { get; private set; }
        public int MaxTargets { get; private set; }
        public bool CascadeDelete { get; private set; }
        public IEnumerable<string> ValidSourceUris { get; private set; }
        public IEnumerable<string> ValidTargetUris { get; private set; }
    }
}
