/*
 * Translates the object identifiers of the model reference files in a project into a second
 * identifier form, and rewrites per-model bitmasks to match. Initialize loads every reference file
 * under the project's "modelreferences" folder, and each loaded file is handed to BuildIdMapping.
 * BuildIdMapping fills five shared per-model lookups, keyed by the file identifier. ToV2Identifier
 * and ToV2Bitmask only read those lookups, so they give results only for models mapped by an
 * earlier Initialize call. Progress from loading and mapping is merged into one overall percentage
 * for the caller.
 */
namespace Tekla.Reviewer.SchemaConverter.V1ToV2
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Tekla.Common.Geometry;
    using Tekla.Diagnostics;
    using Tekla.ModelSharingFoundation.Data;

    #endregion

    /// <summary>
    /// Holds all mapping state for one project; nothing is filled until Initialize has run.
    /// </summary>
    public sealed class IdentifierConverter
    {
        /// <summary>
        /// An empty or null identifier throws; an identifier never seen during mapping falls back
        /// to the GetValueOrDefault result instead of throwing.
        /// </summary>
        public string ToV2Identifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier");
            }

            return this._idMapping.GetValueOrDefault(identifier);
        }

        /// <summary>
        /// The old mask has one bit per bounding-boxed object, in the sorted order of that model's
        /// first-form identifiers. The new mask has one bit per entry of the model's sorted
        /// second-form identifier list. An unmapped model gives a zero-length mask.
        /// </summary>
        public BitArray ToV2Bitmask(string modelIdentifier, BitArray mask)
        {
            if (string.IsNullOrEmpty(modelIdentifier))
            {
                throw new ArgumentNullException("modelIdentifier");
            }

            if (mask == null)
            {
                throw new ArgumentNullException("mask");
            }

            if (!_version2Identifiers.ContainsKey(modelIdentifier))
            {
                return new BitArray(new bool[0]);
            }

            IEnumerable<string> version2Identifiers = this._version2Identifiers[modelIdentifier];

            // Each new bit is the old bit of the same reference object, found by going from the
            // new identifier to the object, then to its old identifier, then to that identifier's
            // index in the old mask.
            Func<string, bool> transform = v2Identifier => GetMaskBit(
                mask,
                this._referenceObjectToV1Identifiers[modelIdentifier],
                this._version1IdentifiersToReferenceObjects[modelIdentifier],
                this._version2IdentifiersToReferenceObjects[modelIdentifier].GetValueOrDefault(v2Identifier));

            bool[] v2Mask = version2Identifiers.Select(transform).ToArray();

            return new BitArray(v2Mask);
        }

        /// <summary>
        /// Example: old sorted ids ["m/0","m/1","m/2"], mask [true,false,true]; the object maps to
        /// "m/2", so the index is 2 and the result is true. An unknown object, an identifier absent
        /// from the sorted list (an object with an empty box), or an index past the mask's end
        /// gives false.
        /// </summary>
        private static bool GetMaskBit(
            BitArray mask,
            Dictionary<ReferenceObjectId, string> referenceObjectToV1,
            SortedList<string, ReferenceObjectId> version1IdentifiersToReferenceObjects,
            ReferenceObjectId referenceObjectId)
        {
            string v1Identifier;

            if (!referenceObjectToV1.TryGetValue(referenceObjectId, out v1Identifier))
            {
                return false;
            }

            int index = version1IdentifiersToReferenceObjects.IndexOfKey(v1Identifier);

            return index > -1 && index < mask.Length && mask[index];
        }

        /// <summary>
        /// Throws for a null, empty or missing project path. It returns quietly, with nothing
        /// mapped, when there is no "modelreferences" folder. Cancellation is checked while files
        /// are queued and while polling the loader.
        /// </summary>
        public void Initialize(string projectPath, Action<ConversionProgressEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            using (new PerformanceTracer("identifierConverter.Initialize"))
            {
                if (string.IsNullOrEmpty(projectPath))
                {
                    throw new ArgumentNullException("projectPath");
                }

                if (!Directory.Exists(projectPath))
                {
                    throw new DirectoryNotFoundException(projectPath);
                }

                string modelReferencesDirectory = Path.Combine(projectPath, "modelreferences");

                if (!Directory.Exists(modelReferencesDirectory))
                {
                    return;
                }

                using (var loader = new ReferenceFileLoader<Model>
                                        {
                                            CacheDirectory = Path.Combine(
                                                projectPath,
                                                "cache")
                                        })
                {
                    string[] fileStreams = Directory.GetFiles(modelReferencesDirectory);

                    foreach (string fileStream in fileStreams)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Entries whose resolved Location file does not exist are skipped and
                        // never reach the loader.
                        var model = new Model(projectPath, fileStream);
                        if (!File.Exists(model.Location))
                        {
                            continue;
                        }

                        loader.Add(model);
                    }

                    // Each model's share runs from 0 to 100, and the reported figure is the
                    // integer mean. For example, files at 90 and 45 give 135 / 2 = 67.
                    var progress = loader.ToDictionary(model => model, model => 0);

                    loader.Loading += (s, e) =>
                                          {
                                              // Loading fills the first 90 points of a file's
                                              // share.
                                              progress[e.ReferenceFileInfo] = (int)(e.ReferenceFileInfo.ProgressPercentage * 0.9);

                                              if (onProgressChanged != null)
                                              {
                                                  onProgressChanged(new ConversionProgressEventArgs(progress.Values.Sum() / progress.Count()));
                                              }
                                          };

                    loader.Loaded += (s, e) =>
                                         {
                                             // Loaded pins the file at 90, and mapping then adds
                                             // up to the last 10 points.
                                             progress[e.ReferenceFileInfo] = 90;

                                             if (onProgressChanged != null)
                                             {
                                                 onProgressChanged(new ConversionProgressEventArgs(progress.Values.Sum() / progress.Count()));
                                             }

                                             // A cancellation inside mapping is caught here, so
                                             // that file's lookups are never stored, because
                                             // storing happens only at the end of BuildIdMapping.
                                             // The polling loop below then raises the
                                             // cancellation.
                                             try
                                             {
                                                 BuildIdMapping(
                                                     e.ReferenceFileInfo.Identifier,
                                                     e.ReferenceFileInfo.ReferenceFile,
                                                     ev =>
                                                         {
                                                             progress[e.ReferenceFileInfo] = 90 + (int)(ev.ProgressPercentage * 0.1);

                                                             if (onProgressChanged != null)
                                                             {
                                                                 onProgressChanged(new ConversionProgressEventArgs(progress.Values.Sum() / progress.Count()));
                                                             }
                                                         },
                                                     cancellationToken);
                                             }
                                             catch (OperationCanceledException)
                                             {
                                             }
                                         };

                    loader.Failed += (s, e) =>
                                         {
                                             DebugOutput.WriteLine(
                                                 this,
                                                 "Failed to load reference file '{0}': {1}",
                                                 e.ReferenceFileInfo.Location,
                                                 e.ReferenceFileInfo.Status);

                                             // A failed file counts as finished, so the average
                                             // can still reach 100.
                                             progress[e.ReferenceFileInfo] = 100;

                                             if (onProgressChanged != null)
                                             {
                                                 onProgressChanged(new ConversionProgressEventArgs(progress.Values.Sum() / progress.Count()));
                                             }
                                         };

                    // Polls until Load returns false, checking for cancellation every 200 ms.
                    while (loader.Load())
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        Thread.Sleep(200);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes: first it collects the classed objects and their lowest id, then it
        /// builds the lookups. The offset identifiers need that minimum before any of them can be
        /// formed. The finished lookups are published under per-field locks.
        /// </summary>
        private void BuildIdMapping(
            string modelFileIdentifier,
            ReferenceFile referenceFile,
            Action<ConversionProgressEventArgs> onProgressChanged,
            CancellationToken cancellationToken)
        {
            ReferenceObjectId minReferenceObjectId = 0;

            var referenceObjects = new List<ReferenceObject>();

            using (new PerformanceTracer(string.Format("Enumerating objects in {0}", referenceFile.FileName)))
            {
                int count = 0;

                foreach (ReferenceObject referenceObject in referenceFile.ReferenceObjectCollection)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Objects without a class are left out of every lookup.
                    if (referenceObject.ReferenceObjectClass != null)
                    {
                        referenceObjects.Add(referenceObject);

                        // The minimum is found over all objects before any offset is taken, so
                        // ids 12, 10, 15 without UUIDs give the offsets 2, 0 and 5.
                        if (minReferenceObjectId == 0 || minReferenceObjectId > referenceObject.ReferenceObjectId)
                        {
                            minReferenceObjectId = referenceObject.ReferenceObjectId;
                        }
                    }

                    if (++count % 1000 == 0 && onProgressChanged != null)
                    {
                        // Reports one step per thousand objects enumerated, wrapping at 90.
                        onProgressChanged(new ConversionProgressEventArgs((count / 1000) % 90));
                    }
                }
            }

            var referenceObjectToV1 = new Dictionary<ReferenceObjectId, string>();
            var version1Identifiers = new SortedList<string, ReferenceObjectId>();
            var version2Identifiers = new SortedList<string, ReferenceObjectId>();
            var version2orderedIdentifiers = new List<string>();

            // Both identifier forms start with the file identifier and a slash.
            string v1Prefix = modelFileIdentifier + '/';

            foreach (ReferenceObject referenceObject in referenceObjects)
            {
                cancellationToken.ThrowIfCancellationRequested();

                AxisAlignedBox3 emptyBox = default(AxisAlignedBox3);

                string v1Identifier = FormatV1Identifier(referenceObject, v1Prefix, minReferenceObjectId);

                // Objects whose bounding box equals the default box get no old identifier entry,
                // and so no bit in old masks. They are still mapped in every other lookup.
                // SortedList.Add throws if two objects produce the same old identifier.
                if (!referenceObject.BoundingBox.Equals(emptyBox))
                {
                    version1Identifiers.Add(
                        v1Identifier,
                        referenceObject.ReferenceObjectId);
                }

                string v2Identifier = referenceObject.GetIdentifier(v1Prefix);

                // Dictionary.Add throws if a ReferenceObjectId repeats within one file.
                referenceObjectToV1.Add(referenceObject.ReferenceObjectId, v1Identifier);

                // For a repeated new identifier, the first object is kept for lookup, but every
                // occurrence is added to the ordered list, so each occurrence gets its own mask
                // bit.
                version2Identifiers.TryAdd(v2Identifier, referenceObject.ReferenceObjectId);
                version2orderedIdentifiers.Add(v2Identifier);

                lock (this._idMapping)
                {
                    // The first old-to-new pairing wins if an old identifier repeats across files.
                    this._idMapping.TryAdd(v1Identifier, v2Identifier);
                }
            }

            // Sorting makes the bit order of new masks depend only on the identifier values and
            // not on enumeration order; the comparer is the app's (Model.Loaded), not the machine's culture.
            version2orderedIdentifiers.Sort(StringComparer.Create(new System.Globalization.CultureInfo("en-US"), false));

            lock (_referenceObjectToV1Identifiers)
            {
                // The model identifier is added with Add, so mapping the same file identifier
                // twice throws.
                _referenceObjectToV1Identifiers.Add(modelFileIdentifier, referenceObjectToV1);
            }

            lock (_version1IdentifiersToReferenceObjects)
            {
                _version1IdentifiersToReferenceObjects.Add(modelFileIdentifier, version1Identifiers);
            }

            lock (_version2IdentifiersToReferenceObjects)
            {
                _version2IdentifiersToReferenceObjects.Add(modelFileIdentifier, version2Identifiers);
            }

            lock (_version2Identifiers)
            {
                _version2Identifiers.Add(modelFileIdentifier, version2orderedIdentifiers);
            }

            if (onProgressChanged != null)
            {
                onProgressChanged(new ConversionProgressEventArgs(100));
            }
        }

        /// <summary>
        /// Objects with a UUID-type guid use the guid text. Others use their id minus the file's
        /// minimum, for example prefix "m/", id 15 and minimum 10 give "m/5".
        /// </summary>
        private static string FormatV1Identifier(ReferenceObject referenceObject, string identifierPrefix, ReferenceObjectId minReferenceObjectId)
        {
            switch (referenceObject.ReferenceObjectGuid.GuidType)
            {
                case ReferenceObjectGuidType.CompactUuid:
                case ReferenceObjectGuidType.UuidGuid:
                    return string.Format("{0}{1}", identifierPrefix, referenceObject.ReferenceObjectGuid);
                default:
                    int offsetFromMinId = (int)referenceObject.ReferenceObjectId - (int)minReferenceObjectId;
                    return string.Format("{0}{1}", identifierPrefix, offsetFromMinId);
            }
        }

        /// <summary>
        /// Per model: reference object to its old identifier.
        /// </summary>
        private readonly Dictionary<string, Dictionary<ReferenceObjectId, string>> _referenceObjectToV1Identifiers =
            new Dictionary<string, Dictionary<ReferenceObjectId, string>>();

        /// <summary>
        /// Per model: old identifier to object, kept sorted, and the position in this list is the
        /// bit index of old masks.
        /// </summary>
        private readonly Dictionary<string, SortedList<string, ReferenceObjectId>> _version1IdentifiersToReferenceObjects =
            new Dictionary<string, SortedList<string, ReferenceObjectId>>();

        /// <summary>
        /// Per model: new identifier to object, the first object wins for duplicates.
        /// </summary>
        private readonly Dictionary<string, SortedList<string, ReferenceObjectId>> _version2IdentifiersToReferenceObjects =
            new Dictionary<string, SortedList<string, ReferenceObjectId>>();

        /// <summary>
        /// Per model: every new identifier, sorted, which sets the bit order and length of new
        /// masks.
        /// </summary>
        private readonly Dictionary<string, List<string>> _version2Identifiers =
            new Dictionary<string, List<string>>();

        /// <summary>
        /// Old identifier to new identifier across all models, read by ToV2Identifier.
        /// </summary>
        private readonly Dictionary<string, string> _idMapping =
            new Dictionary<string, string>();
    }
}
