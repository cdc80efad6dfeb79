/*
 * Maps each extension group to a fixed list of file extensions and builds one FileAssociationInfo
 * per extension. Each of those reads the current user's registry state when constructed.
 * AssociateExtensions writes an association only for extensions not already linked to the
 * application. IsExtensionAssociated reports whether every extension in a group is linked.
 * CanAssociateExtensions only checks that the user's Software key can be opened for writing.
 */
namespace Tekla.FileAssociations
{
    using System.Collections.Generic;
    using System.Linq;

    public static class CheckAssociations
    {
        public enum ExtensionGroup
        {
            Tekla,
            Ifc,
            Other,
            All,
            /// <summary>
            /// These aliases share values with the first three members, so a switch case for Tekla
            /// also matches TeklaAssociations, and likewise for the other two pairs.
            /// </summary>
            TeklaAssociations = Tekla,
            IFC = Ifc,
            DwgDgn = Other
        }

        /// <summary>
        /// Checks if a file association can be created.
        /// </summary>
        /// <returns>Whether an association can be created.</returns>
        public static bool CanAssociateExtensions() => FileAssociationInfo.CanAssociate();

        /// <summary>
        /// Associates file extensions.
        /// </summary>
        /// <param name="extensions">The extension group.</param>
        public static void AssociateExtensions(ExtensionGroup extensions)
        {
            // For a value outside the enum, such as (ExtensionGroup)7, no case matches and the
            // list stays empty, so nothing is associated. IsExtensionAssociated instead treats
            // such values like All.
            var allExtensions = new List<string>();

            switch (extensions)
            {
                case ExtensionGroup.Tekla:
                    allExtensions = TeklaExtensions;
                    break;
                case ExtensionGroup.Ifc:
                    allExtensions = IfcExtensions;
                    break;
                case ExtensionGroup.Other:
                    allExtensions = OtherExtensions;
                    break;
                case ExtensionGroup.All:
                    allExtensions = AllExtensions;
                    break;
            }

            // The query is lazy: each FileAssociationInfo is created and reads the registry only
            // when the loop reaches it.
            var associations = from extension in allExtensions
                               select new FileAssociationInfo(extension);

            foreach (var association in associations)
            {
                // Only unlinked extensions call AssociateWithUser, and each such call sends its
                // own shell notification.
                if (!association.IsAssociatedWithBimsight)
                {
                    association.AssociateWithUser();
                }
            }
        }

        /// <summary>
        /// Checks if the specified extensions are associated with the application.
        /// </summary>
        /// <param name="extensions">The extensions to check.</param>
        /// <returns>Whether all extensions are associated with BIMsight.</returns>
        public static bool IsExtensionAssociated(ExtensionGroup extensions)
        {
            switch (extensions)
            {
                case ExtensionGroup.Tekla:
                    // All stops at the first unlinked extension; for the two project extensions,
                    // one unlinked entry makes the result false.
                    return (from extension in TeklaExtensions
                            select new FileAssociationInfo(extension)).All(association => association.IsAssociatedWithBimsight);
                case ExtensionGroup.Ifc:
                    return (from extension in IfcExtensions
                            select new FileAssociationInfo(extension)).All(association => association.IsAssociatedWithBimsight);
                case ExtensionGroup.Other:
                    return (from extension in OtherExtensions
                            select new FileAssociationInfo(extension)).All(association => association.IsAssociatedWithBimsight);
                // Covers All and any value outside the enum.
                default:
                    return (from extension in AllExtensions
                            select new FileAssociationInfo(extension)).All(association => association.IsAssociatedWithBimsight);
            }            
        }

        static readonly List<string> TeklaExtensions = new List<string> { ".tbp", ".bcfzip" };
        static readonly List<string> IfcExtensions = new List<string> { ".ifc", ".ifcZIP", ".ifcXML" };
        static readonly List<string> OtherExtensions = new List<string> { ".dgn", ".dwg" };
        /// <summary>
        /// Static initializers run in textual order, so the three lists above already exist here;
        /// moving this line above them would throw during type initialization. The order is
        /// project, then drawing, then IFC extensions.
        /// </summary>
        static readonly List<string> AllExtensions = new List<string>(TeklaExtensions.Concat(OtherExtensions).Concat(IfcExtensions));
    }
}
