using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;
using ReferenceObjectState = Tekla.ModelSharingFoundation.GeometricModel.ReferenceObjectState;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Tracks the presentation states of reference objects within a particular <see cref="View"/>.
    /// </summary>
    internal class ViewDynamicStates
    {
        /// <summary>
        /// The interop geometric model responsible for maintaining the presentation states for several clients.
        /// </summary>
        private readonly Tekla.ModelSharingFoundation.Data.Interop.GeometricModel geometricModel;

        /// <summary>
        /// Tracks the state of specific reference objects.  The established state for any reference object not in
        /// this dictionary defaults to <see cref="ReferenceObjectState.Default"/>.
        /// </summary>
        private readonly Dictionary<ReferenceObjectId, ReferenceObjectState> referenceObjectStates = new Dictionary<ReferenceObjectId, ReferenceObjectState>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewDynamicStates"/> class.
        /// </summary>
        /// <param name="geometricModel">The interop geometric model responsible for maintaining the presentation states for several clients.</param>
        internal ViewDynamicStates(Tekla.ModelSharingFoundation.Data.Interop.GeometricModel geometricModel)
        {
            this.geometricModel = geometricModel;
        }

        /// <summary>
        /// Gets a collection of all reference object ids which have a non-default state established in this <see cref="View"/>.
        /// </summary>
        internal IEnumerable<ReferenceObjectId> NonDefaultReferenceObjectIdStates
        {
            // Returns the live key collection, so it reflects later changes, and changing the
            // states while a caller is enumerating it makes that enumeration throw.
            get
            {
                return this.referenceObjectStates.Keys;
            }
        }

        /// <summary>
        /// Sets the state of the foreign object within this View to the given state.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <param name="referenceObjectState">The desired state.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="referenceObject"/> is null.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="referenceObjectState"/> cannot be resolved to a valid interop Reference Object State.</para>
        /// </exception>
        public void SetReferenceObjectState(ReferenceObject referenceObject, ReferenceObjectState referenceObjectState)
        {
            // Wraps the single object in a list so both overloads share one path; a null object
            // surfaces as an ArgumentNullException naming "referenceObjects".
            this.SetReferenceObjectStates(new List<ReferenceObject>() { referenceObject }, referenceObjectState);
        }

        /// <summary>
        /// Sets the state of the foreign object within this View to the given state.
        /// </summary>
        /// <param name="referenceObjects">The reference objects.</param>
        /// <param name="referenceObjectState">The desired state.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>One of the reference objects within <paramref name="referenceObjects"/> is null.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="referenceObjectState"/> cannot be resolved to a valid interop Reference Object State.</para>
        /// </exception>
        public void SetReferenceObjectStates(IEnumerable<ReferenceObject> referenceObjects, ReferenceObjectState referenceObjectState)
        {
            // First, store the state in the reference object state collection, which is useful for returning the state to clients directly without
            // requesting it from the interop model.
            Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Default;
            // Maps the local state onto the interop state of the same name before any object is
            // touched, so an unknown value throws ArgumentOutOfRangeException while the dictionary
            // is still unchanged.
            switch (referenceObjectState)
            {
                case ReferenceObjectState.Default:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Default;
                    break;
                case ReferenceObjectState.Highlighted:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Highlighted;
                    break;
                case ReferenceObjectState.Selected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Selected;
                    break;
                case ReferenceObjectState.HighlightedSelected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.HighlightedSelected;
                    break;
                case ReferenceObjectState.Wireframe:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Wireframe;
                    break;
                case ReferenceObjectState.Hidden:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Hidden;
                    break;
                case ReferenceObjectState.Transparent:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Transparent;
                    break;
                case ReferenceObjectState.Ghost:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.Ghost;
                    break;
                case ReferenceObjectState.WireframeHighlighted:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.WireframeHighlighted;
                    break;
                case ReferenceObjectState.WireframeSelected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.WireframeSelected;
                    break;
                case ReferenceObjectState.WireframeHighlightedSelected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.WireframeHighlightedSelected;
                    break;
                case ReferenceObjectState.TransparentHighlighted:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.TransparentHighlighted;
                    break;
                case ReferenceObjectState.TransparentSelected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.TransparentSelected;
                    break;
                case ReferenceObjectState.TransparentHighlightedSelected:
                    interopReferenceObjectState = Tekla.ModelSharingFoundation.Data.Interop.ReferenceObjectState.TransparentHighlightedSelected;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("referenceObjectState");
            }

            // Collects only the ids whose stored state actually changes, so the interop model
            // hears about real changes and nothing else.
            List<ReferenceObjectId> updatedReferenceObjectIdStates = new List<ReferenceObjectId>();
            foreach (ReferenceObject referenceObject in referenceObjects)
            {
                // A null entry throws part way through the loop; entries handled before it have
                // already been written to the dictionary, but the interop model has not been told
                // about any of them.
                if (referenceObject == null)
                {
                    throw new ArgumentNullException("referenceObjects");
                }

                // Default is never stored: an object without an entry counts as Default, so
                // resetting removes the entry instead of writing the value.
                if (referenceObjectState == ReferenceObjectState.Default)
                {
                    // If resetting the state to its default value, we want to remove the reference object from our collection.
                    if (this.referenceObjectStates.ContainsKey(referenceObject.ReferenceObjectId))
                    {
                        // Only an object that had a non-default entry is reported; resetting an
                        // object that is already Default reports nothing.
                        this.referenceObjectStates.Remove(referenceObject.ReferenceObjectId);
                        updatedReferenceObjectIdStates.Add(referenceObject.ReferenceObjectId);
                    }
                }
                else
                {
                    // If providing a non-default state value, we want to update our collection with the new state value and change the reference
                    // object's state via the interop view.  However, if there's no need to actually change the state, we do nothing.
                    ReferenceObjectState existingState;
                    // Reports the object if it had no entry (so it was Default) or if its stored
                    // state differs. Setting Hidden twice in a row reports the object only the
                    // first time.
                    if (!this.referenceObjectStates.TryGetValue(referenceObject.ReferenceObjectId, out existingState) || existingState != referenceObjectState)
                    {
                        this.referenceObjectStates[referenceObject.ReferenceObjectId] = referenceObjectState;
                        updatedReferenceObjectIdStates.Add(referenceObject.ReferenceObjectId);
                    }
                }
            }

            // Reset all interop reference objects' reference object states for the reference objects that changed.
            this.geometricModel.SetReferenceObjectStates(updatedReferenceObjectIdStates, interopReferenceObjectState);
        }

        /// <summary>
        /// Gets the current state of the given reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns>The current state of the given reference object.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="referenceObject"/> is null.</para>
        /// </exception>
        public ReferenceObjectState GetReferenceObjectState(ReferenceObject referenceObject)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            // An object with no entry falls back to Default. TryGetValue resets the out value to
            // default(ReferenceObjectState) on a miss, so this relies on Default being that enum's
            // default value.
            ReferenceObjectState referenceObjectState = ReferenceObjectState.Default;
            this.referenceObjectStates.TryGetValue(referenceObject.ReferenceObjectId, out referenceObjectState);
            return referenceObjectState;
        }

        /// <summary>
        /// Explicitly resets the given foreign object back to the state it would have when initially brought into the view, through the use of meta data changes.
        /// </summary>
        /// <param name="referenceObject">The reference object to reset.</param>
        public void ResetForeignObjectState(ReferenceObject referenceObject)
        {
            // Resetting is the same as setting Default: the entry is dropped and, if it existed,
            // the interop model is told to show Default.
            this.SetReferenceObjectState(referenceObject, ReferenceObjectState.Default);
        }

        /// <summary>
        /// Explicitly resets the given foreign objects back to the state they would have when initially brought into the view, through the use of meta data changes.
        /// </summary>
        /// <param name="referenceObjects">The collection of reference objects to reset.</param>
        public void ResetForeignObjectStates(IEnumerable<ReferenceObject> referenceObjects)
        {
            // Objects already at Default are skipped, so only objects that held another state are
            // passed on to the interop model.
            this.SetReferenceObjectStates(referenceObjects, ReferenceObjectState.Default);
        }
    }
}
