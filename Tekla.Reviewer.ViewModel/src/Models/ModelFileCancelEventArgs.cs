/*
 * Carries a non-null ModelFile together with the inherited Cancel flag, so handlers of a
 * model-file event can set Cancel; a null file throws ArgumentNullException.
 */
using System;
using System.ComponentModel;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Models {

    public sealed class ModelFileCancelEventArgs : CancelEventArgs {

        public ModelFileCancelEventArgs(ModelFile modelFile) {
            if(modelFile == null) {
                throw new ArgumentNullException("modelFile");
            }
            ModelFile = modelFile;
        }

        public ModelFile ModelFile { get; private set; }

    }
}
