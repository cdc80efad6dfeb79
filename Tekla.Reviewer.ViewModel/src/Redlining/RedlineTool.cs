/*
 * Lets the user draw freehand redlines in the viewport. After composition, a RedlineMarker is
 * built with start, progress and end callbacks, and activation hands that marker to the viewport
 * interactor. While the user draws, each update replaces a temporary markup graphic built from the
 * marker's segments. When a drawing that had started ends, a Redline capturing the camera,
 * position, plane and segments is stored in IRedlineMarkups, and the temporary graphic is removed.
 * ClearAll discards both the temporary graphic and every stored redline.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Interactor;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Redlining {
    [Export( typeof( RedlineTool ) )]
    public class RedlineTool : ITool, IPartImportsSatisfiedNotification {

        /// <summary>
        /// Created in OnImportsSatisfied, so Activated must not run before composition.
        /// </summary>
        private RedlineMarker _marker;
        /// <summary>
        /// The graphic currently shown for the stroke in progress, replaced on each marking update.
        /// </summary>
        private MarkupEntityMultiMaterial _tempRedlineMark;
        /// <summary>
        /// Set by the start callback and cleared at every end, so an end with no matching start
        /// stores nothing.
        /// </summary>
        private bool _isStarted;
        
        [CommandHandler( "RedlineMarker.ClearAll" )]
        public void ClearAll() {
            TemporaryGraphics.RemoveTemporaryGraphics( _tempRedlineMark );
            RedlineMarkups.Clear();
        }

        public void OnImportsSatisfied() {
            _marker = new RedlineMarker( TemporaryGraphics ) {
                MarkingStarted = OnMarkingStarted,
                Marking = OnMarking,
                MarkingEnded = OnMarkingEnded
            };
        }
        
        public void Activated() {
            ViewInteractive.RedlineMarker = _marker;
            ViewInteractive.IsRedlineMarkerActive = true;
        }
        
        /// <summary>
        /// Only clears the active flag and leaves the marker assigned to the interactor.
        /// </summary>
        public void Deactivated() {
            ViewInteractive.IsRedlineMarkerActive = false;
        }
        
        private void OnMarkingStarted() {
            _isStarted = true;
        }
        
        private void OnMarking( ViewportCamera camera ) {
            // The new graphic is added before the old one is removed, so the stroke stays visible
            // between updates.
            var oldTempRedlineMark = _tempRedlineMark;
            _tempRedlineMark = new MarkupEntityMultiMaterial( null );
            _tempRedlineMark.AddSegments3( _marker.Segments );
            TemporaryGraphics.AddTemporaryGraphics( _tempRedlineMark, MarkupEntityType.Markup );
            TemporaryGraphics.RemoveTemporaryGraphics( oldTempRedlineMark );
        }
        
        private void OnMarkingEnded( ViewportCamera camera ) {
            if( _isStarted ) {
                // ToArray copies the segments, so later strokes on the same marker do not change
                // the stored redline.
                var redline = new Redline {
                                Camera = camera.ToPrimitiveCamera(),
                                Position = _marker.Position,
                                MarkPlane = _marker.DrawingPlane,
                                Marks = _marker.Segments.ToArray()
                            };
                RedlineMarkups.Add( redline );
                // The temporary graphic is removed only after the permanent redline has been
                // added.
                TemporaryGraphics.RemoveTemporaryGraphics( _tempRedlineMark );
            }
            _isStarted = false;
        }

        [Import( typeof( IRedlineMarkups ) )]
        internal IRedlineMarkups RedlineMarkups { private get; set; }
        
        [Import( typeof( IViewportInteractive ) )]
        internal IViewportInteractive ViewInteractive { private get; set; }
        
        [Import( typeof( ITemporaryGraphics ) )]
        internal ITemporaryGraphics TemporaryGraphics { private get; set; }
    }
}
