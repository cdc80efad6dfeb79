/*
 * Draws markup entities into a ViewDX and tracks the graphic ids it creates, so that they can
 * later be removed or redrawn in another state. InsertMarkups picks the presentation for the
 * requested state and turns it, through GetPresentation, into view-side image, line and text type
 * ids. It also records each markup's type, clipping flag and second color, and ViewInsert then
 * inserts graphics for the image, 2D segments, 3D segments and texts. SetState and RemoveMarkups
 * both go through ViewRemove, which deletes a markup's graphics by the ids stored in markupLookup;
 * SetState then rebuilds them from the stored MarkupInfo. All graphic ids come from the single
 * counter currentID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.InteropDx;
using SpriteFont;

namespace Tekla.ModelSharingFoundation.Wpf
{
    class MarkupsHandler
    {
        /// <summary>
        /// Target view; every type and graphic this class creates or removes goes through it.
        /// </summary>
        private readonly ViewDX view;
        /// <summary>
        /// Type ids built for each presentation: GetPresentation fills it, and ViewInsert searches
        /// it to find a presentation's text color.
        /// </summary>
        private readonly Dictionary<MarkupEntityPresentation, PresentationCollector> presentationLookup = new Dictionary<MarkupEntityPresentation, PresentationCollector>();
        /// <summary>
        /// Graphic ids drawn for each markup now in the view; ViewInsert skips a markup that is
        /// already here, and ViewRemove deletes the entry together with its graphics.
        /// </summary>
        private readonly Dictionary<MarkupEntity, MarkupCollector> markupLookup = new Dictionary<MarkupEntity, MarkupCollector>();

        /// <summary>
        /// Per-markup settings given at insert time, kept so SetState can redraw a markup with the
        /// same type, clipping flag and second color; entries are dropped only by RemoveMarkups.
        /// </summary>
        private readonly Dictionary<MarkupEntity, MarkupInfo> markupTypeLookup = new Dictionary<MarkupEntity, MarkupInfo>();

        /// <summary>
        /// Ids returned by CreateBillboardType, CreateLineType and CreateTextType, each stored
        /// under the settings object it was created from.
        /// </summary>
        private readonly Dictionary<ImageType, int> imageLookup = new Dictionary<ImageType, int>();
        private readonly Dictionary<LineType, int> lineLookup = new Dictionary<LineType, int>();
        private readonly Dictionary<FontType, int> fontLookup = new Dictionary<FontType, int>();

        /// <summary>
        /// Next graphic id to hand out; it starts at 1 and is only ever incremented, so 0 never
        /// names a drawn graphic and MarkupCollector uses 0 for a part that was not drawn.
        /// </summary>
        private int currentID = 1;

        /// <summary>
        /// Settings for a billboard image type: the bitmap and whether it is clipped.
        /// </summary>
        private class ImageType
        {
            public bool Clipable { get; set; }
            public Image Image { get; set; }
        }

        /// <summary>
        /// Settings for a line type; LineColor2 carries the color2 argument, which is Color.Empty
        /// unless a caller passes a color.
        /// </summary>
        private class LineType
        {
            public bool Clipable { get; set; }
            public int LineWidth { get; set; }
            public Color LineColor { get; set; }
            public Color LineColor2 { get; set; }
        }

        /// <summary>
        /// Settings for a text type: font name and pixel size.
        /// </summary>
        private class FontType
        {
            public string FontName { get; set; }
            public int FontSize { get; set; }
        }

        /// <summary>
        /// View type ids for one presentation; Image is -1 when the presentation has no location
        /// bitmap, and Text is also used by ViewInsert to find the presentation again.
        /// </summary>
        private class PresentationCollector
        {
            public int Image { get; set; }
            public int Line2D { get; set; }
            public int Line3D { get; set; }
            public int Text { get; set; }
        }

        /// <summary>
        /// Graphic ids drawn for one markup: one image, one 2D line and one 3D line graphic at
        /// most, plus one id per text; an id left at 0 means that part was not drawn.
        /// </summary>
        private class MarkupCollector
        {
            public MarkupCollector()
            {
                this.Text = new List<int>();
            }

            public int Image { get; set; }
            public int Line2D { get; set; }
            public int Line3D { get; set; }
            public List<int> Text { get; set; }
        }

        /// <summary>
        /// Insert-time settings of one markup, replayed by SetState when the markup changes state.
        /// </summary>
        private class MarkupInfo
        {
            public MarkupEntityType MarkupType { get; set; }
            public bool Clippable { get; set; }
            public Color Color2 { get; set; }
        }

        public MarkupsHandler(ViewDX viewDX)
        {
            this.view = viewDX;
        }

        /// <summary>
        /// Inserts with clipping on and no override of the second color.
        /// </summary>
        public void InsertMarkups(MarkupEntityType markupType, IEnumerable<MarkupEntityMultiMaterial> markupEntityMultiMaterials)
        {
            InsertMarkups(markupType, markupEntityMultiMaterials, true);
        }
        /// <summary>
        /// Inserts with no override of the second color.
        /// </summary>
        public void InsertMarkups(MarkupEntityType markupType, IEnumerable<MarkupEntityMultiMaterial> markupEntityMultiMaterials, bool clipable)
        {
            InsertMarkups(markupType, markupEntityMultiMaterials, clipable, Color.Empty);
        }

        /// <summary>
        /// Insert multimaterial markup to the view
        /// </summary>
        /// <param name="markupType"></param>
        /// <param name="markupEntityMultiMaterials">markups to be inserted</param>
        /// <param name="clipable"></param>
        /// <param name="color2">
        /// if not default (empty), this color override the color2 of the dashed line
        /// for instance if you set the color by setting the color setting
        /// you need to leave this default value
        /// if you want to set the color by color2 in code
        /// then you can set this parameter</param>
        public void InsertMarkups(MarkupEntityType markupType, IEnumerable<MarkupEntityMultiMaterial> markupEntityMultiMaterials,
            bool clipable, Color color2, MarkupEntityState state = MarkupEntityState.Normal)
        {
            // The sequence is materialized once so that Any and the loop do not enumerate it
            // twice.
            var arrMarkupEntityMultiMaterials = markupEntityMultiMaterials as MarkupEntityMultiMaterial[] ??
                                                markupEntityMultiMaterials.ToArray();
            // An empty input returns before any presentation or view type is created.
            if (!arrMarkupEntityMultiMaterials.Any())
                return;

            PresentationCollector markupPresentationCollector;
            // Only the three known states are accepted, and any other value throws before anything
            // is added; SetState instead falls back to the normal presentation.
            switch (state)
            {
                case MarkupEntityState.Normal:
                    markupPresentationCollector = GetPresentation(markupType.NormalPresentation, clipable, color2);
                    break;
                case MarkupEntityState.Highlighted:
                    markupPresentationCollector = GetPresentation(markupType.HighlightedPresentation, clipable, color2);
                    break;
                case MarkupEntityState.Selected:
                    markupPresentationCollector = GetPresentation(markupType.SelectedPresentation, clipable, color2);
                    break;
                default:
                    throw new ArgumentException("Invalid markup state");
            }

            foreach (MarkupEntityMultiMaterial markup in arrMarkupEntityMultiMaterials)
            {
                // A separate MarkupInfo per markup lets each markup later be moved to another
                // state on its own.
                var markupInfo = new MarkupInfo()
                {
                    MarkupType = markupType,
                    Clippable = clipable,
                    Color2 = color2
                };

                // Dictionary.Add throws if the markup was inserted before and not removed through
                // RemoveMarkups, which stops the loop partway; markups earlier in the array are
                // already drawn at that point.
                markupTypeLookup.Add(markup, markupInfo);

                ViewInsert(markupPresentationCollector, markup);
            }
        }

        /// <summary>
        /// Deletes the markups' graphics and forgets their insert-time settings; markups that were
        /// never inserted are skipped by ViewRemove and by the dictionary Remove.
        /// </summary>
        public void RemoveMarkups(IEnumerable<MarkupEntity> markups)
        {
            var arrMarkups = markups as MarkupEntity[] ?? markups.ToArray();
            ViewRemove(arrMarkups);
            foreach (var markup in arrMarkups)
            {
                markupTypeLookup.Remove(markup);
            }
        }

        /// <summary>
        /// Redraws the given markups with the presentation of the new state. All of them are first
        /// removed from the view, and only those found in markupTypeLookup are drawn again. The
        /// clipping flag and second color come from the original insert, and any state other than
        /// Highlighted or Selected uses the normal presentation.
        /// </summary>
        public void SetState(MarkupEntityState state, IEnumerable<MarkupEntityMultiMaterial> markupEntityMultiMaterials)
        {
            var arrMarkupEntityMultiMaterials = markupEntityMultiMaterials as MarkupEntityMultiMaterial[] ??
                                                markupEntityMultiMaterials.ToArray();
            if (!arrMarkupEntityMultiMaterials.Any())
                return;

            ViewRemove(arrMarkupEntityMultiMaterials);
            foreach (var markup in arrMarkupEntityMultiMaterials)
            {
                MarkupInfo markupInfo;
                if (markupTypeLookup.TryGetValue(markup, out markupInfo))
                {
                    var clipable = markupInfo.Clippable;
                    var color2 = markupInfo.Color2;
                    PresentationCollector markupPresentationCollector;
                    switch (state)
                    {
                        case MarkupEntityState.Highlighted:
                            markupPresentationCollector = GetPresentation(markupInfo.MarkupType.HighlightedPresentation, clipable, color2);
                            break;
                        case MarkupEntityState.Selected:
                            markupPresentationCollector = GetPresentation(markupInfo.MarkupType.SelectedPresentation, clipable, color2);
                            break;
                        default:
                            markupPresentationCollector = GetPresentation(markupInfo.MarkupType.NormalPresentation, clipable, color2);
                            break;
                    }

                    ViewInsert(markupPresentationCollector, markup);
                }
            }
        }

        /// <summary>
        /// Draws one markup with the type ids in typeID and records the resulting graphic ids in
        /// markupLookup. A markup already in markupLookup is left untouched, so SetState has to
        /// remove it first. The image is drawn only when the markup has a position and the
        /// presentation has an image type. The 2D and 3D lines are drawn only when segments exist,
        /// and each text whose GetMarkupText call returns true gets its own graphic.
        /// </summary>
        private void ViewInsert(PresentationCollector typeID, MarkupEntityMultiMaterial markup)
        {
            if (!this.markupLookup.ContainsKey(markup))
            {
                var markupCollector = new MarkupCollector();

                // Finds the first cached presentation whose text type id equals typeID.Text, to
                // read its text color; First throws if none matches, which cannot happen for
                // typeID values returned by GetPresentation, since it adds the presentation before
                // returning.
                var presentation = presentationLookup
                    .Where(kvp => kvp.Value.Text == typeID.Text)
                    .Select(kvp => kvp.Key)
                    .First();
                // typeID.Image is -1 when the presentation has no bitmap, so in that case no
                // billboard is inserted and Image stays 0.
                if (markup.Position != null && typeID.Image >= 0)
                {
                    markupCollector.Image = this.currentID++;
                    view.InsertGraphics(markupCollector.Image, typeID.Image, (PositionVector)markup.Position);
                }

                // The list is not cleared per id, so each later id inserts a new graphic holding
                // all segments so far; the previous one is removed and only the last id is kept in Line2D.
                var segment2List = new List<Segment2>();
                foreach (var id in markup.Segments2IdCollection)
                {
                    PositionVector screenReferencePoint;
                    // The reference point passed with the accumulated segments is the one returned
                    // for the current id.
                    segment2List.AddRange(markup.GetSegments2(id, out screenReferencePoint));

                    if (segment2List.Any())
                    {
                        // This check against 0 finds a previously drawn 2D graphic, which works
                        // because currentID never hands out 0.
                        if (markupCollector.Line2D != 0)
                        {
                            this.view.RemoveGraphics(new List<int> { markupCollector.Line2D });
                        }
                        markupCollector.Line2D = this.currentID++;
                        view.InsertGraphics(markupCollector.Line2D, typeID.Line2D, segment2List, screenReferencePoint);
                    }
                }

                // 3D segments from every id are gathered first and then drawn as a single graphic.
                var segment3List = new List<Segment3>();
                foreach (var id in markup.Segments3IdCollection)
                {
                    segment3List.AddRange(markup.GetSegments3(id));
                }
                if (segment3List.Any())
                {
                    markupCollector.Line3D = this.currentID++;
                    view.InsertGraphics(markupCollector.Line3D, typeID.Line3D, segment3List);
                }

                // Text color comes from the presentation found above, not from the markup, and is
                // the same for all of this markup's texts.
                var presentationTextColor = presentation.TextMaterial.TextColor;
                foreach (var id in markup.MarkupTextsIdCollection)
                {
                    PositionVector screenReferencePoint;
                    Vector2 screenOffset;
                    string s;
                    if (markup.GetMarkupText(id, out screenReferencePoint, out screenOffset, out s))
                    {
                        var physicalID = this.currentID++;
                        markupCollector.Text.Add(physicalID);
                        view.InsertGraphics(physicalID, typeID.Text, screenReferencePoint, screenOffset, presentationTextColor, s);
                    }
                }

                this.markupLookup.Add(markup, markupCollector);
            }
        }

        /// <summary>
        /// Deletes all graphics of the given markups in one RemoveGraphics call and then drops them
        /// from markupLookup. Markups with no entry are ignored, and the ids of parts that were not
        /// drawn are passed as 0.
        /// </summary>
        private void ViewRemove(IEnumerable<MarkupEntity> markups)
        {
            var arrMarkups = markups as MarkupEntity[] ?? markups.ToArray();
            if (!arrMarkups.Any())
                return;

            // ToList fixes the set of markups before the second loop changes the dictionary.
            var markupsToRemove = arrMarkups.Where(m => this.markupLookup.ContainsKey(m)).ToList();
            var pIDList = new List<int>();
            foreach (var markup in markupsToRemove)
            {
                pIDList.Add(this.markupLookup[markup].Image);
                pIDList.Add(this.markupLookup[markup].Line2D);
                pIDList.Add(this.markupLookup[markup].Line3D);
                var text = this.markupLookup[markup].Text;
                if (text != null && text.Any())
                {
                    pIDList.AddRange(text);
                }
            }
            this.view.RemoveGraphics(pIDList);

            foreach (var markup in markupsToRemove)
            {
                this.markupLookup.Remove(markup);
            }
        }

        private PresentationCollector GetPresentation(MarkupEntityPresentation presentation, bool clipable)
        {
            return GetPresentation(presentation, clipable, Color.Empty);
        }

        /// <summary>
        /// Returns the view type ids for a presentation, creating the billboard, line and text
        /// types the first time that presentation is seen. The result is cached by presentation
        /// alone, so clipable and color2 only take effect on that first call, and later calls with
        /// other values get the earlier ids.
        /// </summary>
        private PresentationCollector GetPresentation(MarkupEntityPresentation presentation, bool clipable, Color color2)
        {
            PresentationCollector collector;
            if (!this.presentationLookup.TryGetValue(presentation, out collector))
            {
                // Stays -1 when the presentation has no location bitmap, which ViewInsert reads as
                // no image.
                var typeID = -1;
                var bitmap = presentation.LocationBitmap;
                if (bitmap != null)
                {
                    var imageType = new ImageType
                    {
                        Clipable = clipable, 
                        Image = bitmap
                    };

                    if (!this.imageLookup.TryGetValue(imageType, out typeID))
                    {
                        byte[] data;
                        using (var ms = new MemoryStream())
                        {
                            // The bitmap reaches the view as PNG bytes; MemoryStream.ToArray still
                            // returns the data after Close.
                            imageType.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            ms.Close();

                            data = ms.ToArray();
                        }
                        // The billboard is created at twice the bitmap's size; for example, a 16
                        // by 16 bitmap gives 32 and 32.
                        typeID = view.CreateBillboardType(clipable, bitmap.Width * 2,bitmap.Height * 2, data);
                        this.imageLookup.Add(imageType, typeID);
                    }
                }

                // The 2D line type is always created without clipping, whatever clipable is; only
                // the 3D line type below uses that flag.
                var lineType1 = new LineType
                {
                    Clipable = false, 
                    LineWidth = LineWidth(presentation.Segment2Material.LineWidth), 
                    LineColor = presentation.Segment2Material.MarkupColor,
                    LineColor2 = color2
                };

                int id2D;
                if (!this.lineLookup.TryGetValue(lineType1, out id2D))
                {
                    id2D = view.CreateLineType(lineType1.Clipable, lineType1.LineWidth, lineType1.LineColor, lineType1.LineColor2);
                    this.lineLookup.Add(lineType1, id2D);
                }

                var lineType2 = new LineType
                {
                    Clipable = clipable, 
                    LineWidth = LineWidth(presentation.Segment3Material.LineWidth), 
                    LineColor = presentation.Segment3Material.MarkupColor,
                    LineColor2 = color2
                };
                int id3D;
                if (!this.lineLookup.TryGetValue(lineType2, out id3D))
                {
                    id3D = view.CreateLineType(lineType2.Clipable, lineType2.LineWidth, lineType2.LineColor, lineType2.LineColor2);
                    this.lineLookup.Add(lineType2, id3D);
                }

                // The sprite font is built in regular style at the material's pixel size, and the
                // text type is created with the material's background color.
                var fontType = new FontType
                {
                    FontName = presentation.TextMaterial.FontName, 
                    FontSize = presentation.TextMaterial.FontPixelSize
                };
                int idText;
                if (!this.fontLookup.TryGetValue(fontType, out idText))
                {
                    var data = SpriteFont.SpriteFont.CreateSpriteFont(presentation.TextMaterial.FontPixelSize, presentation.TextMaterial.FontName, System.Drawing.FontStyle.Regular);
                    var backgroundColor = presentation.TextMaterial.BackgroundColor;

                    idText = view.CreateTextType(data, backgroundColor);
                    this.fontLookup.Add(fontType, idText);
                }

                collector = new PresentationCollector
                {
                    Image = typeID, 
                    Line2D = id2D, 
                    Line3D = id3D, 
                    Text = idText
                };

                this.presentationLookup.Add(presentation, collector);
            }

            return collector;
        }

        /// <summary>
        /// Maps the width setting to a pixel width of 1, 2, 4 or 8; any other value gives 1.
        /// </summary>
        private int LineWidth(MarkupEntityLineWidth markupEntityLineWidth)
        {
            switch (markupEntityLineWidth)
            {
                case MarkupEntityLineWidth.Width1:
                    return 1;
                case MarkupEntityLineWidth.Width2:
                    return 2;
                case MarkupEntityLineWidth.Wdith4:
                    return 4;
                case MarkupEntityLineWidth.Wdith8:
                    return 8;
                default:
                    return 1;
            }
        }
    }
}
