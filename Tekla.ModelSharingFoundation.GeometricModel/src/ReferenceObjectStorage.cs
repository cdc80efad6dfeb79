using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;
using ReferenceFile = Tekla.ModelSharingFoundation.Data.ReferenceFile;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <internal/>
    /// <summary>
    ///     Stores the ids of the reference objects that are taken from each reference file.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "The class is stated as internal but Visual Studio 2008 compiler considers it public (Severity Code Description Project File Line Suppression State Warning CA1812 : 'ReferenceObjectStorage' is an internal class that is apparently never instantiated. If so, remove the code from the assembly. If this class is intended to contain only static methods, consider adding a private constructor to prevent the compiler from generating the default constructor.)")]
    internal class ReferenceObjectStorage
    {
        #region Fields

        /// <summary>
        /// For each file, only the ids that were added to this storage, not every object in the
        /// file.
        /// </summary>
        private readonly Dictionary<ReferenceFile, HashSet<ReferenceObjectId>> referenceObjectIdsByReferenceFileId = new Dictionary<ReferenceFile, HashSet<ReferenceObjectId>>();

        private readonly RebarGeometries rebarGeometries = new RebarGeometries();

        #endregion Fields

        #region Public Properties

        /// <summary>
        ///     Gets the rebar geometries.
        /// </summary>
        /// <value>
        ///     The rebar geometries.
        /// </value>
        public RebarGeometries RebarGeometries
        {
            get { return this.rebarGeometries; }
        }

        /// <summary>
        ///     Gets the reference files.
        /// </summary>
        /// <value>
        ///     The reference files.
        /// </value>
        public IEnumerable<ReferenceFile> ReferenceFiles
        {
            get { return this.referenceObjectIdsByReferenceFileId.Keys; }
        }

        /// <summary>
        ///     Gets the reference objects.
        /// </summary>
        /// <value>
        ///     The reference objects.
        /// </value>
        public IEnumerable<ReferenceObject> ReferenceObjects
        {
            // Enumerates lazily: each object is resolved from its file only when read, so changes
            // to the storage between calls show up.
            get { return this.referenceObjectIdsByReferenceFileId.SelectMany(pair => pair.Value.Select(pair.Key.GetReferenceObjectById)); }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        ///     Gets the reference object from any of the reference model with the given reference object id.
        /// </summary>
        /// <param name="referenceObjectId">The id of the reference object.</param>
        /// <returns>ReferenceObject with matching id.</returns>
        /// <exception cref="KeyNotFoundException">
        ///     ReferenceObjectId  + referenceObjectId.ToString() + " not in any of the
        ///     files.
        /// </exception>
        public ReferenceObject GetReferenceObjectById(ReferenceObjectId referenceObjectId)
        {
            // Files are searched in dictionary order and the first file whose id set holds the id
            // wins.
            foreach (var pair in this.referenceObjectIdsByReferenceFileId)
            {
                if (pair.Value.Contains(referenceObjectId))
                {
                    return pair.Key.GetReferenceObjectById(referenceObjectId);
                }
            }

            throw new KeyNotFoundException("ReferenceObjectId " + referenceObjectId + " not in any of the files.");
        }

        /// <summary>
        ///     Gets the reference object id.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns>ReferenceObjectId </returns>
        /// <exception cref="KeyNotFoundException">
        ///     ReferenceObject  + referenceObject.ToString() + " not found from the
        ///     view.
        /// </exception>
        public ReferenceObjectId GetReferenceObjectId(ReferenceObject referenceObject)
        {
            foreach (var pair in this.referenceObjectIdsByReferenceFileId)
            {
                ReferenceObjectId referenceObjectId;
                // Asks each file directly, not only the ids stored for it, so an object its file
                // knows about is found even if it was never added here.
                if (pair.Key.TryGetReferenceObjectId(referenceObject, out referenceObjectId))
                {
                    return referenceObjectId;
                }
            }

            throw new KeyNotFoundException("ReferenceObject " + referenceObject + " not found from the view.");
        }

        /// <summary>
        ///     Gets the reference object ids.
        /// </summary>
        /// <param name="referenceObjects">The reference objects.</param>
        /// <returns>ReferenceObjectId</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "GetReferenceObjectId will throw ArgumentNullException if the referenceObject parameter is null")]
        public IEnumerable<ReferenceObjectId> GetReferenceObjectIds(IEnumerable<ReferenceObject> referenceObjects)
        {
            // ToList forces every lookup at once, so an unknown object throws here and not later
            // while the caller is enumerating.
            return referenceObjects.Select(this.GetReferenceObjectId).ToList();
        }

        /// <summary>
        ///     Gets the reference objects.
        /// </summary>
        /// <param name="referenceFile">The reference file.</param>
        /// <returns>ReferenceObject</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null values are checked in ReferenceFile.GetReferenceObjectById")]
        public IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceFile referenceFile)
        {
            HashSet<ReferenceObjectId> referenceObjectIds;
            if (!this.referenceObjectIdsByReferenceFileId.TryGetValue(referenceFile, out referenceObjectIds))
            {
                // A file with no stored ids gives an empty sequence, not an exception.
                return Enumerable.Empty<ReferenceObject>();
            }

            return referenceFile.GetReferenceObjects(referenceObjectIds);
        }

        /// <summary>
        ///     Fetches reference objects from the reference file object and adds them to the collection, making them available to
        ///     the GeometricModel.
        /// </summary>
        /// <param name="referenceFile">Reference file of which the reference objects will be fetched</param>
        /// <param name="addedReferenceObjectIds">Ids of reference objects that should be added.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null values are checked in ReferenceFile.GetReferenceObjectById")]
        public void AddReferenceObjects(ReferenceFile referenceFile, IEnumerable<ReferenceObjectId> addedReferenceObjectIds)
        {
            HashSet<ReferenceObjectId> referenceObjectIds;
            if (!this.referenceObjectIdsByReferenceFileId.TryGetValue(referenceFile, out referenceObjectIds))
            {
                referenceObjectIds = new HashSet<ReferenceObjectId>();
                this.referenceObjectIdsByReferenceFileId[referenceFile] = referenceObjectIds;
            }

            foreach (var addedReferenceObjectId in addedReferenceObjectIds)
            {
                // The return value is not used; the call only checks that the id exists in the
                // file and throws before an unknown id is stored.
                referenceFile.GetReferenceObjectById(addedReferenceObjectId);
                // HashSet ignores ids already present, so adding the same id twice has no effect.
                referenceObjectIds.Add(addedReferenceObjectId);
            }
        }

        /// <summary>
        /// Clears the reference objects.
        /// </summary>
        /// <param name="referenceObjects">The reference objects.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "GetReferenceObjectId will throw ArgumentNullException if the referenceObject parameter is null")]
        public void ClearReferenceObjects(IEnumerable<ReferenceObject> referenceObjects)
        {
            // Emptied files are gathered first and removed after the loop, because removing keys
            // while enumerating Keys would throw.
            var filesToRemove = new HashSet<ReferenceFile>();

            foreach (var referenceFile in this.referenceObjectIdsByReferenceFileId.Keys)
            {
                var idSet = this.referenceObjectIdsByReferenceFileId[referenceFile];
                foreach (var referenceObject in referenceObjects)
                {
                    // Every object must be known to some file, or the lookup throws partway
                    // through and leaves some removals already done.
                    var id = this.GetReferenceObjectId(referenceObject);
                    if (idSet.Contains(id))
                    {
                        idSet.Remove(id);
                    }
                }

                // A file is dropped once its last id is gone, so it no longer appears in
                // ReferenceFiles.
                if (idSet.Count == 0)
                {
                    filesToRemove.Add(referenceFile);
                }
            }

            foreach (var file in filesToRemove)
            {
                this.referenceObjectIdsByReferenceFileId.Remove(file);
            }
        }

        #endregion Public Methods and Operators
    }
}
