using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.ModelSharingFoundation.Data;

using DataInterop = Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Analysis
{
    /// <summary>
    /// Provides alternative clash checking implementation where only a list of objects is
    /// used instead of full-blown model.
    /// </summary>
    public class ClashCheck : IDisposable
    {
        #region Fields (1) 

        private readonly DataInterop.ClashCheckInputContainer clashCheckInputContainer;

        #endregion Fields 

        #region Constructors (1) 

        public ClashCheck()
        {
            clashCheckInputContainer = new DataInterop.ClashCheckInputContainer();
        }

        #endregion Constructors 

        #region Properties (2) 

        /// <summary>
        /// Gets amount of total tests
        /// </summary>
        public int TotalTests
        {
            // Read from the container, so the value can change while a check is in progress; use
            // with TestsDone for progress.
            get { return clashCheckInputContainer.TestsTotal; }
        }

        /// <summary>
        /// Gets amount of done tests
        /// </summary>
        public int TestsDone
        {
            get { return clashCheckInputContainer.TestsDone; }
        }

        #endregion Properties 

        #region Methods (7) 

        // Public Methods (7) 

        /// <summary>
        /// Adds vector of reference objects to the clash check object list
        /// </summary>
        ///
        /// <param name="referenceFile">Original reference file (contains colors materials, etc.)</param>
        ///
        /// <param name="referenceObjects">The reference objects</param>
        ///
        /// <param name="origin">Origin point of group.</param>
        /// <param name="axisX">X-axis.</param>
        /// <param name="axisY">Y-axis.</param>
        /// <param name="axisZ">Z-axis.</param>
        /// <param name="scale">Scale.</param>
        public void AddReferenceObjects(
            ReferenceFile referenceFile,
            IEnumerable<KeyValuePair<ReferenceObject, ClashCheckClassification>> referenceObjects,
            PositionVector origin,
            UnitVector axisX,
            UnitVector axisY,
            UnitVector axisZ,
            double scale)
        {
            if (referenceFile == null)
            {
                throw new ArgumentNullException("referenceFile");
            }

            // The pairs are copied into a list once here, so a lazy sequence is enumerated a
            // single time; a null referenceObjects throws on Select rather than on this method's
            // own null check.
            var interopReferenceObjects = referenceObjects.Select(referenceObject => new KeyValuePair<ReferenceObject, DataInterop.ClashCheckClassification>(
                referenceObject.Key, (DataInterop.ClashCheckClassification)referenceObject.Value)).ToList();

            // The group transform (origin, three axes, scale) is passed through unchanged and
            // applies to every object in this call.
            clashCheckInputContainer.AddReferenceObjects(referenceFile.InteropReferenceFile, interopReferenceObjects, origin, axisX, axisY, axisZ, scale);
        }

        /// <summary>
        /// Creates clash check classification object
        /// </summary>
        public ClashCheckClassification CreateClassification()
        {
            return (ClashCheckClassification)clashCheckInputContainer.CreateClashCheckClassification();
        }

        /// <summary>
        /// Adds classification pair to the ignored list.
        /// </summary>
        public void IgnoreClashCheckingByClass(ClashCheckClassification classificationA, ClashCheckClassification classificationB)
        {
            clashCheckInputContainer.IgnoreCheckByClass((DataInterop.ClashCheckClassification)classificationA, (DataInterop.ClashCheckClassification)classificationB);
        }
        
        /// <summary>
        /// Does a clash check on all reference objects.
        /// </summary>
        /// <returns>True if the clash check was done, false if there was some problem..</returns>
        public bool DoClashCheck()
        {
            // Runs the check and reports success as a bool; call PopResult afterwards to retrieve
            // the outcome.
            return clashCheckInputContainer.StartClashCheck(false);
        }

        /// <summary>
        /// Cancel execution of clashchecking process which is currently in progress
        /// </summary>
        public bool CancelClashCheck()
        {
            return clashCheckInputContainer.CancelClashCheck();
        }

        /// <summary>
        /// Reports whether a check started through this instance is still running, as tracked by
        /// the container.
        /// </summary>
        public bool IsInProgress()
        {
            return clashCheckInputContainer.InProgress;
        }

        /// <summary>
        /// Gets clash check result object
        /// </summary>
        public object PopResult()
        {
            // Returns the container's result as an untyped object; callers must cast it to the
            // expected type.
            return clashCheckInputContainer.GetClashCheckResult();
        }

        #endregion Methods 

        #region Methods (2) 

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed container is released, and only when called from Dispose; there is no
        /// finalizer path that frees anything.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                clashCheckInputContainer.Dispose();
            }
        }
        #endregion Methods 
    }

    /// <summary>
    /// Only Default is declared; further classes come from CreateClassification and are passed to
    /// IgnoreClashCheckingByClass.
    /// </summary>
    public enum ClashCheckClassification 
    {
        Default = 0
    } ;
}
