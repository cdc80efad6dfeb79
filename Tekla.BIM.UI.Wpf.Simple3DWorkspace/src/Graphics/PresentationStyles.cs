/*
 * Builds one shared set of display settings in the static constructor: presentation styles that
 * say how 3D objects are drawn in each state, and markup appearance definitions built from
 * colours, line widths and text settings. The materials are created first, and the
 * MarkupEntityType instances are then composed from them. Each type takes three
 * MarkupEntityPresentation values, passed in the order of the normal, highlighted and selected
 * resources and materials. Many types share the same material instances, so one material value
 * affects every type that uses it.
 */
using System.Drawing;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public static class PresentationStyles
    {
        /// <summary>
        /// Each style is a PresentationStyle that sets only the object-state properties it needs;
        /// any property it leaves unset keeps the value that Solid has.
        /// </summary>
        public static readonly IPresentationStyle Solid;
        public static readonly IPresentationStyle SolidWithGhosts;
        public static readonly IPresentationStyle Transparent;
        public static readonly IPresentationStyle TransparentWithSolidSelection;
        public static readonly IPresentationStyle TransparentWithSolidHighlight;
        public static readonly IPresentationStyle TransparentWithSolidSelectionAndHighlight;
        public static readonly IPresentationStyle Wireframe;
        public static readonly IPresentationStyle WireframeWithSolidSelection;
        public static readonly IPresentationStyle WireframeWithSolidHighlight;
        public static readonly IPresentationStyle WireframeWithSolidSelectionAndHighlight;

        /// <summary>
        /// Markup kinds, each combining a mark resource, two line materials and a text material for
        /// each of its three states.
        /// </summary>
        public static readonly MarkupEntityType Annotation;
        public static readonly MarkupEntityType Document;
        public static readonly MarkupEntityType Freehand;
        public static readonly MarkupEntityType Selector;
        public static readonly MarkupEntityType ConflictAssigned;
        public static readonly MarkupEntityType ConflictCritical;
        public static readonly MarkupEntityType ConflictIgnored;
        public static readonly MarkupEntityType ConflictNew;
        public static readonly MarkupEntityType ConflictPending;
        public static readonly MarkupEntityType ConflictResolved;
        public static readonly MarkupEntityType Measurement;

        /// <summary>
        /// Materials are public so callers can use them directly, and they are shared with the
        /// markup types below.
        /// </summary>
        public static readonly MarkupEntityMaterial MaterialFreehandNormal;
        public static readonly MarkupEntityMaterial MaterialFreehandHighlighted;
        public static readonly MarkupEntityMaterial MaterialFreehandSelected;
        public static readonly MarkupEntityMaterial MaterialTransparent;

        public static readonly MarkupEntityMaterial MaterialAnnotationNormal;
        public static readonly MarkupEntityMaterial MaterialAnnotationHighlighted;
        public static readonly MarkupEntityMaterial MaterialAnnotationSelected;

        public static readonly MarkupEntityMaterial MaterialSelector;

        /// <summary>
        /// Text materials used for marker labels, kept separate from the line materials.
        /// </summary>
        public static readonly MarkupEntityTextMaterial MaterialSelectorTextNormal;
        public static readonly MarkupEntityTextMaterial MaterialSelectorTextBlack;
        public static readonly MarkupEntityTextMaterial MaterialSelectorTextHighlighted;
        public static readonly MarkupEntityTextMaterial MaterialSelectorTextSelected;

        public static readonly MarkupEntityMaterial MaterialConflictNormal;
        public static readonly MarkupEntityMaterial MaterialConflictHighlighted;
        public static readonly MarkupEntityMaterial MaterialConflictSelected;

        /// <summary>
        /// Assignment order matters here: static readonly fields stay null until they are assigned,
        /// so every material must be created before the MarkupEntityType constructors that read it,
        /// or those types would receive null materials.
        /// </summary>
        static PresentationStyles()
        {
            // Sets no properties, so Solid is the baseline that every other style differs from
            // only in the properties it sets.
            Solid = new PresentationStyle();

            // Changes only how hidden objects are drawn: they get the Solid reference state
            // instead of the default, and all other states stay as in Solid.
            SolidWithGhosts = new PresentationStyle()
            {
                HiddenObjects = ReferenceObjectState.Solid
            };

            // Sets all four visible states, so normal, selected, highlighted and
            // highlighted-selected objects are all drawn transparent.
            Transparent = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Transparent,
                SelectedObjects = ReferenceObjectState.TransparentSelected,
                HighlightedObjects = ReferenceObjectState.TransparentHighlighted,
                HighlightedSelectedObjects = ReferenceObjectState.TransparentHighlightedSelected
            };

            // Leaves SelectedObjects and HighlightedSelectedObjects unset, so selected objects,
            // highlighted or not, are drawn as in Solid while the rest are transparent.
            TransparentWithSolidSelection = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Transparent,
                HighlightedObjects = ReferenceObjectState.TransparentHighlighted
            };

            // Leaves HighlightedObjects and HighlightedSelectedObjects unset, so highlighted
            // objects are drawn as in Solid, and so are objects that are both highlighted and
            // selected.
            TransparentWithSolidHighlight = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Transparent,
                SelectedObjects = ReferenceObjectState.TransparentSelected
            };

            // Only normal objects become transparent; selected, highlighted and
            // highlighted-selected objects all keep the Solid values.
            TransparentWithSolidSelectionAndHighlight = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Transparent
            };

            // Same pattern as Transparent, with every visible state set to a wireframe reference
            // state.
            Wireframe = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Wireframe,
                SelectedObjects = ReferenceObjectState.WireframeSelected,
                HighlightedObjects = ReferenceObjectState.WireframeHighlighted,
                HighlightedSelectedObjects = ReferenceObjectState.WireframeHighlightedSelected
            };

            // Mirrors TransparentWithSolidSelection: selected objects keep the Solid values and
            // the others use wireframe states.
            WireframeWithSolidSelection = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Wireframe,
                HighlightedObjects = ReferenceObjectState.WireframeHighlighted
            };

            // Mirrors TransparentWithSolidHighlight: highlighted and highlighted-selected objects
            // keep the Solid values.
            WireframeWithSolidHighlight = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Wireframe,
                SelectedObjects = ReferenceObjectState.WireframeSelected
            };

            // Only normal objects are drawn as wireframe; every other state keeps the Solid
            // values.
            WireframeWithSolidSelectionAndHighlight = new PresentationStyle()
            {
                NormalObjects = ReferenceObjectState.Wireframe
            };

            // All three freehand materials use the narrow width and differ only in colour: red,
            // yellow and fuchsia.
            MaterialFreehandNormal = new MarkupEntityMaterial(Color.Red, MarkupEntityLineWidth.Narrow);
            MaterialFreehandHighlighted = new MarkupEntityMaterial(Color.Yellow, MarkupEntityLineWidth.Narrow);
            MaterialFreehandSelected = new MarkupEntityMaterial(Color.Fuchsia, MarkupEntityLineWidth.Narrow);
            // Transparent colour with invisible width; Document uses it as the second material of
            // its normal presentation.
            MaterialTransparent = new MarkupEntityMaterial(Color.Transparent, MarkupEntityLineWidth.Invisible);

            // Annotation materials use medium width in the normal and highlighted states, while
            // the selected one is narrow.
            MaterialAnnotationNormal = new MarkupEntityMaterial(Color.Red, MarkupEntityLineWidth.Medium);
            MaterialAnnotationHighlighted = new MarkupEntityMaterial(Color.Purple, MarkupEntityLineWidth.Medium);
            MaterialAnnotationSelected = new MarkupEntityMaterial(Color.Fuchsia, MarkupEntityLineWidth.Narrow);

            // One black, invisible-width material that all three Selector presentations share, so
            // only the selector's text material changes with its state.
            MaterialSelector = new MarkupEntityMaterial(Color.Black, MarkupEntityLineWidth.Invisible);

            // The four text materials share the second colour (white), the size (10) and the font;
            // only the first colour differs between them.
            MaterialSelectorTextNormal = new MarkupEntityTextMaterial(Color.Red, Color.White, 10, "Arial");
            MaterialSelectorTextBlack = new MarkupEntityTextMaterial(Color.Black, Color.White, 10, "Arial");
            MaterialSelectorTextHighlighted = new MarkupEntityTextMaterial(Color.Purple, Color.White, 10, "Arial");
            MaterialSelectorTextSelected = new MarkupEntityTextMaterial(Color.Fuchsia, Color.White, 10, "Arial");

            // The selected conflict material stays red, like the normal one, but its line is
            // narrow instead of medium.
            MaterialConflictNormal = new MarkupEntityMaterial(Color.Red, MarkupEntityLineWidth.Medium);
            MaterialConflictHighlighted = new MarkupEntityMaterial(Color.Purple, MarkupEntityLineWidth.Medium);
            MaterialConflictSelected = new MarkupEntityMaterial(Color.Red, MarkupEntityLineWidth.Narrow);

            // Annotation uses the note mark resources with the annotation materials and the
            // matching text material for each state.
            Annotation = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.NoteMark, MaterialAnnotationNormal,
                    MaterialAnnotationNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.NoteMarkHighlighted, MaterialAnnotationHighlighted,
                    MaterialAnnotationHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.NoteMarkSelected, MaterialAnnotationSelected,
                    MaterialAnnotationSelected, MaterialSelectorTextSelected));

            // Selector passes null for the mark resource in all three states.
            Selector = new MarkupEntityType(
                new MarkupEntityPresentation(null, MaterialSelector,
                    MaterialSelector, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(null, MaterialSelector,
                    MaterialSelector, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(null, MaterialSelector,
                    MaterialSelector, MaterialSelectorTextSelected));

            // Freehand also has no mark resource; its appearance comes only from the freehand
            // materials and the text materials.
            Freehand = new MarkupEntityType(
                new MarkupEntityPresentation(null, MaterialFreehandNormal,
                    MaterialFreehandNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(null, MaterialFreehandHighlighted,
                    MaterialFreehandHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(null, MaterialFreehandSelected,
                    MaterialFreehandSelected, MaterialSelectorTextSelected));

            // Same as Annotation apart from the resources and one material: the second material of
            // the normal presentation is MaterialTransparent, so only that state differs in it.
            Document = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.DocumentMark, MaterialAnnotationNormal,
                    MaterialTransparent, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.DocumentMarkHighlighted, MaterialAnnotationHighlighted,
                    MaterialAnnotationHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.DocumentMarkSelected, MaterialAnnotationSelected,
                    MaterialAnnotationSelected, MaterialSelectorTextSelected));

            // All six conflict types share the same conflict and text materials; they differ only
            // in the mark resources they use.
            ConflictAssigned = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkBlue, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkBlueHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkBlueSelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            ConflictCritical = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkRed, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkRedHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkRedSelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            ConflictIgnored = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkGray, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkGrayHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkGraySelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            ConflictNew = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkYellow, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkYellowHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkYellowSelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            ConflictPending = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkOrange, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkOrangeHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkOrangeSelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            ConflictResolved = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.ConflictMarkGreen, MaterialConflictNormal,
                    MaterialConflictNormal, MaterialSelectorTextNormal),
                new MarkupEntityPresentation(Resources.ConflictMarkGreenHighlighted, MaterialConflictHighlighted,
                    MaterialConflictHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.ConflictMarkGreenSelected, MaterialConflictSelected,
                    MaterialConflictSelected, MaterialSelectorTextSelected));

            // Identical to Annotation except that the normal state uses the black text material
            // instead of the red one.
            Measurement = new MarkupEntityType(
                new MarkupEntityPresentation(Resources.NoteMark, MaterialAnnotationNormal,
                    MaterialAnnotationNormal, MaterialSelectorTextBlack),
                new MarkupEntityPresentation(Resources.NoteMarkHighlighted, MaterialAnnotationHighlighted,
                    MaterialAnnotationHighlighted, MaterialSelectorTextHighlighted),
                new MarkupEntityPresentation(Resources.NoteMarkSelected, MaterialAnnotationSelected,
                    MaterialAnnotationSelected, MaterialSelectorTextSelected));
        }
    }
}
