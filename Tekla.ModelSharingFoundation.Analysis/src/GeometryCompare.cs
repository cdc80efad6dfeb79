/*
 * Sorts two collections of reference objects into groups found only in the first, only in the
 * second, matching, or changed. The constructor does all the work: it drops objects whose geometry
 * classification type is 0 and groups the rest by ReferenceObjectGuid. GUIDs found on one side
 * only go to FirstOnly or SecondOnly. For GUIDs on both sides, it pairs objects whose geometry
 * similarity exceeds the threshold, then sorts the leftovers by how many remain on each side. The
 * result lists are filled only in the constructor and exposed directly through the properties.
 */
using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.Analysis
{
    public class GeometryCompare
    {
        readonly List<ReferenceObject> firstOnly = new List<ReferenceObject>();
        readonly List<ReferenceObject> secondOnly = new List<ReferenceObject>();
        readonly List<Tuple<ReferenceObject, ReferenceObject>> matching = new List<Tuple<ReferenceObject, ReferenceObject>>();
        readonly List<Tuple<ReferenceObject, ReferenceObject>> changed = new List<Tuple<ReferenceObject, ReferenceObject>>();
        readonly List<Tuple<List<ReferenceObject>, List<ReferenceObject>>> changedSets = new List<Tuple<List<ReferenceObject>, List<ReferenceObject>>>();

        /// <summary>
        /// similarityRequirement is a strict lower bound on Similarity, so with the default of 0.9
        /// a pair scoring exactly 0.9 does not match.
        /// </summary>
        public GeometryCompare(IEnumerable<ReferenceObject> firstReferenceObjectCollection, IEnumerable<ReferenceObject> secondReferenceObjectCollection, double similarityRequirement = 0.9)
        {
            IDictionary<ReferenceObjectGuid, List<ReferenceObject>> firstReferenceObjectDictionary = GetReferenceObjectsByGuid(firstReferenceObjectCollection);
            IDictionary<ReferenceObjectGuid, List<ReferenceObject>> secondReferenceObjectDictionary = GetReferenceObjectsByGuid(secondReferenceObjectCollection);

            // Despite its name, this holds every GUID present in both inputs, with the first-side
            // and second-side lists; CompareReferenceObjects later shrinks those lists in place.
            Dictionary<ReferenceObjectGuid, Tuple<List<ReferenceObject>, List<ReferenceObject>>> unchanged = new Dictionary<ReferenceObjectGuid, Tuple<List<ReferenceObject>, List<ReferenceObject>>>();
            foreach (var item in firstReferenceObjectDictionary)
            {
                List<ReferenceObject> objects;
                if (secondReferenceObjectDictionary.TryGetValue(item.Key, out objects))
                {
                    unchanged.Add(item.Key, new Tuple<List<ReferenceObject>, List<ReferenceObject>>(item.Value, objects));
                }
            }

            // Shared GUIDs are removed in a separate pass so no dictionary is modified while being
            // enumerated; what remains in each dictionary exists on that side only.
            foreach (ReferenceObjectGuid item in unchanged.Keys)
            {
                firstReferenceObjectDictionary.Remove(item);
                secondReferenceObjectDictionary.Remove(item);
            }

            foreach (List<ReferenceObject> objects in firstReferenceObjectDictionary.Values)
            {
                firstOnly.AddRange(objects);
            }
            foreach (List<ReferenceObject> objects in secondReferenceObjectDictionary.Values)
            {
                secondOnly.AddRange(objects);
            }

            // This loop must run before the next one, because CompareReferenceObjects removes
            // matched objects from these tuple lists and the next loop must see only the
            // leftovers.
            foreach (Tuple<List<ReferenceObject>, List<ReferenceObject>> item in unchanged.Values)
            {
                IEnumerable<Tuple<ReferenceObject, ReferenceObject>> unchangedObjects = CompareReferenceObjects(item.Item1, item.Item2, similarityRequirement);
                matching.AddRange(unchangedObjects);
            }

            foreach (Tuple<List<ReferenceObject>, List<ReferenceObject>> item in unchanged.Values)
            {
                List<ReferenceObject> firstGuidObjects = item.Item1;
                List<ReferenceObject> secondGuidObjects = item.Item2;

                // For example, a GUID with two objects in the first input and one in the second,
                // where one pair matches, leaves counts of 1 and 0, so the unmatched first object
                // goes to FirstOnly. If both sides were fully matched, an empty range is added
                // here.
                if (firstGuidObjects.Count == 0)
                {
                    secondOnly.AddRange(secondGuidObjects);
                }
                else if (secondGuidObjects.Count == 0)
                {
                    firstOnly.AddRange(firstGuidObjects);
                }
                else if (firstGuidObjects.Count == 1 && secondGuidObjects.Count == 1)
                {
                    // Exactly one leftover on each side is treated as the same object with changed
                    // geometry.
                    changed.Add(new Tuple<ReferenceObject, ReferenceObject>(firstGuidObjects[0], secondGuidObjects[0]));
                }
                else
                {
                    // With several leftovers on at least one side, the tuple itself is stored; it
                    // holds the same lists, now trimmed to the unmatched objects.
                    changedSets.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the live internal list rather than a copy, so edits by callers change this
        /// object's results.
        /// </summary>
        public IList<ReferenceObject> FirstOnly
        {
            get { return firstOnly; }
        }

        public IList<ReferenceObject> SecondOnly
        {
            get { return secondOnly; }
        }

        public IList<Tuple<ReferenceObject, ReferenceObject>> Matching
        {
            get { return matching; }
        }

        public IList<Tuple<ReferenceObject, ReferenceObject>> Changed
        {
            get { return changed; }
        }

        public IList<Tuple<List<ReferenceObject>, List<ReferenceObject>>> ChangedSets
        {
            get { return changedSets; }
        }

        /// <summary>
        /// Compares reference objects and returns list of objects which are matching
        /// </summary>
        private IEnumerable<Tuple<ReferenceObject, ReferenceObject>> CompareReferenceObjects(List<ReferenceObject> referenceObjectsA, List<ReferenceObject> referenceObjectsB, double similarityRequirement)
        {
            List<Tuple<ReferenceObject, ReferenceObject>> matchingObjects = new List<Tuple<ReferenceObject, ReferenceObject>>();
            foreach (var referenceObjectA in referenceObjectsA)
            {
                // Greedy first-fit: each A object takes the first unclaimed B above the threshold,
                // and each B object is claimed by at most one A.
                foreach (ReferenceObject t in referenceObjectsB)
                {
                    // Each candidate triggers a scan of all matches made so far, which skips B
                    // objects already claimed by an earlier A.
                    if (matchingObjects.Exists(m => ReferenceEquals(m.Item2, t)))
                    {
                        continue;
                    }
                    var classA = referenceObjectA.GeometryClassification;
                    var classB = t.GeometryClassification;

                    // An A object takes the first acceptable B in list order, even when a later B
                    // would score higher.
                    if (classA.Similarity(classB) > similarityRequirement)
                    {
                        matchingObjects.Add(new Tuple<ReferenceObject, ReferenceObject>(referenceObjectA, t));
                        break;
                    }
                }
            }

            // Removal waits until after the loop so the lists are not changed while being
            // enumerated. It mutates the caller's lists, and the constructor depends on that.
            foreach (var item in matchingObjects)
            {
                referenceObjectsA.Remove(item.Item1);
                referenceObjectsB.Remove(item.Item2);
            }

            return matchingObjects;
        }

        private IDictionary<ReferenceObjectGuid, List<ReferenceObject>> GetReferenceObjectsByGuid(IEnumerable<ReferenceObject> referenceObjectCollection)
        {
            Dictionary<ReferenceObjectGuid, List<ReferenceObject>> guidToObjectsDictionary = new Dictionary<ReferenceObjectGuid, List<ReferenceObject>>();
            
            foreach(ReferenceObject referenceObject in referenceObjectCollection)
            {
                // Objects with classification type 0 appear in no result list at all.
                if (referenceObject.GeometryClassification.GeometryClassificationType == 0)
                {
                    continue;
                }

                ReferenceObjectGuid referenceObjectGuid = referenceObject.ReferenceObjectGuid;
                
                List<ReferenceObject> referenceObjectsOfGuid;

                if (!guidToObjectsDictionary.TryGetValue(referenceObjectGuid, out referenceObjectsOfGuid))
                {
                    referenceObjectsOfGuid = new List<ReferenceObject>();
                    guidToObjectsDictionary.Add(referenceObjectGuid, referenceObjectsOfGuid);
                }
                // Objects sharing a GUID keep their input order, which sets the order in which
                // CompareReferenceObjects tries them.
                referenceObjectsOfGuid.Add(referenceObject);
            }

            return guidToObjectsDictionary;
        }
    }
}
